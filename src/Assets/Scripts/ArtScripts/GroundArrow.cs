/*
 * Switches an arrow between an active and an inactive material.
 */
using UnityEngine;

public class GroundArrow : MonoBehaviour
{
    public Material ActiveMaterial;
    public Material NotActiveMaterial;
    public Renderer ArrowRenderer;
    
    public void SetActiveMaterial(bool isActive)
    {
        // Assigning sharedMaterial swaps the asset itself without creating a per-renderer copy.
        ArrowRenderer.sharedMaterial = isActive ? ActiveMaterial : NotActiveMaterial;
    }
}
