/*
 * Spawns a copy of the sphere prefab under this manager and places it at the given world position.
 */
using UnityEngine;

public class DebugSphereManager : Singleton<DebugSphereManager>
{
    public Transform DebugSpherePrefab;

    public void SpawnDebugSphere(Vector3 worldPosition)
    {
        Transform sphere = Instantiate(DebugSpherePrefab);
        sphere.SetParent(transform);
        sphere.position = worldPosition;
    }
}
