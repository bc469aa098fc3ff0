/*
 * Speech animator that tints an image. Color.Lerp clamps the amount, so 0 gives SilentColor, 1
 * gives SpeakingColor and 0.5 gives the colour halfway between.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageColorSpeechAnimator : ISpeechAnimator
{
    public Image TargetImage;
    public Color SilentColor;
    public Color SpeakingColor;

    public override void SetIntensity(float mouthOpenAmount)
    {
        TargetImage.color = Color.Lerp(SilentColor, SpeakingColor, mouthOpenAmount);
    }
}
