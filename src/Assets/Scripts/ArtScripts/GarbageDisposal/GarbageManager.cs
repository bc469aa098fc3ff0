/*
 * Runs the garbage collection phase. It tracks every live GarbageTarget, opens the shute and
 * spawns garbage robots once a scheduled time passes, hands robots their targets and drop points,
 * and closes the shute when all robots are back or dead. A _timeToStartGarbageCollection of -1
 * means nothing is scheduled. Update acts once when the time passes, then resets it to -1.
 * DisableGarbageForcefield sets _closingDoorsDisabled and ResetGarbageDoors clears it; while set,
 * the shute stays open and repulsion stays off.
 */
using System.Collections.Generic;
using UnityEngine;

public class GarbageManager : Singleton<GarbageManager>
{
    public GarbageShute Shute;
    public float EndLevelWaitBeforeCollecting;
    public Transform[] GarbageRobotSpawnLocations;
    public int MinNumGarbageRobots;
    public int MaxNumGarbageRobots;
    public Transform[] GarbageDropPoints;
    public Transform[] DoorClosedDropPoints;
    public GarbageForceField GarbageForceField;
    public ConveyorBelt[] GarbageConveyorBelts;

    private float _timeToStartGarbageCollection;
    /// <summary>
    /// Filled and emptied by each GarbageTarget's Start and OnDestroy.
    /// </summary>
    private List<GarbageTarget> _garbageTargets;
    /// <summary>
    /// Cycles through GarbageDropPoints; see GetTargetGarbageDropTransform.
    /// </summary>
    private int _garbageDropIndex;
    /// <summary>
    /// Counts robots still out. Spawning sets it, and arrivals or deaths count it down.
    /// </summary>
    private int _numGarbageRobots;
    private bool _closingDoorsDisabled;

    public override void Awake()
    {
        base.Awake();
        // -1 is the sentinel for "not scheduled"; Update tests for a value greater than 0.
        _timeToStartGarbageCollection = -1;
        _garbageTargets = new List<GarbageTarget>();
    }

    public void OnGarbageCreated(GarbageTarget garbageTarget)
    {
        _garbageTargets.Add(garbageTarget);
    }

    public void OnGarbageDestroyed(GarbageTarget garbageTarget)
    {
        _garbageTargets.Remove(garbageTarget);
    }

    public void ScheduleGarbageCollection()
    {
        _timeToStartGarbageCollection = Time.time + EndLevelWaitBeforeCollecting;
    }

    public void StartGarbageCollection()
    {
        _timeToStartGarbageCollection = Time.time;
    }

    public void OnRobotArrivedBack()
    {
        _numGarbageRobots--;
        // Closes the shute once the count reaches zero or below; a killed robot counts the same as
        // one that arrived back.
        if (_numGarbageRobots <= 0 && !_closingDoorsDisabled)
        {
            Shute.CloseShute(onShuteClosed);
        }
    }

    private void onShuteClosed()
    {
        // Repulsion turns off only after the door has finished closing, through the callback
        // passed to GarbageShute.
        GarbageForceField.SetRepulsionEnabled(false);
    }

    public void OnRobotKilled()
    {
        OnRobotArrivedBack();
    }

    public void ResetGarbageDoors()
    {
        Shute.ResetDoorsToClosed();
        _timeToStartGarbageCollection = -1;
        GarbageForceField.ResetForcefield();
        _closingDoorsDisabled = false;
        SetGarbageConveyorBeltSpeedMultiplier(1);
    }

    public void DisableGarbageForcefield()
    {
        _closingDoorsDisabled = true;
        GarbageForceField.DisableForcefieldWithAnimation();
    }

    private void Update()
    {
        if (_timeToStartGarbageCollection > 0 && Time.time > _timeToStartGarbageCollection)
        {
            Shute.OpenShute();

            if (!_closingDoorsDisabled)
            {
                GarbageForceField.SetRepulsionEnabled(true);
            }

            spawnGarbageRobots();
            // Clearing the time makes this a one-shot until the next schedule call.
            _timeToStartGarbageCollection = -1;
        }
    }

