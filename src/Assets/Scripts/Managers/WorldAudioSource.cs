/*
 * Plays one clip at a transform's position or at a fixed point, optionally after a delay, and
 * follows the transform every LateUpdate. Play must run first, because it caches the AudioSource
 * that LateUpdate and StopPlaying use. When playback ends or StopPlaying is called, finish
 * deactivates and destroys the object and then runs the done callback once.
 */
using System;
using UnityEngine;

/// <summary>
/// A sound playing in the world, following a transform; it removes itself when its clip is done.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class WorldAudioSource : MonoBehaviour
{
    private AudioSource _audioSource;
    private Transform _target;
    private Action _doneCallback;
    private float _timeToStart;

    public void Play(AudioClipDefinition clipDefinition, Transform target, Vector3 position, float delay, bool loop, float volume)
    {
        _audioSource = GetComponent<AudioSource>();
        _target = target;
        transform.position = target != null ? target.position : position;
        _audioSource.clip = clipDefinition.Clip;
        _audioSource.outputAudioMixerGroup = clipDefinition.MixerGroup;
        _audioSource.loop = loop;
        _audioSource.volume = volume;
        // A negative delay is clamped to 0. The start time uses unscaled time, so it still passes
        // while Time.timeScale is 0, for example after ErrorManager stops time.
        _timeToStart = Time.unscaledTime + Mathf.Max(0f, delay);
        if (delay > 0f)
        {
            _audioSource.PlayDelayed(delay);
        }
        else
        {
            _audioSource.Play();
        }
    }

    public void SetDoneCallback(Action doneCallback)
    {
        _doneCallback = doneCallback;
    }

    public void StopPlaying()
    {
        _audioSource.Stop();
        finish();
    }

    void LateUpdate()
    {
        if (_target != null)
        {
            transform.position = _target.position;
        }
        if (Time.unscaledTime >= _timeToStart && !_audioSource.isPlaying)
        {
            finish();
        }
    }

    private void finish()
    {
        // Deactivating first stops LateUpdate from calling finish again before the deferred
        // Destroy takes effect at the end of the frame.
        gameObject.SetActive(false);
        Destroy(gameObject);
        if (_doneCallback != null)
        {
            // The callback is cleared before it runs, so it runs at most once even if finish is
            // reached again from inside it.
            Action doneCallback = _doneCallback;
            _doneCallback = null;
            doneCallback();
        }
    }
}
