/*
 * Drives a GarbageRobot through a collect-and-deliver loop. AssignTarget claims a piece and flies
 * to it. On each arrival onMoveArrived presses attack, which picks up or drops, and starts a
 * WaitAfterPickingUpGarbage timer. When that timer runs out, Update flips _flyingToGarbage and
 * either heads to the drop point or claims the next piece. When the manager has no more garbage,
 * the robot flies to the fly-back point and destroys itself on arrival.
 */
using UnityEngine;

public class AIGarbageRobotController : AIController 
{
	public Vector3 TargetOffset;
	public float HorzinotalCursorMovementPerRelativeRotation;
	public float VerticalCursorMovementPerRelativeRotation;
	public float WaitAfterPickingUpGarbage;

	private GarbageRobot _garbageRobot;

	private GarbageTarget _garbageTarget;
	private float _timeToSwitchTarget;
	private bool _flyingToGarbage;
	private bool _isFlyingBack;

	public float RunForwardUntilRange = 1f;

	public void AssignTarget(GarbageTarget garbageTarget)
	{
		_garbageTarget = garbageTarget;
		_garbageTarget.State = GarbageState.BeingCollected;

		_garbageRobot.SetTargetMovePosition(_garbageTarget.transform.position + TargetOffset, onMoveArrived);
		_flyingToGarbage = true;
		// A value of -1 means no switch is pending until the robot arrives and presses attack.
		_timeToSwitchTarget = -1f;
	}

	private void onMoveArrived()
	{
		if (_isFlyingBack)
		{
			// we arrived back, recycle ourself 
			Singleton<GarbageManager>.Instance.OnRobotArrivedBack();

			Destroy(gameObject);
		}
		else if (_flyingToGarbage && !_garbageRobot.HasGarbageAttached() || !_flyingToGarbage && _garbageRobot.HasGarbageAttached())
		{
            // Attack is pressed only when the arrival matches the phase: empty at a garbage piece,
            // or loaded at the drop point.
            _garbageRobot.SetAttackKeyDown(true);

			_timeToSwitchTarget = Time.time + WaitAfterPickingUpGarbage;

		}
	}

	public GarbageTarget GetGarbageTarget()
	{
		return _garbageTarget;
	}

	public override void OnDeath()
	{
		base.OnDeath();

		// A piece still marked BeingCollected is handed back so another robot can claim it.
		if (_garbageTarget != null && _garbageTarget.State == GarbageState.BeingCollected)
		{
			_garbageTarget.State = GarbageState.ReadyToCollect;

		}
	}

	private void OnEnable()
	{
		_garbageRobot = GetComponent<GarbageRobot>();
	}

	private void Update()
	{

		if (_timeToSwitchTarget > 0f && Time.time > _timeToSwitchTarget)
		{
			// switch to either fly to drop target or find next garbage
			_flyingToGarbage = !_flyingToGarbage;
			_timeToSwitchTarget = -1f;

			if (_flyingToGarbage)
			{
				// try to find next garbage target
				GarbageTarget target = Singleton<GarbageManager>.Instance.GetNextAvailableGarbageTarget();
				if (target != null)
				{
					AssignTarget(target);
				}
				else
				{
					// no more garbage, fly back
					Transform flyBackTarget = Singleton<GarbageManager>.Instance.GetFlyBackTarget();
					_garbageRobot.SetTargetMovePosition(flyBackTarget.position, onMoveArrived);
					_isFlyingBack = true;
					_flyingToGarbage = false;
				}
			}
			else
			{
				Transform target = Singleton<GarbageManager>.Instance.GetTargetGarbageDropTransform();
				_garbageRobot.SetTargetMovePosition(target.position + TargetOffset, onMoveArrived);
			}

		}

	}


}
