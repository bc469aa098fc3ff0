using UnityEngine;

// Spins its transform, in degrees per second around each local axis.
public class Rotator : MonoBehaviour
{
    public Vector3 RotationSpeed;

    public void SetRotationSpeed(Vector3 rotationSpeed)
    {
        RotationSpeed = rotationSpeed;
    }

    void Update()
    {
        transform.localEulerAngles += RotationSpeed * Time.deltaTime;
    }
}
