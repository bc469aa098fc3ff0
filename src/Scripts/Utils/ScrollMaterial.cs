using UnityEngine;

// Scrolls the texture of its renderer's material, as a conveyor belt's surface moves.
public class ScrollMaterial : MonoBehaviour
{
    public Vector2 ScrollSpeed;

    private float _speedMultiplier = 1f;

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        _speedMultiplier = speedMultiplier;
    }

    void Update()
    {
        Material material = GetComponent<Renderer>().material;
        material.mainTextureOffset += ScrollSpeed * _speedMultiplier * Time.deltaTime;
    }
}
