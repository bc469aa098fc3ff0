/*
 * Destroys garbage whose rigidbody enters this trigger, but only while that garbage is in the
 * InGarbageShute state. Bodies with other states, or without a GarbageTarget, are left alone.
 */
using UnityEngine;

public class DisposalArea : MonoBehaviour
{
    private void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            GarbageTarget garbageTarget = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();
            if (garbageTarget != null && garbageTarget.State == GarbageState.InGarbageShute)
            {
                Destroy(garbageTarget.gameObject);
            }
        }
    }
}
