/*
 * Added to an object to slide its local position and rotation toward zero at constant rates over a
 * given time. At the end it snaps to zero exactly, calls an optional callback and removes itself.
 */
using UnityEngine;

public class MoveLocalToZero : MonoBehaviour
{
    private Vector3 _moveSpeed;
    private Vector3 _rotationSpeed;
    private float _timeElapsed;
    private float _totalTime;
    private System.Action _completeCallback;

    /// <summary>
    /// Call this right after adding the component. An Update that runs before it sees a total time
    /// of zero and finishes at once. Example rates: local position (4,0,-2) over 2 s moves at
    /// (-2,0,1) per second. DeltaAngle takes the short way, so a y angle of 350 turns +10 degrees.
    /// </summary>
    public void StartMoving(float totalTime, System.Action completeCallback = null)
    {
        _completeCallback = completeCallback;
        _timeElapsed = 0f;
        _totalTime = totalTime;
        _moveSpeed = -transform.localPosition/totalTime;
        _rotationSpeed = new Vector3(Mathf.DeltaAngle(transform.localEulerAngles.x, 0f),
            Mathf.DeltaAngle(transform.localEulerAngles.y, 0f),
            Mathf.DeltaAngle(transform.localEulerAngles.z, 0f))/totalTime;
    }

    void Update()
    {
        _timeElapsed += Time.deltaTime;
        if (_timeElapsed > _totalTime)
        {
            // Snapping removes whatever error the per-frame steps left.
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;

            if (_completeCallback != null)
            {
                _completeCallback();
            }

            Destroy(this);
        }
        else
        {
            transform.localPosition += _moveSpeed*Time.deltaTime;
            transform.localEulerAngles += _rotationSpeed*Time.deltaTime;
        }

    }
}
