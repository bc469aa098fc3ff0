/*
 * Drives a FirstPersonMover each frame by pressing its keys and moving its cursor, aiming at the
 * player transform from CharacterTracker. OnEnable rolls the first random deadlines for attacks,
 * jumps, strafes, jetpack presses and the preferred distance. Update compares Time.time against
 * these deadlines and re-rolls each one when it fires. The aim point is the player position plus a
 * height offset and, optionally, a lead computed from a sampled player velocity and the arrow
 * speed. The direction and distance to that aim point then drive turning, weapon switching,
 * approaching, attacking and jumping, in that order.
 */
using UnityEngine;

public class AIBowmanController : AIController
{
    public float MaxRangeToAttack = 5f;
    /// <summary>
    /// Converts the yaw error in degrees into horizontal cursor input, so an error of 30 degrees at
    /// 0.02 gives 0.6.
    /// </summary>
    public float HorzinotalCursorMovementPerRelativeRotation;
    public float VerticalCursorMovementPerRelativeRotation;
    public MinMaxRange WaitBetweenAttacks;
    public MinMaxRange WaitBetweenJumps;
    public MinMaxRange JumpKickFrequency;
    public MinMaxRange AttackDuration;
    public MinMaxRange AimHeightRange;

    /// <summary>
    /// Half-widths of a uniform error rolled separately on each axis, so x = 0.5 gives an x error
    /// in [-0.5, 0.5].
    /// </summary>
    public Vector3 RandomAimError;

    public bool UsePredictiveAiming;
    /// <summary>
    /// Minimum number of seconds between player velocity samples when predictive aiming is on.
    /// </summary>
    public float WaitBetweenAimMeasurements;

    public MinMaxRange StrafeDuration;
    public MinMaxRange WaitbetweenStrafes;

    public bool AllowStrafing;

    public bool AllowMovingTowardsPlayer;
    public MinMaxRange TargetDistanceToPlayer;
    /// <summary>
    /// Dead zone around the chosen distance: with a target of 8 and a buffer of 1, the bot walks
    /// forward beyond 9, backs off below 7 and holds its ground in between.
    /// </summary>
    public float TargetDistanceBuffer = 1f;
    public MinMaxRange TimeToStayAtTargetDistance;

    public bool AllowSwitchingWeapons;
    public float RangeToSwitchToSwords;
    public float RangeToSwitchToBow;
    /// <summary>
    /// Replaces the chosen distance when swords get equipped, so the approach logic closes in.
    /// </summary>
    public float RunForwardUntilSwordDistance;

    public MinMaxRange WaitbetweenJetpacks;

    FirstPersonMover _firstPersonMover;

    private float _nextAttack;
    /// <summary>
    /// A value of -1 means no attack key release is pending.
    /// </summary>
    private float _nextAttackKeyUp;
    private float _nextJump;
    private float _nextKickAttempt;
    private float _nextJetpack;

    /// <summary>
    /// Only y is ever set; it is re-rolled from AimHeightRange after each attack.
    /// </summary>
    private Vector3 _aimOffset;
    private float _lastAimTime;
    private Vector3 _lastPlayerPosition;
    private Vector3 _estimatedPlayerVelocity;
    /// <summary>
    /// Rolled once per shot and kept until the next attack, so the error stays the same while one
    /// aim is being held.
    /// </summary>
    private Vector3 _randomAimErrorAppliedToThisAim;
    private Transform _playerTransform;

    private float _startStrafe;
    private float _endStrafe;
    private bool _strafeRight;

    private float _targetDistanceToPlayer;
    private float _timeToPickNewTargetDistance;

    void OnDisable()
    {
        // Restores the bow when the controller is disabled, undoing any switch to swords made in
        // Update.
        _firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
    }

