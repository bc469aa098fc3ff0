/*
 * Turns a local target position into a world position and hands it to an ITweenMover. The mover is
 * added on first use if the object has none.
 */
using System;
using UnityEngine;

// Slides its transform between two local positions, as a door opens and closes.
public class TwoPositionMover : MonoBehaviour
{
    public Vector3 StartLocalPosition;
    public Vector3 EndLocalPosition;
    public ITweenHash MoveHash;

    public void MoveToEndPosition(Action onComplete)
    {
        moveTo(EndLocalPosition, onComplete);
    }

    public void MoveToStartPosition(Action onComplete)
    {
        moveTo(StartLocalPosition, onComplete);
    }

    public void SetToStartPosition()
    {
        transform.localPosition = StartLocalPosition;
    }

    private void moveTo(Vector3 localPosition, Action onComplete)
    {
        // The mover is given a world position, so the local one is converted through the parent;
        // with no parent, local and world positions are the same.
        Vector3 worldPosition = transform.parent != null ? transform.parent.TransformPoint(localPosition) : localPosition;
        ITweenMover mover = GetComponent<ITweenMover>();
        if (mover == null)
        {
            mover = gameObject.AddComponent<ITweenMover>();
        }
        mover.MoveTo(worldPosition, MoveHash, onComplete);
    }
}
