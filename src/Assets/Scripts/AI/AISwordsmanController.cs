/*
 * Chases the player with a FirstPersonMover and fights on timers. A fallen mover just presses one
 * random direction key per frame. Otherwise it turns toward the player, strafes in scheduled
 * windows, taps the jetpack now and then, runs forward beyond RunForwardUntilRange and swings
 * within MaxRangeToAttack. It also jumps, pressing jump again in mid-air as a kick. Disabling
 * resets the equipped weapon to the sword.
 */
using UnityEngine;

public class AISwordsmanController : AIController 
{
	public float HorzinotalCursorMovementPerRelativeRotation;
	public MinMaxRange WaitBetweenAttacks;
	public MinMaxRange WaitBetweenJumps;
	public MinMaxRange JumpKickFrequency;
	public MinMaxRange StrafeDuration;
	public MinMaxRange WaitbetweenStrafes;
	public MinMaxRange WaitbetweenJetpacks;
	public bool AllowStrafing;

	private FirstPersonMover _firstPersonMover;
	private Transform _playerTransform;
	private float _nextAttack;
	private float _nextJump;
	private float _nextJetpack;
	private float _nextKickAttempt;
	private float _startStrafe;
	private float _endStrafe;
	private bool _strafeRight;

	public float RunForwardUntilRange = 3f;
	public float MaxRangeToAttack = 5f;

	private void OnDisable()
	{
		_firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
	}

	private void OnEnable()
	{
		_firstPersonMover = GetComponent<FirstPersonMover>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
		_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();

		scheduleNextStrafe();
	}

	private void scheduleNextStrafe()
	{
		_startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
		_strafeRight = Random.Range(0, 2) == 0;
		_endStrafe = _startStrafe + StrafeDuration.GetRandomValue();
	}

	private void Update()
	{
		_playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		if (_playerTransform == null)
			return;

		if (_firstPersonMover.HasFallenDown())
		{
			// Integer Random.Range(0, 4) yields 0 to 3, one value per direction key.
			int fallDownRecoverAction = Random.Range(0, 4);
			if (fallDownRecoverAction == 0)
			{
				_firstPersonMover.SetUpKeyDown(true);
			}
			else if (fallDownRecoverAction == 1)
			{
				_firstPersonMover.SetDownKeyDown(true);
				
			}
			else if (fallDownRecoverAction == 2)
			{
				_firstPersonMover.SetRightKeyDown(true);
				
			}
			else if (fallDownRecoverAction == 3)
			{
				_firstPersonMover.SetLeftKeyDown(true);
				
			}

			return;
		}

		Vector3 diffPosition = _playerTransform.position - transform.position;
		float distanceToTarget = diffPosition.magnitude;

		float targetRotation = WorldQueries.GetRotationYFromDirection(diffPosition);

		float relativeRotation = Mathf.DeltaAngle(transform.eulerAngles.y, targetRotation);

		if (AllowStrafing && Time.time > _startStrafe)
		{
			if (_strafeRight)
			{
				_firstPersonMover.SetRightKeyDown(true);
			}
			else
			{
				_firstPersonMover.SetLeftKeyDown(true);
			}

			if (Time.time > _endStrafe)
			{
				scheduleNextStrafe();

			}
		}

		if (Time.time > _nextJetpack)
		{
			// The jetpack key is down only on the frame its timer fires and is released on every
			// other frame.
			_firstPersonMover.SetJetPackKeyDown(true);
			_nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
		}
		else
		{
			_firstPersonMover.SetJetPackKeyDown(false);
		}

		// While the jetpack is engaged, the mover turns only when the player is within 90 degrees
		// either side of its heading.
		if (!_firstPersonMover.IsJetpackEngaged() || Mathf.Abs(relativeRotation) < 90f)
		{
			_firstPersonMover.SetHorizontalCursorMovement(relativeRotation * HorzinotalCursorMovementPerRelativeRotation);
		}

		// The two ranges overlap: at distance 4, with the defaults of 3 and 5, the mover keeps
		// running forward and may also attack.
		if (distanceToTarget > RunForwardUntilRange)
		{
			_firstPersonMover.SetUpKeyDown(true);
		}

		if (distanceToTarget < MaxRangeToAttack)	
		{

			if (Time.time > _nextAttack)
			{
				_firstPersonMover.SetAttackKeyDown(true);			
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				// A swing also pushes the next kick attempt out by a fresh WaitBetweenAttacks
				// draw.
				_nextKickAttempt = Time.time + WaitBetweenAttacks.GetRandomValue();
			}
			else
			{
				_firstPersonMover.SetAttackKeyDown(false);			
			}
		}

		// Leg damage stops jumping and kicking entirely.
		if (!_firstPersonMover.HasLegDamage())
		{
			if (!_firstPersonMover.IsJumping())
			{
				if (Time.time > _nextJump)
				{
					_firstPersonMover.SetJumpKeyDown(true);
					_nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
					// Each jump starts the kick timer, so mid-air jump presses come after a
					// JumpKickFrequency delay.
					_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
				}
			}
			else if (Time.time > _nextKickAttempt)
			{
				// try to kick again, will only work if there is a target
				_firstPersonMover.SetJumpKeyDown(true);
				_nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
			}
		}

	}


}
