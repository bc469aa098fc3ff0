/*
 * Returns falling characters to safe ground: when a collider whose rigidbody holds a Character
 * enters this trigger, its velocity is zeroed and it is moved. The player goes to a point picked
 * by the lift manager's current target, and any other character goes to its own spawn position.
 */
using UnityEngine;

public class FalloutCatcher : MonoBehaviour {
    private void OnTriggerEnter(Collider otherCollider) {
        if (otherCollider.attachedRigidbody != null) {
            Character character = otherCollider.attachedRigidbody.GetComponent<Character>();
            if (character != null) {
                // Zeroed before moving, so the fall speed does not carry over to the new position.
                otherCollider.attachedRigidbody.velocity = Vector3.zero;
                if (character.IsPlayer) {
                    var liftTarget = Singleton<ArenaLiftManager>.Instance.GetLiftTarget();
                    // A lift target other than these two values leaves the player in place, though
                    // still stopped.
                    if (liftTarget == ArenaLiftPosition.UpgradeRoom) {
                        character.transform.position = Singleton<GameFlowManager>.Instance.UpgradeRoomSpawnPoint.position;
                    } else if (liftTarget == ArenaLiftPosition.Arena) {
                        character.transform.position = Singleton<GameFlowManager>.Instance.ArenaPlayerRestorePosition.position;
                    }
                } else {
                    character.transform.position = character.GetSpawnPosition();
                }
            }
        }
    }
}
