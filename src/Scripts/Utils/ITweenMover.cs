using System;
using UnityEngine;

/// <summary>
/// Moves, rotates and scales its transform, and changes the field of view of its camera, over the time of an ITweenHash.
/// Positions are in world space; rotations are local euler angles; a new tween of a kind replaces the running one.
/// </summary>
public class ITweenMover : MonoBehaviour
{
    private class Tween
    {
        public float StartTime;
        public float Duration;
        public Action<float> Apply;
        public Action OnComplete;
    }

    private Tween _moveTween;
    private Tween _rotateTween;
    private Tween _scaleTween;
    private Tween _fieldOfViewTween;

    public void MoveTo(Vector3 position, ITweenHash hash, Action onComplete = null)
    {
        MoveTo(new Vector3[] { transform.position, position }, hash, onComplete);
    }

    public void MoveTo(Vector3[] path, ITweenHash hash, Action onComplete = null)
    {
        Vector3 start = transform.position;
        // The path needs at least two points. A new move replaces a running one, and the old
        // OnComplete is never called.
        _moveTween = startTween(hash, onComplete, progress =>
        {
            // Example with 3 points: progress 0.75 gives 1.5, which is segment 1, halfway from
            // path[1] to path[2]. At progress 1, Min keeps the segment at 1 and the result is
            // path[2].
            float segmentProgress = progress * (path.Length - 1);
            int segment = Mathf.Min(Mathf.FloorToInt(segmentProgress), path.Length - 2);
            // The first segment starts from the position at call time, not from path[0].
            Vector3 from = segment == 0 ? start : path[segment];
            transform.position = Vector3.Lerp(from, path[segment + 1], segmentProgress - segment);
        });
    }

    public void RotateTo(Vector3 eulerAngles, ITweenHash hash, Action onComplete = null)
    {
        Quaternion start = transform.localRotation;
        Quaternion end = Quaternion.Euler(eulerAngles);
        // Both ends are local rotations, so moving the parent doesn't change the tween.
        _rotateTween = startTween(hash, onComplete, progress => transform.localRotation = Quaternion.Slerp(start, end, progress));
    }

    public void ScaleTo(Vector3 scale, ITweenHash hash, Action onComplete)
    {
        Vector3 start = transform.localScale;
        _scaleTween = startTween(hash, onComplete, progress => transform.localScale = Vector3.Lerp(start, scale, progress));
    }

    public void FieldOfViewTo(float fieldOfView, ITweenHash hash)
    {
        // The camera is found once, when the call is made. Later changes to the children don't
        // affect the tween.
        Camera tweenedCamera = GetComponentInChildren<Camera>();
        float start = tweenedCamera.fieldOfView;
        _fieldOfViewTween = startTween(hash, null, progress => tweenedCamera.fieldOfView = Mathf.Lerp(start, fieldOfView, progress));
    }

    private Tween startTween(ITweenHash hash, Action onComplete, Action<float> apply)
    {
        Tween tween = new Tween();
        tween.StartTime = Time.time;
        tween.Duration = hash.TimeToTravel;
        tween.Apply = apply;
        tween.OnComplete = onComplete;
        return tween;
    }

    void Update()
    {
        advance(ref _moveTween);
        advance(ref _rotateTween);
        advance(ref _scaleTween);
        advance(ref _fieldOfViewTween);
    }

    // A finished tween is cleared before its callback runs, so a tween that the callback starts runs on.
    private void advance(ref Tween tween)
    {
        if (tween == null)
        {
            return;
        }
        // A zero or negative duration goes straight to the end on the next Update.
        float progress = tween.Duration <= 0f ? 1f : Mathf.Clamp01((Time.time - tween.StartTime) / tween.Duration);
        tween.Apply(progress);
        if (progress < 1f)
        {
            return;
        }
        Action onComplete = tween.OnComplete;
        tween = null;
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
