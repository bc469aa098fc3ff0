/*
 * Tracks which stop the lift is at or heading for, and moves the lift either at once
 * (SetToStartArea, SetToUpgradeRoom) or by a tween (SendLiftToArena, SendLiftToUpgradeRoom). A
 * tweened trip plays the start sounds and dispatches its started events. On arrival it releases
 * the rider, tells GameFlowManager, then dispatches the arrival events. An instant move only
 * releases the rider and dispatches "ArenaLiftPositionSet".
 */
using UnityEngine;

/// <summary>
/// Places the lift and sends it between the upgrade room and the arena, telling GameFlowManager and the
/// listeners of the lift events when it starts and arrives.
/// </summary>
public class ArenaLiftManager : Singleton<ArenaLiftManager>
{
    public ArenaLift Lift;
    public Transform StartAreaPosition;
    public Transform UpgradeRoomPosition;
    public Transform ArenaPosition;

    /// <summary>
    /// Set as soon as a trip starts, so during travel it names the destination rather than where
    /// the lift is.
    /// </summary>
    private ArenaLiftPosition _liftTarget = ArenaLiftPosition.UpgradeRoom;

    public ArenaLiftPosition GetLiftTarget()
    {
        return _liftTarget;
    }

    public void SetToStartArea()
    {
        setPosition(ArenaLiftPosition.StartArea, StartAreaPosition);
    }

    public void SetToUpgradeRoom()
    {
        setPosition(ArenaLiftPosition.UpgradeRoom, UpgradeRoomPosition);
    }

    public void SendLiftToArena()
    {
        sendLift(ArenaLiftPosition.Arena, ArenaPosition, Lift.MoveUpHash, "ArenaLiftStartedUp");
    }

    public void SendLiftToUpgradeRoom()
    {
        sendLift(ArenaLiftPosition.UpgradeRoom, UpgradeRoomPosition, Lift.MoveDownHash, "ArenaLiftStartedDown");
    }

    public void OnPlayerEnteredLift()
    {
        Singleton<GameFlowManager>.Instance.OnPlayerEnteredLift();
    }

    private void setPosition(ArenaLiftPosition liftPosition, Transform target)
    {
        _liftTarget = liftPosition;
        // Any rider is released before the jump, so the player stays where they are instead of
        // being carried to the new position.
        Lift.OnArrived();
        Lift.transform.position = target.position;
        Singleton<GlobalEventManager>.Instance.Dispatch("ArenaLiftPositionSet");
    }

    private void sendLift(ArenaLiftPosition liftPosition, Transform target, ITweenHash moveHash, string startedEventName)
    {
        _liftTarget = liftPosition;
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.LiftStarted, 0f);
        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.LiftTravel, Lift.transform, 0f, false);
        Singleton<GlobalEventManager>.Instance.Dispatch(startedEventName);
        Singleton<GlobalEventManager>.Instance.Dispatch("ArenaLiftStarted");
        // The callback captures liftPosition, so onLiftArrived gets the stop this trip was sent to
        // even if _liftTarget changes before arrival.
        Lift.GetComponent<ITweenMover>().MoveTo(target.position, moveHash, () => onLiftArrived(liftPosition));
    }

    private void onLiftArrived(ArenaLiftPosition liftPosition)
    {
        Lift.OnArrived();
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.LiftArrived, 0f);
        // The round starts (or the next level is set up) before the listeners look at the game.
        Singleton<GameFlowManager>.Instance.OnLiftArrived();
        Singleton<GlobalEventManager>.Instance.Dispatch("ArenaLiftArrived");
        // Only arrival at the arena gets an extra event; the upgrade room gets just
        // "ArenaLiftArrived".
        if (liftPosition == ArenaLiftPosition.Arena)
        {
            Singleton<GlobalEventManager>.Instance.Dispatch("ArenaLiftArrivedAtArena");
        }
    }
}
