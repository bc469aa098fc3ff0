/*
 * Moves the jaw at a constant speed toward a target local position and X rotation over a set time.
 * Each SetTargetPosition call recomputes the speeds from the current pose.
 */
using UnityEngine;

public class CommentatorJawAnimator : MonoBehaviour
{
    private Vector3 _positionChangeSpeed;
    private Vector3 _eulerChangeSpeed;
    /// <summary>
    /// A value of -1 means no tween is running.
    /// </summary>
    private float _totalSecondsToChange = -1f;

    public void SetTargetPosition(Vector3 targetPosition, float targetRotationX, float tweenTime)
    {
        _positionChangeSpeed = (targetPosition - transform.localPosition) / tweenTime;
        _eulerChangeSpeed = new Vector3(Mathf.DeltaAngle(transform.localEulerAngles.x, targetRotationX), 0f, 0f) / tweenTime;
        _totalSecondsToChange = tweenTime;
    }

    void Update()
    {
        if (_totalSecondsToChange > 0f)
        {
            // The last step is capped at the time left, so the jaw lands on the target without
            // overshoot. Example: a 0.1 s tween with 0.06 s frames moves by 0.06 s, then 0.04 s
            // worth.
            float timeToChange = Mathf.Min(_totalSecondsToChange, Time.deltaTime);
            transform.localPosition += _positionChangeSpeed * timeToChange;
            transform.localEulerAngles += _eulerChangeSpeed * timeToChange;
            _totalSecondsToChange -= timeToChange;
        }
    }
}
