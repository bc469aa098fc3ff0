/*
 * A trigger component whose handlers do nothing. FloorSpikePlane reads only its collider bounds.
 */
using UnityEngine;

public class FloorSpikeArea : MonoBehaviour
{
    public void OnTriggerEnter(Collider otherCollider)
    {
    }

    public void OnTriggerExit(Collider otherCollider)
    {
    }

    private void Update()
    {
    }
}
