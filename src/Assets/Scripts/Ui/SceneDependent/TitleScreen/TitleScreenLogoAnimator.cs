/*
 * Shakes the inner logo with iTween by VibrateAmount on every axis for VibrateDuration seconds.
 */
using UnityEngine;

public class TitleScreenLogoAnimator : MonoBehaviour
{
    public GameObject InnerLogo;
    public float VibrateAmount;
    public float VibrateDuration;

    public void VibrateLogo()
    {
        iTween.ShakePosition(InnerLogo, VibrateAmount*Vector3.one, VibrateDuration);
    }

}
