using UnityEngine;

/// <summary>
/// Spawns one SawBlade at this marker's position and rotation under the same parent, starts it
/// moving toward MoveToTransform, passes on whether it may stop at the end of the level, then
/// removes the marker.
/// </summary>
public class SawBladeSpawner : MonoBehaviour {

    public float MoveTime;
    public float OffsetFraction;
    public Transform MoveToTransform;
    public SawBlade SawBladePrefab;
    public bool StopAtEndOfLevel = true;

    private void Start()
    {
        SawBlade newSawBlade = Instantiate(SawBladePrefab);
        newSawBlade.transform.SetParent(transform.parent, false);
        newSawBlade.transform.position = transform.position;
        newSawBlade.transform.eulerAngles = transform.eulerAngles;
        // The position must be set before this call, because SetMoveValues reads it as the start
        // point.
        newSawBlade.SetMoveValues(MoveToTransform.position, MoveTime, OffsetFraction);
        newSawBlade.SetDisableStopAtEndOfLevel(!StopAtEndOfLevel);
        Destroy(gameObject);
    }
}
