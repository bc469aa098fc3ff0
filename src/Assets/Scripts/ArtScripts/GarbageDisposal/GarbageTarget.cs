/*
 * Marks an object as garbage. It registers with GarbageManager for its lifetime and carries a sort
 * type and a state that conveyors, sorters, the disposal area and the manager read. It also
 * follows a carrying robot. MoveTowards eases it toward a position until it touches its carrier;
 * after that it keeps the last local position from before contact.
 */
using UnityEngine;

public class GarbageTarget : MonoBehaviour
{
    public WeaponType SortingWeaponType { get; set; }
    public MechBodyPartType SortingBodyPartType { get; set; }
    public GarbageState State;

    private bool _hasCollidedWithCarrier;
    private Vector3 _localPositionLastFrame;
    private GarbageRobot _carrier;

    private void Start()
    {
        Singleton<GarbageManager>.Instance.OnGarbageCreated(this);
    }

    private void OnDestroy()
    {
        Singleton<GarbageManager>.Instance.OnGarbageDestroyed(this);
    }

    public void SetCarrier(GarbageRobot carrier)
    {
        _carrier = carrier;
        _hasCollidedWithCarrier = false;
        // Kinematic while carried, so physics does not pull the item away from the carrier.
        GetComponent<Rigidbody>().isKinematic = carrier != null;
    }

    public void MoveTowards(Vector3 position)
    {
        if (!_hasCollidedWithCarrier)
        {
            // Covers 3 × deltaTime of the remaining gap each frame, 5% at 60 fps, so the item
            // approaches without overshooting.
            transform.position += (position - transform.position) * Time.deltaTime * 3;
            _localPositionLastFrame = transform.localPosition;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only a collision with the assigned carrier stops the following. Snapping back to the
        // last local position undoes the step that caused the overlap.
        if (_carrier != null && collision.gameObject.GetComponent<GarbageRobot>() == _carrier)
        {
            _hasCollidedWithCarrier = true;
            transform.localPosition = _localPositionLastFrame;
        }
    }

    public void EnableColliders()
    {
        Collider[] colliders = transform.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = true;
        }
    }

    public void DisableCollodiers()
    {
        Collider[] colliders = transform.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = false;
        }
    }
}
