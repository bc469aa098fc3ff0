/*
 * Jitters this object's local position and rotation each frame by a constant shake plus a
 * temporary shake that fades linearly to zero. Timing uses Time.realtimeSinceStartup, so slow
 * motion set through the time scale does not stretch the shake.
 */
using UnityEngine;

public class CameraShaker : Singleton<CameraShaker>
{
    private float _constantShakeAmount;
    private float _temporaryShakeAmount;
    private float _temporaryShakeStartTime;
    private float _temporaryShakeDuration;

    public void SetConstantShakeAmount(float constantShakeAmount)
    {
        _constantShakeAmount = constantShakeAmount;
        // Recentres the object at once whenever the constant amount changes.
        transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        float totalShake = _constantShakeAmount;
        if (Time.realtimeSinceStartup < _temporaryShakeStartTime + _temporaryShakeDuration)
        {
            // t runs from 0 to 1 across the duration. Example: amount 0.15 and duration 0.3, read
            // 0.15 s in, give t 0.5 and add 0.075.
            float t = (Time.realtimeSinceStartup - _temporaryShakeStartTime) / _temporaryShakeDuration;
            totalShake += _temporaryShakeAmount * (1f - t);
        }

        if (totalShake > 0f)
        {
            transform.localPosition = new Vector3(Random.Range(-totalShake, totalShake), Random.Range(-totalShake, totalShake), 0f * Random.Range(-totalShake, totalShake));

            // The rotation jitter in degrees is five times the position amount, so a 0.15 shake
            // gives up to ±0.75° on each axis.
            float eulerChange = totalShake * 5f;
            transform.localEulerAngles = new Vector3(Random.Range(-eulerChange, eulerChange), Random.Range(-eulerChange, eulerChange), Random.Range(-eulerChange, eulerChange));
        }
        else
        {
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
        }
    }

    public void ShakeCamera(float amount, float duration)
    {
        // A new call replaces any shake in progress rather than adding to it, and a duration of
        // zero adds no shake.
        _temporaryShakeStartTime = Time.realtimeSinceStartup;
        _temporaryShakeAmount = amount;
        _temporaryShakeDuration = duration;
    }

    private void onShakeScreenComplete()
    {
        transform.localPosition = Vector3.zero;
    }
}
