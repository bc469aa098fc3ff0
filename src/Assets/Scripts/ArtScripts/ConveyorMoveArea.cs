/*
 * Pushes garbage along this object's forward axis while the garbage's rigidbody overlaps the
 * trigger, scaled by a speed multiplier. Trigger enter and exit keep two parallel lists in step.
 * Update stops pushing an item, and forgets it, once the item's state becomes BeingSorted.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConveyorMoveArea : MonoBehaviour
{
    public float MoveSpeed;

    /// <summary>
    /// Index-aligned with _garbageMoved. Every add and every remove touches both lists at the same
    /// index.
    /// </summary>
    private List<Transform> _objectsMoved;
    private List<GarbageTarget> _garbageMoved;
    private float _speedMultiplier;


    private void Awake()
    {
        _objectsMoved = new List<Transform>();
        _garbageMoved = new List<GarbageTarget>();
        _speedMultiplier = 1;
    }

    private void OnTriggerEnter(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            GarbageTarget garbageTarget = otherCollider.attachedRigidbody.GetComponent<GarbageTarget>();
            // The Contains check stops a body with several colliders from being added once per
            // collider.
            if (garbageTarget != null && _garbageMoved.Contains(garbageTarget) == false)
            {
                _objectsMoved.Add(otherCollider.attachedRigidbody.transform);
                _garbageMoved.Add(garbageTarget);
            }
        }
    }

    private void OnTriggerExit(Collider otherCollider)
    {
        if (otherCollider.attachedRigidbody != null)
        {
            int index = _objectsMoved.IndexOf(otherCollider.attachedRigidbody.transform);
            if (index >= 0)
            {
                _objectsMoved.RemoveAt(index);
                _garbageMoved.RemoveAt(index);
            }
        }
    }

    private void Update()
    {
        // Walks backwards so that RemoveAt does not skip the entry after the one removed.
        for (int i = _objectsMoved.Count - 1; i >= 0; i--)
        {
            // Entries whose object has been destroyed compare equal to null and are skipped.
            if (_objectsMoved[i] != null)
            {
                // Once a sorter has taken the item (BeingSorted), the belt drops it. A later exit
                // event then finds no index and does nothing.
                if (_garbageMoved[i].State != GarbageState.BeingSorted)
                {
                    // Example: MoveSpeed 2, multiplier 0.5, 60 fps gives 2 * 0.5 / 60 ≈ 0.017
                    // units per frame.
                    _objectsMoved[i].position += transform.forward * MoveSpeed * _speedMultiplier * Time.deltaTime;
                }
                else
                {
                    _objectsMoved.RemoveAt(i);
                    _garbageMoved.RemoveAt(i);
                }
            }
        }
    }

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        _speedMultiplier = speedMultiplier;
    }
}
