/*
 * A rotating sorting arm that lifts matching garbage off the line and drops it elsewhere.
 * GarbageSorterTrigger reports entries, and items whose weapon or body part type is in the sort
 * lists are taken or queued. Update turns the arm to its target yaw before anything else. It then
 * pulls the current item to the grip point, turns to TargetDropRotationY, releases the item as
 * Sorted, and turns back to the pick-up yaw 180 degrees away. The AllGarbageDestroyed event clears
 * the current item and the queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class GarbageSorter : MonoBehaviour
{
    public List<MechBodyPartType> SortBodyPartTypes;
    public List<WeaponType> SortWeaponTypes;
    public Transform SortingArm;
    public Transform SortingArmGripTarget;
    public ParticleSystem MagnetParticleSystem;
    public float GarbageMoveSpeed;
    public float TargetDropRotationY;
    public float RotationSpeed;

    /// <summary>
    /// The item being handled, held as a kinematic child of the arm; null when the arm is idle.
    /// </summary>
    private Transform _currentGarbageToMove;
    private List<Transform> _garbageWaitingTobeMoved;
    /// <summary>
    /// True from the moment the item reaches the grip until it is released at the drop yaw.
    /// </summary>
    private bool _movingGarbage;
    private float _targetRotationY;

    private void Awake()
    {
        _garbageWaitingTobeMoved = new List<Transform>();
        // The pick-up yaw is opposite the drop yaw. Example: a drop yaw of 90 gives a pick-up yaw
        // of 270.
        _targetRotationY = TargetDropRotationY + 180;
    }

    private void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("AllGarbageDestroyed", onAllGarbageDestroyed);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("AllGarbageDestroyed", onAllGarbageDestroyed);
    }

    private void onAllGarbageDestroyed()
    {
        _currentGarbageToMove = null;
        _garbageWaitingTobeMoved.Clear();
        _movingGarbage = false;
        _targetRotationY = TargetDropRotationY + 180;
    }

    public void OnSomethingEnteredTrigger(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            GarbageTarget garbageTarget = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();
            // Items already being sorted or sorted are ignored, so a dropped item that enters
            // again is not picked up twice.
            if (garbageTarget != null && garbageTarget.State != GarbageState.BeingSorted && garbageTarget.State != GarbageState.Sorted)
            {
                // A match in either list is enough.
                if (SortWeaponTypes.Contains(garbageTarget.SortingWeaponType) || SortBodyPartTypes.Contains(garbageTarget.SortingBodyPartType))
                {
                    if (_currentGarbageToMove == null)
                    {
                        startMovingGarbage(garbageTarget.transform);
                    }
                    else
                    {
                        // Prevents the same item being queued twice by repeated trigger entries.
                        if (!_garbageWaitingTobeMoved.Contains(garbageTarget.transform))
                        {
                            _garbageWaitingTobeMoved.Add(garbageTarget.transform);
                        }
                    }
                }
            }
        }
    }

    private void startMovingGarbage(Transform garbageTransform)
    {
        // A queued item may have been destroyed while it waited.
        if (garbageTransform == null)
        {
            return;
        }

        _currentGarbageToMove = garbageTransform;
        _currentGarbageToMove.GetComponent<Rigidbody>().isKinematic = true;
        // Keeps the item's world position and lets it swing with the arm; disabling its colliders
        // stops further trigger and collision events.
        _currentGarbageToMove.SetParent(SortingArm, true);
        _currentGarbageToMove.GetComponent<GarbageTarget>().DisableCollodiers();
        _currentGarbageToMove.GetComponent<GarbageTarget>().State = GarbageState.BeingSorted;
        MagnetParticleSystem.Play();
    }

    private void Update()
    {
        // Rotate to target first
        if (!isAtTargetRotation())
        {
            rotateToTargetDirectionY();
        }
        else
        {
            // A new item starts only while the arm rests at a target yaw. After a drop the target
            // returns to the pick-up yaw, so the next item starts there.
            if (_currentGarbageToMove == null && _garbageWaitingTobeMoved.Count > 0)
            {
                startMovingGarbage(_garbageWaitingTobeMoved[0]);
                _garbageWaitingTobeMoved.RemoveAt(0);
            }

            if (_currentGarbageToMove != null)
            {
                // Getting here with _movingGarbage set means the arm has finished turning to the
                // drop yaw.
                if (_movingGarbage)
                {
                    _movingGarbage = false;
                    _currentGarbageToMove.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
                    _currentGarbageToMove.GetComponent<Rigidbody>().isKinematic = false;
                    _currentGarbageToMove.GetComponent<GarbageTarget>().EnableColliders();
                    _currentGarbageToMove.GetComponent<GarbageTarget>().State = GarbageState.Sorted;
                    _currentGarbageToMove = null;
                    _targetRotationY = TargetDropRotationY + 180;
                }
                else
                {
                    Vector3 distance = _currentGarbageToMove.position - SortingArmGripTarget.position;
                    // The item counts as gripped within 0.1 units. The arm then heads for the drop
                    // yaw.
                    if (distance.magnitude < 0.1f)
                    {
                        _movingGarbage = true;
                        _targetRotationY = TargetDropRotationY;
                    }
                    else
                    {
                        float movedDistance = GarbageMoveSpeed * Time.deltaTime;
                        // Clamped to the remaining distance so the item never overshoots. Example:
                        // speed 5 at 60 fps moves 0.083 units per frame.
                        movedDistance = Mathf.Min(movedDistance, distance.magnitude);
                        _currentGarbageToMove.position -= distance.normalized * movedDistance;
                    }
                }
            }
        }
    }

    private bool isAtTargetRotation()
    {
        // Within 1 degree counts as arrived. DeltaAngle handles wrap-around, so 359 against 1 is a
        // 2 degree gap.
        return Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, _targetRotationY)) < 1;
    }

    private void rotateToTargetDirectionY()
    {
        // The shortest signed difference, between -180 and 180.
        float angleToChange = Mathf.DeltaAngle(transform.eulerAngles.y, _targetRotationY);
        int sign = angleToChange > 0 ? 1 : -1;
        // Example: RotationSpeed 90 with a deltaTime of 0.02 turns 1.8 degrees, or only 1.2
        // degrees if that much remains.
        float rotationInFrame = Mathf.Min(RotationSpeed * Time.deltaTime, Mathf.Abs(angleToChange));
        transform.localEulerAngles += new Vector3(0, sign * rotationInFrame, 0);
    }
}
