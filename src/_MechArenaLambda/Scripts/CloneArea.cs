/*
 * Spawns the waiting clones at the upgrade room's spawn points and rebuilds them from
 * CloneManager's count on each "GameRestarted" event. ActivateNextClone turns the first living
 * clone into the player. The list holds only waiting clones: dead or destroyed ones are dropped
 * before a clone is picked, and the picked one leaves the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clones waiting in the upgrade room: neutral copies of the player, one for each clone the player owns.
/// When the player dies, the next clone becomes the player.
/// </summary>
public class CloneArea : MonoBehaviour
{
    public Transform[] CloneSpawnPoints;

    private List<FirstPersonMover> _clones = new List<FirstPersonMover>();

    void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", onGameRestarted);
    }

    void OnDestroy()
    {
        // Removing the listener here stops the event manager from calling into a destroyed area.
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", onGameRestarted);
    }

    private void onGameRestarted()
    {
        // The clones saved with the game are waiting when it starts.
        RemoveAllClones();
        for (int i = 0; i < Singleton<CloneManager>.Instance.GetNumClones(); i++)
        {
            CreateNewClone();
        }
    }

    public void CreateNewClone()
    {
        // Spawn points are reused in turn: with 3 points, the fourth clone stands at the first
        // point.
        Transform spawnPoint = CloneSpawnPoints[_clones.Count % CloneSpawnPoints.Length];
        FirstPersonMover clone = Singleton<GameFlowManager>.Instance.SpawnPlayer(spawnPoint, true, false);
        clone.IsNeutral = true;
        clone.SetCameraEnabled(false);
        clone.GetComponent<PlayerInputController>().enabled = false;
        clone.gameObject.AddComponent<CloneUpgradeRoomController>();
        _clones.Add(clone);
    }

    public void RemoveAllClones()
    {
        for (int i = 0; i < _clones.Count; i++)
        {
            if (_clones[i] != null)
            {
                Destroy(_clones[i].gameObject);
            }
        }
        _clones.Clear();
    }

    public void onPlayerKilledClone()
    {
        _clones.RemoveAll(clone => clone == null || !clone.IsAlive());
    }

    public void ActivateNextClone()
    {
        onPlayerKilledClone();
        if (_clones.Count == 0)
        {
            return;
        }
        // The clone picked is the earliest created one still alive.
        FirstPersonMover clone = _clones[0];
        _clones.RemoveAt(0);

        clone.IsNeutral = false;
        clone.SetCameraEnabled(true);
        clone.GetComponent<PlayerInputController>().enabled = true;
        Singleton<CharacterTracker>.Instance.SetPlayer(clone);
        // The lift is placed at the upgrade room at once, without a trip.
        Singleton<ArenaLiftManager>.Instance.SetToUpgradeRoom();
        clone.PlayCloneActivationAnimation();
    }
}
