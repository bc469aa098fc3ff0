/*
 * Starts the garbage escape cutscene when a living player's rigidbody enters this trigger. Further
 * entries do nothing while the cutscene plays, because StartCutscene ignores them.
 */
using UnityEngine;

public class GarbageEscapeCutsceneTrigger : MonoBehaviour
{
    public GarbageEscapeCutscene CutScene;

    void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            FirstPersonMover player = otherCollider.attachedRigidbody.GetComponent<FirstPersonMover>();
            if (player != null && player.IsPlayer && player.IsAlive())
            {
                CutScene.StartCutscene();
            }
        }
    }
}
