/*
 * Steers a MortarWalker toward the player and lobs shots on a timed cycle. Each frame it turns by
 * horizontal cursor movement, optionally strafes in scheduled windows and holds a randomly chosen
 * distance. Before _nextStartAim it holds attack off, and between _nextStartAim and _nextAttack it
 * aims the head and sets the launch speed. Once _nextAttack passes it fires and schedules the next
 * cycle. With predictive aiming, a player velocity sampled every WaitBetweenAimMeasurements shifts
 * the aim point by the shot's flight time.
 */
using UnityEngine;

public class AIMortarWalkerController : AIController 
{

	public float HorzinotalCursorMovementPerRelativeRotation;
	public MinMaxRange WaitBetweenAttacks;
	public MinMaxRange AimTimeBeforeAttack;
	public Vector3 RandomAimError;
	public bool UsePredictiveAiming;
	public float WaitBetweenAimMeasurements;
	public MinMaxRange StrafeDuration;
	public MinMaxRange WaitbetweenStrafes;
	public bool AllowStrafing;
	public bool AllowMovingTowardsPlayer;
	public float TargetDistanceBuffer = 1f;
	public MinMaxRange TargetDistanceToPlayer;
	public MinMaxRange TimeToStayAtTargetDistance;

	private Character _character;
	private MortarWalker _mortarWalker;
	private Transform _playerTransform;
	private float _nextAttack;
	private float _nextStartAim;
	private Vector3 _aimOffset;
	private float _lastAimTime;
	private Vector3 _lastPlayerPosition;
	private Vector3 _estimatedPlayerVelocity;
	private Vector3 _randomAimErrorAppliedToThisAim;
	private float _startStrafe;
	private float _endStrafe;
	private bool _strafeRight;
	private float _targetDistanceToPlayer;
	private float _timeToPickNewTargetDistance;

