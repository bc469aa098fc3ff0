/*
 * Shows speech by scaling both eyes evenly with intensity, starting from Eye1's X scale captured
 * in Awake. Example: base 1, multiplier 0.5 and intensity 1 give scale 1.5.
 */
using UnityEngine;

public class GhostFaceAnimator : ISpeechAnimator
{
    public Transform Eye1;
    public Transform Eye2;
    public float EyeScaleMultiplier;

    private float _baseScale;

    private void Awake()
    {
        _baseScale = Eye1.localScale.x;
    }

    public override void SetIntensity(float mouthOpenAmount)
    {
        Eye1.localScale = Vector3.one * (_baseScale * (1f + mouthOpenAmount * EyeScaleMultiplier));
        Eye2.localScale = Vector3.one * (_baseScale * (1f + mouthOpenAmount * EyeScaleMultiplier));
    }
}
