/*
 * When a living player's rigidbody enters this trigger, asks the cutscene manager to activate the
 * city escape area. Other colliders are ignored.
 */
using UnityEngine;

public class GarbageShuteEnterTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            FirstPersonMover player = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
            if (player != null && player.IsPlayer && player.IsAlive())
            {
                Singleton<CutSceneManager>.Instance.ShowCityEscapeArea();
            }
        }
    }
}