	private void OnEnable()
	{
		_character = GetComponent<Character>();
		_mortarWalker = GetComponent<MortarWalker>();
		_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
		// Aiming starts a random aim time before the attack. With a wait of 3 s and an aim of 1 s,
		// aiming runs from now+2 to now+3, and an aim time longer than the wait makes aiming start
		// at once.
		_nextStartAim = _nextAttack - AimTimeBeforeAttack.GetRandomValue();
		_aimOffset = Vector3.zero;
		_estimatedPlayerVelocity = Vector3.zero;
		_lastAimTime = Time.time;
		_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z)); 

		scheduleNextStrafe();

		_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
		_timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();

	}

	private void scheduleNextStrafe()
	{
		_startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
		// Integer Random.Range excludes the maximum, so this is a 50/50 pick of 0 or 1.
		_strafeRight = Random.Range(0, 2) == 0;
		_endStrafe = _startStrafe + StrafeDuration.GetRandomValue();
	}

	private void Update()
	{
		_playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
		if (_playerTransform == null)
		{
			_character.SetAttackKeyDown(false);
			return;
		}
		Vector3 diffPosition = _playerTransform.position + _aimOffset - transform.position;
		float distanceToTarget = diffPosition.magnitude;



		float targetRotation = WorldQueries.GetRotationYFromDirection(diffPosition);

		// DeltaAngle returns the signed shortest turn: facing 350 with a target at 10 gives 20.
		float relativeRotation = Mathf.DeltaAngle(transform.eulerAngles.y, targetRotation);

		_character.SetHorizontalCursorMovement(relativeRotation * HorzinotalCursorMovementPerRelativeRotation);

		if (AllowStrafing && Time.time > _startStrafe)
		{
			if (_strafeRight)
			{
				_character.SetRightKeyDown(true);
			}
			else
			{
				_character.SetLeftKeyDown(true);
			}

			if (Time.time > _endStrafe)
			{
				scheduleNextStrafe();
			}
		}

		if (AllowMovingTowardsPlayer)
		{
			// TargetDistanceBuffer makes a dead band: with a target of 10 and a buffer of 1, the
			// walker advances beyond 11 and backs off under 9.
			if (distanceToTarget > _targetDistanceToPlayer + TargetDistanceBuffer)
			{
				_character.SetUpKeyDown(true);
			}
			else if (distanceToTarget < _targetDistanceToPlayer - TargetDistanceBuffer && Time.time > _endStrafe)
			{
				// With strafing allowed, the strafe block above reschedules as soon as _endStrafe
				// passes, so backing off only happens when AllowStrafing is off and the first
				// strafe end time is past.
				_character.SetDownKeyDown(true);
			}

			if (Time.time > _timeToPickNewTargetDistance)
			{
				_targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
                _timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
			}
		}

		if (UsePredictiveAiming)
		{
			if (Time.time > _lastAimTime + WaitBetweenAimMeasurements)
			{
				// calc new estimated player velocity
				float deltaTime = Time.time - _lastAimTime;
				Vector3 posDiff = _playerTransform.position - _lastPlayerPosition + _randomAimErrorAppliedToThisAim;
                // The random aim error is added to the measured displacement, so it skews the
                // estimate; a move of (2,0,0) over 0.5 s with zero error gives (4,0,0).
                _estimatedPlayerVelocity = posDiff / deltaTime;


				_lastPlayerPosition = _playerTransform.position;
				_lastAimTime = Time.time;
			}
		}

		if (Time.time > _nextStartAim)
		{
			if (Time.time < _nextAttack)
			{
				// aiming phase, predict player position and look there
				if (UsePredictiveAiming)
				{
					// bullet fly time
					float velHorizontal = getFireVelocityHorizontal(diffPosition);
					// Flight time is the straight-line distance divided by the horizontal part of
					// the launch speed.
					float bulletFlyTime = distanceToTarget / velHorizontal;


					// approx player pos when bullet arrive with player velocity continued
					diffPosition += _estimatedPlayerVelocity * bulletFlyTime;
					distanceToTarget = diffPosition.magnitude;
					float currentRotation = WorldQueries.GetRotationYFromDirection(transform.forward);
					targetRotation = WorldQueries.GetRotationYFromDirection(diffPosition);
					relativeRotation = Mathf.DeltaAngle(currentRotation, targetRotation);

				}

 


				_mortarWalker.RotateHeadTowards(relativeRotation);
				_mortarWalker.SetProjectileVelocity(getFireVelocity(diffPosition));
			}
			else
			{
				_character.SetAttackKeyDown(true);
				_nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
				// Aiming never starts sooner than 0.5 s after a shot, even when the drawn aim time
				// exceeds the wait.
				_nextStartAim = Mathf.Max(_nextAttack - AimTimeBeforeAttack.GetRandomValue(), Time.time + 0.5f);
				_randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x), Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z)); 
			}
		}
		else
		{
			_character.SetAttackKeyDown(false);
		}
	



	}

	private float getFireVelocity(Vector3 playerPositionDiff)
	{
		// bullets are fired with gravity
		Vector3 target = transform.position + playerPositionDiff;

		Vector3 posDiff = target - _mortarWalker.GetFirePosition();


        float distanceHorizontal = Mathf.Sqrt(posDiff.x * posDiff.x + posDiff.z * posDiff.z);
        
		Vector3 fireDirection = _mortarWalker.GetFireDirection();
		Vector3 fireDirectionFlatY = new Vector3(fireDirection.x, 0f, fireDirection.z);

		float firingAngle = Mathf.Atan2 (fireDirection.y, fireDirectionFlatY.magnitude);

		// Solves the arc y = d·tanθ − g·d²/(2v²cos²θ) for v, with d the horizontal distance, θ the
		// launch angle taken from the fire direction and y the height difference. The abs calls
		// and 0.01 floors keep the division and square root defined.
		float p0Radius = Mathf.Abs(distanceHorizontal * Mathf.Tan(firingAngle) - posDiff.y);
		if (p0Radius == 0f)
			p0Radius = 0.01f;

		float cosFireAngle = Mathf.Abs(Mathf.Cos(firingAngle));
		if (cosFireAngle == 0f)
			cosFireAngle = 0.01f;

		// Example: θ = 45°, d = 10, y = 0 and g = 9.81 give sqrt(49.05)/0.707 ≈ 9.9, whose range
		// v²·sin2θ/g comes back to 10.
		float velocity = Mathf.Sqrt((0.5f * Physics.gravity.magnitude  * distanceHorizontal * distanceHorizontal ) / (p0Radius)) / cosFireAngle;



		return velocity;

	}

	private float getFireVelocityHorizontal(Vector3 playerPositionDiff)
	{
		Vector3 fireDirection = _mortarWalker.GetFireDirection();
		Vector3 fireDirectionFlatY = new Vector3(fireDirection.x, 0f, fireDirection.z);
		float firingAngle = Mathf.Atan2 (fireDirection.y, fireDirectionFlatY.magnitude);

		float velocity = getFireVelocity(playerPositionDiff);

		// This is the horizontal part of the launch speed: 9.9 at 45° gives about 7.0.
		return velocity * Mathf.Abs (Mathf.Cos(firingAngle));
		
	}





}
