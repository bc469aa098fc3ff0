using UnityEngine;

// Keeps a world-space UI element at a transform of the world.
public class FollowWorldTransform : MonoBehaviour
{
    public Transform Target;
    public Vector3 Offset;

    void LateUpdate()
    {
        UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (Target != null)
        {
            transform.position = Target.position + Offset;
        }
    }
}
