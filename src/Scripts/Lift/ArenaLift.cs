using UnityEngine;

/// <summary>
/// The lift platform between the upgrade room (or the start area) and the arena.
/// The player stepping on it tells ArenaLiftManager; while it travels it carries the player who is on it.
/// </summary>
public class ArenaLift : MonoBehaviour
{
    public ITweenHash MoveUpHash;
    public ITweenHash MoveDownHash;

    private Transform _rider;
    private Vector3 _lastPosition;

    void OnTriggerEnter(Collider otherCollider)
    {
        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        if (player == null || !player.IsAlive() || otherCollider.GetComponentInParent<FirstPersonMover>() != player)
        {
            return;
        }
        _rider = player.transform;
        // It carries its rider, through the floors it passes, out of the engine's gravity.
        _rider.GetComponent<Rigidbody>().isKinematic = true;
        _lastPosition = transform.position;
        Singleton<ArenaLiftManager>.Instance.OnPlayerEnteredLift();
    }

    public void OnArrived()
    {
        // The lift's last step comes before this frame's LateUpdate: the rider takes it too.
        if (_rider != null)
        {
            _rider.position += transform.position - _lastPosition;
            _rider.GetComponent<Rigidbody>().isKinematic = false;
        }
        _rider = null;
    }

    void LateUpdate()
    {
        if (_rider != null)
        {
            _rider.position += transform.position - _lastPosition;
        }
        _lastPosition = transform.position;
    }
}