    void OnEnable()
    {
        _firstPersonMover = GetComponent<FirstPersonMover>();

        _nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
        _nextAttackKeyUp = -1f;

        _nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
        _aimOffset = Vector3.zero;
        _aimOffset.y = AimHeightRange.GetRandomValue();
        _estimatedPlayerVelocity = Vector3.zero;
        _lastAimTime = Time.time;
        _randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x),
             Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));

        scheduleNextStrafe();

        _targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
        _timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();

        _nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
    }

    void scheduleNextStrafe()
    {
        _startStrafe = Time.time + WaitbetweenStrafes.GetRandomValue();
        // Random.Range with integer bounds excludes the upper bound, so this is a fair choice
        // between 0 and 1.
        _strafeRight = Random.Range(0, 2) == 0;

        // The strafe window runs from _startStrafe to _endStrafe, and both times are absolute
        // values of Time.time.
        _endStrafe = _startStrafe + StrafeDuration.GetRandomValue();
    }

    void Update()
    {
        // Fetched again every frame, and the rest of Update is skipped while no player exists.
        _playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();

        if (_playerTransform == null)
        {
            return;
        }

        if (_firstPersonMover.HasFallenDown())
        {
            // While fallen down, the bot presses one random direction key, picked from 0 to 3, and
            // does nothing else that frame.
            int randomDirection = Random.Range(0, 4);
            if (randomDirection == 0)
            {
                _firstPersonMover.SetUpKeyDown(true);
            }
            else if (randomDirection == 1)
            {
                _firstPersonMover.SetDownKeyDown(true);
            }
            else if (randomDirection == 2)
            {
                _firstPersonMover.SetRightKeyDown(true);
            }
            else if (randomDirection == 3)
            {
                _firstPersonMover.SetLeftKeyDown(true);
            }
            return;
        }

        // Velocity is estimated as displacement over the elapsed time since the last sample. A
        // player who moved 2 units in 0.5 s gives 4 units per second.
        if (UsePredictiveAiming && Time.time > _lastAimTime + WaitBetweenAimMeasurements)
        {
            float dt = Time.time - _lastAimTime;

            // The per-shot error is added to the displacement before dividing, so an error of 0.5
            // over 0.5 s adds 1 unit per second to the estimate.
            Vector3 playerDisplacement = _playerTransform.position - _lastPlayerPosition + _randomAimErrorAppliedToThisAim;

            _estimatedPlayerVelocity = playerDisplacement / dt;

            _lastPlayerPosition = _playerTransform.position;
            _lastAimTime = Time.time;
        }

        Vector3 targetPosition = _playerTransform.position + _aimOffset;

        if (UsePredictiveAiming)
        {
            float dist = (targetPosition - transform.position).magnitude;

            float arrowVelocity = Singleton<ProjectileManager>.Instance.GetArrowVelocity();

            // Estimated arrow flight time: 20 units at 40 units per second gives 0.5 s, so the aim
            // point is moved by half the estimated velocity.
            float dt = dist/arrowVelocity;

            targetPosition += _estimatedPlayerVelocity * dt;
        }

        // Every range check below uses the distance to the led aim point, not to the player's
        // body.
        Vector3 directionToPlayer = targetPosition - transform.position;
        float distanceToPlayer = directionToPlayer.magnitude;

        // Between RangeToSwitchToSwords and RangeToSwitchToBow nothing changes, which keeps the
        // bot from switching back and forth around a single threshold.
        if (AllowSwitchingWeapons)
        {
            if (distanceToPlayer < RangeToSwitchToSwords)
            {
                if (_firstPersonMover.GetEquippedWeaponType() != WeaponType.Sword)
                {
                    _firstPersonMover.SetEquippedWeaponType(WeaponType.Sword);
                    _targetDistanceToPlayer = RunForwardUntilSwordDistance;
                }
            }
            else if (distanceToPlayer > RangeToSwitchToBow)
            {
                if (_firstPersonMover.GetEquippedWeaponType() != WeaponType.Bow)
                {
                    _firstPersonMover.SetEquippedWeaponType(WeaponType.Bow);
                }
            }
        }


        // The jetpack key is held down for a single frame when the deadline passes and is released
        // on every other frame.
        if (Time.time > _nextJetpack)
        {
            _firstPersonMover.SetJetPackKeyDown(true);
            _nextJetpack = Time.time + WaitbetweenJetpacks.GetRandomValue();
        }
        else
        {
            _firstPersonMover.SetJetPackKeyDown(false);
        }

        float targetYaw = WorldQueries.GetRotationYFromDirection(directionToPlayer);
        // DeltaAngle returns the signed shortest difference in -180..180, so turning from 350 to
        // 10 degrees gives +20 rather than -340. Yaw steering is skipped while the jetpack is
        // engaged.
        float deltaYaw = Mathf.DeltaAngle(transform.eulerAngles.y, targetYaw);
        if (!_firstPersonMover.IsJetpackEngaged())
        {
            _firstPersonMover.SetHorizontalCursorMovement(deltaYaw * HorzinotalCursorMovementPerRelativeRotation);
        }

        float targetTilt = WorldQueries.GetRotationXFromDirection(directionToPlayer);
        // Tilt error is measured against the mover's own tilt rather than the transform's
        // rotation.
        float deltaTilt = Mathf.DeltaAngle(_firstPersonMover.GetTilt(), targetTilt);
        _firstPersonMover.SetVerticalCursorMovement(deltaTilt * VerticalCursorMovementPerRelativeRotation);

        // The strafe key is held on every frame after _startStrafe. On the first frame past
        // _endStrafe the next window is scheduled.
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

        if (AllowMovingTowardsPlayer)
        {
            if (distanceToPlayer > _targetDistanceToPlayer + TargetDistanceBuffer)
            {
                _firstPersonMover.SetUpKeyDown(true);
            }
            else if (distanceToPlayer < _targetDistanceToPlayer - TargetDistanceBuffer)
            {
                // Backing away only happens once Time.time is past _endStrafe. When strafing is
                // allowed, the block above reschedules _endStrafe on the same frame that it
                // passes.
                if (Time.time > _endStrafe)
                {
                    _firstPersonMover.SetDownKeyDown(true);
                }
            }

            if (Time.time > _timeToPickNewTargetDistance)
            {
                // A new distance is picked only while the bow is equipped, so the sword approach
                // distance is kept until the bot switches back.
                if (_firstPersonMover.GetEquippedWeaponType() == WeaponType.Bow)
                {
                    _targetDistanceToPlayer = TargetDistanceToPlayer.GetRandomValue();
                    _timeToPickNewTargetDistance = Time.time + TimeToStayAtTargetDistance.GetRandomValue();
                }
            }
        }

        if (distanceToPlayer < MaxRangeToAttack)
        {
            if (Time.time > _nextAttack)
            {
                // The attack key is pressed once and released later at _nextAttackKeyUp. The next
                // attack comes at least 0.2 s after that release: a wait of 1.0 with a duration of
                // 1.5 gives max(t+1, t+1.7) = t+1.7.
                _firstPersonMover.SetAttackKeyDown(true);
                _nextAttack = Time.time + WaitBetweenAttacks.GetRandomValue();
                _nextKickAttempt = Time.time + WaitBetweenAttacks.GetRandomValue();
                _nextAttackKeyUp = Time.time + AttackDuration.GetRandomValue();
                _nextAttack = Mathf.Max(_nextAttack, _nextAttackKeyUp + 0.2f);
                _aimOffset.y = AimHeightRange.GetRandomValue();
                _randomAimErrorAppliedToThisAim = new Vector3(Random.Range(-RandomAimError.x, RandomAimError.x),
                    Random.Range(-RandomAimError.y, RandomAimError.y), Random.Range(-RandomAimError.z, RandomAimError.z));
            }
            else
            {
                _firstPersonMover.SetAttackKeyDown(false);

                // The held attack is released only once its time has passed and the yaw error is
                // under 20 degrees. Resetting the pending time to -1 makes the release happen
                // once.
                if (_nextAttackKeyUp > 0f && Time.time > _nextAttackKeyUp && Mathf.Abs(deltaYaw) < 20f)
                {
                    _nextAttackKeyUp = -1f;
                    _firstPersonMover.SetAttackKeyUp(true);
                }
                else
                {
                    _firstPersonMover.SetAttackKeyUp(false);
                }
            }
        }
        // On the ground, the bot jumps when its jump deadline passes. While airborne it presses
        // jump again at JumpKickFrequency intervals. All of this is skipped while the character
        // has leg damage.
        if (!_firstPersonMover.HasLegDamage())
        {
            if (!_firstPersonMover.IsJumping())
            {
                if (Time.time > _nextJump)
                {
                    _firstPersonMover.SetJumpKeyDown(true);
                    _nextJump = Time.time + WaitBetweenJumps.GetRandomValue();
                    _nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
                }
            }
            else
            {
                if (Time.time > _nextKickAttempt)
                {
                    _firstPersonMover.SetJumpKeyDown(true);
                    _nextKickAttempt = Time.time + JumpKickFrequency.GetRandomValue();
                }
            }
        }
    }
}
