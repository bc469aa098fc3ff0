/*
 * Steers a FirstPersonMover toward a transform given through SetTargetTransform, and does nothing
 * until one is set. Beyond RunForwardUntilRange it runs forward while turning to face the target.
 * Within that range it stops moving and turns to match the target's own yaw.
 */
using UnityEngine;

public class AICutsceneFollowController : AIController
{
    public float HorzinotalCursorMovementPerRelativeRotation = 0.02f;
    public float RunForwardUntilRange = 3f;

    private FirstPersonMover _firstPersonMover;
    private Transform _targetTransform;

    public void SetTargetTransform(Transform targetTransform)
    {
        _targetTransform = targetTransform;
    }

    private void OnEnable()
    {
        _firstPersonMover = GetComponent<FirstPersonMover>();
    }

    private void Update()
    {
        if (_targetTransform == null)
        {
            return;
        }

        Vector3 toTarget = _targetTransform.position - transform.position;
        float distanceToTarget = toTarget.magnitude;

        float targetYaw;

        if (distanceToTarget > RunForwardUntilRange)
        {
            _firstPersonMover.SetUpKeyDown(true);
            targetYaw = WorldQueries.GetRotationYFromDirection(toTarget);
        }
        else
        {
            targetYaw = _targetTransform.eulerAngles.y;
        }

        float deltaYaw = Mathf.DeltaAngle(transform.eulerAngles.y, targetYaw);
        // The signed yaw error is scaled into cursor input, so 90 degrees at 0.02 gives 1.8.
        _firstPersonMover.SetHorizontalCursorMovement(deltaYaw * HorzinotalCursorMovementPerRelativeRotation);
    }
}
