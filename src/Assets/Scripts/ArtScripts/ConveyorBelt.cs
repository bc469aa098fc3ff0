/*
 * Forwards one speed multiplier to the belt's push trigger and to every scrolling material, so the
 * speed at which objects are carried and the visible scroll change together.
 */
using UnityEngine;

public class ConveyorBelt : MonoBehaviour
{
    public ConveyorMoveArea MoveArea;
    public ScrollMaterial[] ScrollMaterials;

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        MoveArea.SetSpeedMultiplier(speedMultiplier);

        for (int i = 0; i < ScrollMaterials.Length; i++)
        {
            ScrollMaterials[i].SetSpeedMultiplier(speedMultiplier);
        }
    }
}