    private void spawnGarbageRobots()
    {
        // The enemy count is clamped into the range from MinNumGarbageRobots to
        // MaxNumGarbageRobots. Example: with min 2 and max 5, 7 enemies gives 5 robots and 0
        // enemies gives 2.
        int numRobotsGoingAroundCollecting = Singleton<CharacterTracker>.Instance.GetEnemiesSpawnedCount();
        numRobotsGoingAroundCollecting = Mathf.Min(MaxNumGarbageRobots, numRobotsGoingAroundCollecting);
        numRobotsGoingAroundCollecting = Mathf.Max(MinNumGarbageRobots, numRobotsGoingAroundCollecting);
        _numGarbageRobots = 0;
        // A copy, so each spawn location is used at most once per call.
        List<Transform> spawnPositionsLeft = new List<Transform>(GarbageRobotSpawnLocations);

        for (int i = 0; i < numRobotsGoingAroundCollecting; i++)
        {
            // Takes the first ReadyToCollect garbage above y -100. On null no robot spawns and the
            // count is not increased.
            GarbageTarget target = GetNextAvailableGarbageTarget();
            if (target != null)
            {
                int index = Random.Range(0, spawnPositionsLeft.Count);
                Transform spawnTransform = spawnPositionsLeft[index];
                spawnPositionsLeft.RemoveAt(index);

                Transform newEnemyTransform = Singleton<EnemyFactory>.Instance.SpawnEnemy(EnemyType.HappyGarbageRobot, spawnTransform.position, Vector3.zero);
                newEnemyTransform.GetComponent<AIGarbageRobotController>().AssignTarget(target);
                _numGarbageRobots++;
            }
            else
            {
                print("No target found! Won't spawn robot.");
            }
        }
    }

    public Transform GetFlyBackTarget()
    {
        // Any spawn location, picked at random, with no relation to where the robot started.
        return GarbageRobotSpawnLocations[Random.Range(0, GarbageRobotSpawnLocations.Length)];
    }

    public GarbageTarget GetNextAvailableGarbageTarget()
    {
        for (int i = 0; i < _garbageTargets.Count; i++)
        {
            if (_garbageTargets[i].State == GarbageState.ReadyToCollect)
            {
                if (_garbageTargets[i].transform.position.y > -100)
                {
                    return _garbageTargets[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Uses full 3D distance, inclusive of the radius, and includes only garbage in the
    /// ReadyToCollect state.
    /// </summary>
    public List<GarbageTarget> GetUnclaimedGarbageAround(Vector3 pickUpPosition, float radiusToPickUpGarbage)
    {
        List<GarbageTarget> garbageAround = new List<GarbageTarget>();
        for (int i = 0; i < _garbageTargets.Count; i++)
        {
            if (_garbageTargets[i].State == GarbageState.ReadyToCollect)
            {
                Vector3 delta = _garbageTargets[i].transform.position - pickUpPosition;
                if (delta.magnitude <= radiusToPickUpGarbage)
                {
                    garbageAround.Add(_garbageTargets[i]);
                }
            }
        }

        return garbageAround;
    }

    public void DestroyAllGarbage()
    {
        for (int i = 0; i < _garbageTargets.Count; i++)
        {
            // Garbage already in the shute is skipped; DisposalArea destroys only that state.
            // Destroy takes effect at the end of the frame, so OnDestroy removals do not shift
            // this loop.
            if (_garbageTargets[i].State != GarbageState.InGarbageShute)
            {
                Destroy(_garbageTargets[i].gameObject);
            }
        }

        // GarbageSorter listens for this event and clears its queue and current item.
        Singleton<GlobalEventManager>.Instance.Dispatch("AllGarbageDestroyed");
    }

    public void MoveUnclaimedGarbageToGarbageRoom()
    {
        for (int i = 0; i < _garbageTargets.Count; i++)
        {
            if (_garbageTargets[i].State == GarbageState.ReadyToCollect || _garbageTargets[i].State == GarbageState.BeingCollected)
            {
                _garbageTargets[i].transform.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
                // Spreads items by their list index. Example: with 3 points, items 0, 3 and 6
                // share point 0.
                Transform target = DoorClosedDropPoints[i % DoorClosedDropPoints.Length];
                _garbageTargets[i].transform.position = target.position;
                // Clearing the carrier also makes the rigidbody non-kinematic again.
                _garbageTargets[i].SetCarrier(null);
            }
        }
    }

    public Transform GetTargetGarbageDropTransform()
    {
        // Increments before use, so the first call returns index 1 (or 0 when there is one point).
        // With 3 points the calls go 1, 2, 0, 1, and so on.
        _garbageDropIndex++;
        if (_garbageDropIndex >= GarbageDropPoints.Length)
        {
            _garbageDropIndex = 0;
        }

        return GarbageDropPoints[_garbageDropIndex];
    }

    public void SetGarbageConveyorBeltSpeedMultiplier(float speedMultiplier)
    {
        for (int i = 0; i < GarbageConveyorBelts.Length; i++)
        {
            GarbageConveyorBelts[i].SetSpeedMultiplier(speedMultiplier);
        }
    }
}
