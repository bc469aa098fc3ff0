/*
 * Opens and closes the garbage shute by driving a door mover and a conveyor mover. While the shute
 * is closed, a static door stands in for the hidden moving door. CloseShute stores one callback,
 * which onDoorClosed runs once when the door reaches its start position.
 */
using UnityEngine;

public class GarbageShute : MonoBehaviour
{
    public TwoPositionMover DoorMover;
    public GameObject StaticDoor;
    public TwoPositionMover ConveyorBeltMover;

    private System.Action _shuteClosedCallback;

    private void Start()
    {
        ResetDoorsToClosed();
    }

    public void OpenShute()
    {
        StaticDoor.SetActive(false);
        DoorMover.gameObject.SetActive(true);
        DoorMover.MoveToEndPosition(null);
        ConveyorBeltMover.MoveToEndPosition(null);
    }

    public void ResetDoorsToClosed()
    {
        // Snaps both movers to the closed position at once and reuses the close handler. A
        // callback still pending from CloseShute would also fire here.
        DoorMover.SetToStartPosition();
        ConveyorBeltMover.SetToStartPosition();
        onDoorClosed();
    }

    public void CloseShute(System.Action onShuteClosed)
    {
        _shuteClosedCallback = onShuteClosed;
        DoorMover.MoveToStartPosition(onDoorClosed);
        ConveyorBeltMover.MoveToStartPosition(null);
    }

    private void onDoorClosed()
    {
        StaticDoor.SetActive(true);
        DoorMover.gameObject.SetActive(false);
        if (_shuteClosedCallback != null)
        {
            _shuteClosedCallback();
            // Cleared after the call, so each CloseShute callback runs only once.
            _shuteClosedCallback = null;
        }
    }
}
