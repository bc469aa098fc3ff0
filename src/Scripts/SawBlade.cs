using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves a blade back and forth at constant speed between a start and an end point, each leg taking
/// _moveTime. SetMoveValues must run first: it takes the current position as the start and can
/// begin partway along the first leg. StopWhenReturnedToStart asks for a halt that happens at the
/// next arrival at the start. At that point rotation and cutting are switched off and the component
/// disables itself.
/// </summary>
public class SawBlade : MonoBehaviour {

    public BladeCutArea[] CutAreas;
    public Rotator BladeRotator;
    private float _moveTime;
    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private bool _movingToEnd;
    private Vector3 _moveVelocity;
    private float _timeElapsed;
    private bool _shouldStopWhenReturnedToStart;
    private bool _disableStopAtEndOfLevel;

    public void SetDisableStopAtEndOfLevel(bool value)
    {
        _disableStopAtEndOfLevel = value;
    }

    public void StopWhenReturnedToStart()
    {
        // Ignored once SetDisableStopAtEndOfLevel(true) has been called, but a later disable does
        // not cancel a stop already requested.
        if (!_disableStopAtEndOfLevel)
        {
            _shouldStopWhenReturnedToStart = true;
        }
    }

    public void SetMoveValues(Vector3 endPosition, float moveTime, float offsetFraction)
    {
        _endPosition = endPosition;
        _moveTime = moveTime;
        _startPosition = transform.position;

        // Example: start (0,0,0), end (10,0,0) and offsetFraction 0.3 place the blade at (3,0,0)
        // with 0.3*moveTime already elapsed, so the first leg ends on time.
        transform.position = _startPosition + (offsetFraction*(_endPosition - _startPosition));
        _movingToEnd = true;
        _moveVelocity = (_endPosition - _startPosition)/_moveTime;
        _timeElapsed = offsetFraction*moveTime;
    }

    private void Update()
    {
        _timeElapsed += Time.deltaTime;
        transform.position += _moveVelocity*Time.deltaTime;

        if (_timeElapsed > _moveTime)
        {
            if (_movingToEnd)
            {
                // Snapping to the endpoint removes the last frame's overshoot before the direction
                // is reversed.
                transform.position = _endPosition;
                _movingToEnd = false;
                _moveVelocity = (_startPosition - transform.position)/_moveTime;
            }
            else
            {
                transform.position = _startPosition;
                if (_shouldStopWhenReturnedToStart)
                {
                    BladeRotator.enabled = false;

                    //stop cutting
                    for (int i = 0; i < CutAreas.Length; i++)
                    {
                        CutAreas[i].SetSwordCuttingEnabled(false);
                    }
                    enabled = false;
                    return;
                }

                _movingToEnd = true;
                _moveVelocity = (_endPosition - transform.position)/_moveTime;
            }
            _timeElapsed = 0;
        }
    }
}
