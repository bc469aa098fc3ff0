using UnityEngine;

public class FalloutCatcher : MonoBehaviour {
    private void OnTriggerEnter(Collider otherCollider) {
        if (otherCollider.attachedRigidbody != null) {
            Character component = otherCollider.attachedRigidbody.GetComponent<Character>();
            if (component != null) {
                otherCollider.attachedRigidbody.velocity = Vector3.zero;
                if (component.IsPlayer) {
                    var liftTarget = Singleton<ArenaLiftManager>.Instance.GetLiftTarget();
                    if (liftTarget == ArenaLiftPosition.UpgradeRoom) {
                        component.transform.position = Singleton<GameFlowManager>.Instance.UpgradeRoomSpawnPoint.position;
                    } else if (liftTarget == ArenaLiftPosition.Arena) {
                        component.transform.position = Singleton<GameFlowManager>.Instance.ArenaPlayerRestorePosition.position;
                    }
                } else {
                    component.transform.position = component.GetSpawnPosition();
                }
            }
        }
    }
}
