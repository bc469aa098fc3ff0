using UnityEngine;

public static class WorldQueries
{
    // The yaw, in degrees, that turns Vector3.forward towards the direction.
    public static float GetRotationYFromDirection(Vector3 direction)
    {
        return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
    }

    // The pitch, in degrees, that tilts a level forward towards the direction (positive looks down, as Unity's X rotation).
    public static float GetRotationXFromDirection(Vector3 direction)
    {
        float horizontalLength = new Vector2(direction.x, direction.z).magnitude;
        return -Mathf.Atan2(direction.y, horizontalLength) * Mathf.Rad2Deg;
    }
}
