/*
 * Base for speech animators, with empty methods for subclasses to override.
 */
using UnityEngine;

public class ISpeechAnimator : MonoBehaviour
{
    public virtual void PlaySpeechAnimation(float speechLength)
    {
    }

    public virtual void SetIntensity(float intensity)
    {
    }
}
