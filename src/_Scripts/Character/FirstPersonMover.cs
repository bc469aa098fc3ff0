/*
 * Runs a mech character, player or not, from per-frame input flags and animation or physics
 * callbacks. Update turns the flags into movement direction, get-up rolls, jetpack engagement, yaw
 * and camera tilt, jumps and kicks, and sword or bow attacks, pushes the results to the upper and
 * leg animators, then clears the one-frame flags. FixedUpdate moves the transform directly:
 * steering at MaxSpeed, plus a decaying `_temporaryVelocity` spent against
 * `_distanceLeftToKnockBack`, plus jetpack thrust. Knockback, rolls, bow recoil and kicks all feed
 * that shared velocity and distance pair. Awake must build the character model before Start, and
 * Start must run before weapons can really be equipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstPersonMover : Character
{
	public float AttackSpeed;
	public float CursorRotationSpeedHorizontal;
	public float CursorRotationSpeedVertical;
	public float CollisionRadius;
	public float HorizontalMovementRequiredForSideStrike = 0.1f;
	public float RotationForSideStrike = 15.0f;
	public float VelocityKnockbackOnImpact;
	public float DistanceToKnockback;
	public float BaseAnimatorRunSpeed = 2.0f;
	/// <summary>
	/// -1 means no landed attack has been recorded yet; OnStruckOpponent stores each new attack ID
	/// it is told about.
	/// </summary>
	private int _lastAttackIDThatLanded = -1;
	public CharacterModel CharacterModelPrefab;
	public Transform CameraHolderTransform;
	public Animator CameraHolderAnimator;
	public Camera PlayerCamera;
	public float MinCameraTilt;
	public float MaxCameraTilt;
	public Vector3 JumpVelocity;
	public float KickVelocityMagnitude;
	public float KickedVelocityMagnitude;
	public float MaxDistanceToKick;
	public float KickedTimeToStayDown;
	private bool _isMoving;
	private bool _isMovingForward;
	private bool _isMovingBack;
	private bool _isMovingRight;
	private bool _isMovingLeft;
	private Vector3 _moveDirection;
	private bool _isJumping;
	private bool _isKicking;
	private bool _isFalling;
	private bool _isOnFloorFromKick;
	private bool _isGettingUpFromKick;
	private bool _isAirCleaving;
	/// <summary>
	/// Starts at 1 in Awake and is set to 0.5 once a leg is damaged; it scales the steering
	/// distance in FixedUpdate.
	/// </summary>
	private float _moveSpeedMultiplier;
	/// <summary>
	/// Floor collider local Y from the previous FixedUpdate, used to detect the animated model
	/// dipping below its last height.
	/// </summary>
	private float _lastFloorColliderY;
	private bool _struckForwardRightLastTime;
	private ArrowProjectile _nockedArrow;
	private bool _isUnbalanced;
	private Rigidbody _rigidbody;
	private float _timeToRecoverFromKick;
	/// <summary>
	/// FixedUpdate applies no temporary velocity until Time.time passes this; forward and back
	/// get-up rolls use it to delay their push.
	/// </summary>
	private float _timeToEngageTemporaryVelocity;
	/// <summary>
	/// playImpactReactAnimation does nothing before this time, so the bow-drop weapon switch
	/// animation is not overridden by a hit reaction.
	/// </summary>
	private float _hitReactionsDisabledUntil;
	private WeaponType _currentWeapon;
	/// <summary>
	/// Weapon requested before Start created `_equippedWeapons`; Start applies it and resets this
	/// to None.
	/// </summary>
	private WeaponType _currentWeaponToInitialize;
	private List<WeaponType> _equippedWeapons;
	private CharacterModel _characterModel;
	private EnergySource _energySource;
	private UpgradeCollection _upgradeCollection;
	/// <summary>
	/// Unscaled width of the block area, so each refreshUpgrades call scales from the original
	/// instead of compounding: with 1 and BlockAreaScale 2, every refresh gives 2, not 2, 4, 8.
	/// </summary>
	private float _originalSwordBlockAreaScale;
	private SwordBlockArea _swordBlockArea;
	private Transform _cameraLookAtTarget;
	private float _cameraLookAtSpeedMultiplier;
	private float _lastAttackTime;
	private Transform _playerCameraParent;
	/// <summary>
	/// Draw start time; a release less than 0.2 s later cancels the shot and refunds the arrow
	/// cost.
	/// </summary>
	private float _timeBowDrawStarted;
	/// <summary>
	/// Handle to the draw sound so an early release can stop it; cleared on a real release so it
	/// can no longer be stopped.
	/// </summary>
	private WorldAudioSource _bowDrawSound;
	/// <summary>
	/// OnTouchedFloor ignores floor contacts within 0.2 s of this time.
	/// </summary>
	private float _lastJumpTime;
	/// <summary>
	/// Yaw added by the cursor, decayed every Update by the factor (1 - 2·deltaTime); at 60 fps
	/// that keeps about 96.7% per frame.
	/// </summary>
	private float _rotatedYSwingSum;
	private float _cameraRotationOffset;
	private bool _isJetpackEngaged;
	/// <summary>
	/// Energy budget for one jetpack burst, set to min(current energy, 1) on engagement and drained
	/// in FixedUpdate; the jetpack disengages at zero or below.
	/// </summary>
	private float _jetpackEnergyLeftToDrain;
	private float _jetPackActivationTime;
	/// <summary>
	/// Builds the character model as a child with identity local position, rotation and scale, and
	/// caches the components that Start and Update depend on.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		_rigidbody = GetComponent<Rigidbody>();
		_characterModel = Instantiate(CharacterModelPrefab);
		_characterModel.transform.SetParent(this.transform, false);
		_characterModel.transform.localPosition = Vector3.zero;
		_characterModel.transform.localEulerAngles = Vector3.zero;
		_characterModel.transform.localScale = Vector3.one;
		_characterModel.SetOwner(this);
		_moveSpeedMultiplier = 1f;
		
		_lastFloorColliderY = _characterModel.FloorCollider.localPosition.y;
		
		if (_characterModel.SwordHitArea != null)
		{
			// Registers this character as immune with its own sword hit area.
			_characterModel.SwordHitArea.SetImmuneCharacter(this);
		}
		
		if (_characterModel.FloorCollider != null)
		{
			// The probe is parented next to the floor collider, keeping its world pose, and is
			// given this mover and the floor collider.
			FloorTriggerProbe floorProbe = Instantiate(Singleton<EnemyFactory>.Instance.FloorTriggerProbePrefab);
			floorProbe.transform.SetParent(_characterModel.FloorCollider.parent, true);
			floorProbe.Initialize(this, _characterModel.FloorCollider.GetComponent<Collider>());
		}
		
		_energySource = GetComponent<EnergySource>();
		_upgradeCollection = GetComponent<UpgradeCollection>();
		_cameraLookAtSpeedMultiplier = 1f;
		
		if (PlayerCamera != null)
		{
			// Kept so MovePlayerCameraBack can return the camera after ReparentCamera moved it.
			_playerCameraParent = PlayerCamera.transform.parent;
		}
	}
	
	/// <summary>
	/// Order matters: upgrades are initialized before refreshUpgrades reads them, and the block
	/// area and its original scale are captured before refreshUpgrades rescales it. The weapon list
	/// must exist before both the bow check and the queued weapon are applied.
	/// </summary>
	protected override void Start()
	{
		_upgradeCollection.InitializeUpgrades();
		
		_swordBlockArea = _characterModel.transform.GetComponentInChildren<SwordBlockArea>();
		_originalSwordBlockAreaScale = _swordBlockArea.transform.localScale.x;
		
		// Every character begins owning only the sword; the bow is added by refreshUpgrades if
		// unlocked.
		_equippedWeapons = new List<WeaponType>() { WeaponType.Sword };
		refreshUpgrades();
		
		// If a weapon type was queued up, get it now that we're initialized.
		if (_currentWeaponToInitialize != WeaponType.None)
		{
			SetEquippedWeaponType(_currentWeaponToInitialize);
			_currentWeaponToInitialize = WeaponType.None;
		}
		
		// Re-applies upgrades whenever one completes; the listener is removed in OnDestroy.
		Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
		
		_characterModel.UpperAnimator.SetFloat("AttackSpeed", AttackSpeed);
		
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
		base.OnDestroy();
	}
	
	private void onUpgradeCompleted(UpgradeDescription upgrade)
	{
		refreshUpgrades();
	}
	
	/// <summary>
	/// Re-applies upgrade effects; it is safe to repeat because the bow is added at most once and
	/// the block area scales from its stored original width. Dead characters are skipped.
	/// </summary>
	private void refreshUpgrades()
	{
		if (!IsAlive())
		{
			return;
		}
		
		// Energy capacity and recharge upgrades apply only to the player's energy source.
		if (_energySource != null && IsPlayer)
		{
			_energySource.SetMaxEnergy(_upgradeCollection.GetUpgradedInt(UpgradeType.EnergyCapacity, 1.0f));
			_energySource.SetFillRateMultiplier(_upgradeCollection.GetUpgradedFloat(UpgradeType.EnergyRecharge, 1.0f));
		}
		
		// The bow is granted only if its model exists and has not been dropped, so a later upgrade
		// event cannot re-arm a character that lost its bow.
		if (_upgradeCollection.HasUpgrade(UpgradeType.BowUnlock) && !_equippedWeapons.Contains(WeaponType.Bow) &&
		    _characterModel.BowTransform != null && !_characterModel.BowTransform.GetComponent<WeaponModel>().IsWeaponDropped())
		{
			_equippedWeapons.Add(WeaponType.Bow);
		}
		
		BlockSwordsUpgrade blockSwordsUpgrade = _upgradeCollection.GetUpgrade<BlockSwordsUpgrade>(UpgradeType.BlockSwords);
		if (blockSwordsUpgrade != null && _swordBlockArea != null)
		{
			_swordBlockArea.transform.localScale = new Vector3(blockSwordsUpgrade.BlockAreaScale * _originalSwordBlockAreaScale,
			                                                   _swordBlockArea.transform.localScale.y,
			                                                   _swordBlockArea.transform.localScale.z);
		}
	}
	
	public bool HasUpgrade(UpgradeType upgradeType)
	{
		return _upgradeCollection.HasUpgrade(upgradeType);
	}
	
	public T GetUpgrade<T>(UpgradeType upgradeType) where T : UpgradeDescription
	{
		return _upgradeCollection.GetUpgrade<T>(upgradeType);
	}
	
	public EnergySource GetEnergySource()
	{
		return _energySource;
	}
	
	public bool IsMoving()
	{
		return _isMoving;
	}
	
	public bool IsJumping()
	{
		return _isJumping;
	}
	
	public bool IsJetpackEngaged()
	{
		return _isJetpackEngaged;
	}
	
	public bool IsOnFloorFromKick()
	{
		return _isOnFloorFromKick;
	}
	
	public Vector3 GetFacingDirection()
	{
		return CameraHolderTransform.forward;
	}
	
	public CharacterModel GetCharacterModel()
	{
		return _characterModel;
	}
	
	/// <summary>
	/// Per-frame controller. It reads the input flags, resolves state, writes the animators, and
	/// clears the one-frame flags at the end, so each press is handled in exactly one frame.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		if (!IsAlive())
		{
			return;
		}
		
		// Fallback reset: once the upper animator is back in the idle sword state, any unbalance
		// and any lingering sword cutting are cleared.
		if (_isUnbalanced || _characterModel.SwordHitArea.IsCuttingEnabled())
		{
			AnimatorStateInfo currentInfo = GetCurrentAnimatorStateInfo();
			if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.Idle.Idle_Sword"))
			{
				_isUnbalanced = false;
				_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
			}
		}
		
		// Local `isMoving` holds this frame's input; `_isMoving` keeps the previous state, so the
		// two can be compared below to detect when movement starts.
		bool isMoving = false;
		_moveDirection = Vector3.zero;
		_isMovingForward = false;
		_isMovingBack = false;
		_isMovingRight = false;
		_isMovingLeft = false;
		// No steering while kicking, lying down after a kick, or falling.
		if (!_isKicking && !_isOnFloorFromKick && !_isFalling)
		{
			// Handle jetpacks having unique controls
			if (!_isJetpackEngaged)
			{
				
				// Forward wins over back when both are pressed.
				if (_upKeyDown)
				{
					_moveDirection += transform.forward;
					isMoving = true;
					_isMovingForward = true;
				}
				else if (_downKeyDown)
				{
					_moveDirection -= transform.forward;
					isMoving = true;
					_isMovingBack = true;
				}
			}
			
			if (_rightKeyDown)
			{
				_moveDirection += transform.right;
				// Strafe flags are set only when there is no forward or back input, so a diagonal
				// animates as forward or back: up+right gives `_isMovingForward` true and
				// `_isMovingRight` false.
				_isMovingRight = !isMoving;
				isMoving = true;
			}
			else if (_leftKeyDown)
			{
				_moveDirection -= transform.right;
				_isMovingLeft = !isMoving;
				isMoving = true;
			}
		}
		
		// Get-up after the stay-down time. Each key that is down sets a roll, and later checks
		// overwrite earlier ones, so with several keys held the last matching branch decides the
		// animation and push.
		if (_isOnFloorFromKick && !_isGettingUpFromKick && Time.time > _timeToRecoverFromKick)
		{
			float getUpStateTime = 0f;
			if (_upKeyDown || _attackKeyDown)
			{
				_characterModel.PlayUpper("Fallen_RollUp");
				_characterModel.PlayLegs("Fallen_RollUp");
				// At 25 units/s, a 2-unit budget gives roughly 0.08 s of push, and the 10-unit
				// budgets of the other rolls give about 0.4 s, before velocity decay.
				_temporaryVelocity = transform.forward * 25.0f;
				_distanceLeftToKnockBack = 2.0f;
				_timeToEngageTemporaryVelocity = Time.time + 0.6f;
				_isGettingUpFromKick = true;
				getUpStateTime = 1.0f;
			}
			if (_rightKeyDown)
			{
				_characterModel.PlayUpper("Fallen_RollRight");
				_characterModel.PlayLegs("Fallen_RollRight");
				_isGettingUpFromKick = true;
				_temporaryVelocity = transform.right * 25.0f;
				_distanceLeftToKnockBack = 10.0f;
				getUpStateTime = 0.8f;
			}
			if (_leftKeyDown)
			{
				_characterModel.PlayUpper("Fallen_RollLeft");
				_characterModel.PlayLegs("Fallen_RollLeft");
				_isGettingUpFromKick = true;
				_temporaryVelocity = -transform.right * 25.0f;
				_distanceLeftToKnockBack = 10.0f;
				getUpStateTime = 0.8f;
			}
			if (_downKeyDown)
			{
				_characterModel.PlayUpper("Fallen_RollBack");
				_characterModel.PlayLegs("Fallen_RollBack");
				_isGettingUpFromKick = true;
				_temporaryVelocity = -transform.forward * 25.0f;
				_distanceLeftToKnockBack = 10.0f;
				getUpStateTime = 1.0f;
				_timeToEngageTemporaryVelocity = Time.time + 0.3f;
			}
			
			if (_isGettingUpFromKick)
			{
				// Both flags stay set until the roll time elapses, so HasFallenDown stays true and
				// rotation stays blocked during the roll animation.
				Singleton<DelegateScheduler>.Instance.Schedule(() =>
				{
					_isOnFloorFromKick = false;
					_isGettingUpFromKick = false;
				}, getUpStateTime);
			}
		}
		
		// Keeps diagonal speed equal to straight speed: forward+right has length √2 and becomes 1.
		// With no input, the vector stays zero.
		_moveDirection.Normalize();
		
		if (_jetpackKeyDown && !_isJetpackEngaged && !_isFalling && !_isOnFloorFromKick && HasUpgrade(UpgradeType.Jetpack))
		{
			JetpackUpgrade jetpackUpgrade = GetUpgrade<JetpackUpgrade>(UpgradeType.Jetpack);
			
			// Characters without an energy source skip the energy check.
			if (_energySource == null || _energySource.CanConsume(jetpackUpgrade.MinEnergyToActivate))
			{
				SetJetpackEngaged(true, jetpackUpgrade);
			}
			else if (IsPlayer)
			{
				Singleton<GlobalEventManager>.Instance.Dispatch<float>("InsufficientEnergyAttempt", jetpackUpgrade.MinEnergyToActivate);
			}
		}
		
		// Cursor yaw is ignored during an air cleave and while lying down, unless a get-up roll is
		// under way.
		if (_horizontalCursorMovement != 0f && !_isAirCleaving)
		{
			// Don't rotate while on the floor
			if (!_isOnFloorFromKick || _isGettingUpFromKick)
			{
				float rotationChange = _horizontalCursorMovement * CursorRotationSpeedHorizontal;
				transform.localEulerAngles = transform.localEulerAngles + new Vector3(0f, rotationChange, 0f);
				_rotatedYSwingSum += rotationChange;
			}
		}
		
		// Ring buffer of recent horizontal cursor values, including zeros; the index wraps to 0 at
		// the end, and GetHorizontalCursorMovementSum adds up the whole window.
		_horizontalCursorMovements[_horizontalMeasurementIndex] = _horizontalCursorMovement;
		_horizontalMeasurementIndex++;
		if (_horizontalMeasurementIndex >= _horizontalCursorMovements.Count)
		{
			_horizontalMeasurementIndex = 0;
		}
		
		// A press on the ground jumps; a second press while still jumping tries a kick.
		if (_jumpKeyDown && !_isOnFloorFromKick && !_isFalling && !_isJetpackEngaged)
		{
			if (!_isJumping)
			{
				_isJumping = true;
				_lastJumpTime = Time.time;
				GetComponent<Rigidbody>().velocity = JumpVelocity;
				
				_characterModel.SetLegsBool("IsJumping", true);
				_characterModel.SetUpperBool("IsJumping", true);
				_characterModel.PlayLegs("Jump");
				
				Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JumpUp, this.transform, 0f, false);
			}
			else
			{
				// Try to kick
				tryKicking();
			}
		}
			
		// localEulerAngles.x is reported in 0..360, so it is mapped to -180..180 before clamping.
		// For example, 350 becomes -10, and upward tilts can then be clamped against
		// MinCameraTilt.
		float newTilt = CameraHolderTransform.localEulerAngles.x + _verticalCursorMovement * CursorRotationSpeedVertical;
		if (newTilt > 180f)
		{
			newTilt -= 360f;
		}
		if (newTilt < -180f)
		{
			newTilt += 360f;
		}
		newTilt = Mathf.Max(MinCameraTilt, newTilt);
		newTilt = Mathf.Min(MaxCameraTilt, newTilt);

		// When movement starts this frame, the leg target angle is reset to 0 and the model is
		// snapped straight.
		float rotateToAngle = getRotationDiffFromMove(isMoving, _isMovingBack, _isMovingForward, _isMovingLeft, _isMovingRight, _moveDirection);
		if (_isMoving && !isMoving)
		{
			_isMoving = false;
		}
		else if (!_isMoving && isMoving)
		{
			_isMoving = true;
			rotateToAngle = 0;
			_characterModel.transform.localEulerAngles = Vector3.zero;
		}
		
		// These states force the model to face straight ahead.
		if (_isKicking || _isFalling || _isOnFloorFromKick || _isAirCleaving || _isJetpackEngaged)
		{
			rotateToAngle = 0;
			_characterModel.transform.localEulerAngles = Vector3.zero;
		}
		
		float desiredAngle = CameraHolderTransform.localEulerAngles.y;
		float cameraLookAtDiff = 0f;
		if (_cameraLookAtTarget != null)
		{
			var desiredCameraAngle = WorldQueries.GetRotationYFromDirection(_cameraLookAtTarget.position - transform.position);
			cameraLookAtDiff = Mathf.DeltaAngle(transform.eulerAngles.y, desiredCameraAngle);
		}
		
		// Time.deltaTime is 0 while timeScale is 0, so a fixed 1/60 keeps the look-at turning
		// while paused.
		float updateDeltaTime = Time.timeScale == 0 ? 1f / 60f : Time.deltaTime;
		// Eases the camera yaw toward the look-at target by 4·dt of the remaining angle each
		// frame, about 6.7% at 60 fps, scaled by the speed multiplier. With no target, the
		// difference is 0.
		desiredAngle += (4.0f * updateDeltaTime * Mathf.DeltaAngle(CameraHolderTransform.localEulerAngles.y, cameraLookAtDiff) * _cameraLookAtSpeedMultiplier);
		// The model turns 5% of its remaining angle toward the target each frame, regardless of
		// frame time.
		_characterModel.transform.localEulerAngles += new Vector3(0f, (Mathf.DeltaAngle(_characterModel.transform.localEulerAngles.y, rotateToAngle) * 0.05f), 0f);
		CameraHolderTransform.localEulerAngles = new Vector3(newTilt, desiredAngle, 0f);
		
		// The torso counter-rotates the model's yaw so the upper body keeps facing the camera
		// direction, and it pitches with the camera tilt.
		_characterModel.TorsoTransform.localEulerAngles = new Vector3(newTilt, -_characterModel.transform.localEulerAngles.y, 0f);
		_characterModel.SpineTransform.localEulerAngles = _characterModel.LegsTransform.localEulerAngles;
		_characterModel.SpineTransform.localPosition = _characterModel.LegsTransform.localPosition;
		
		_rotatedYSwingSum = _rotatedYSwingSum * (1f - (Time.deltaTime * 2f));
		
		// No attacks while lying down after a kick.
		if (!_isOnFloorFromKick)
		{
			if (_currentWeapon == WeaponType.Sword)
			{
				if (!_isUnbalanced)
				{
					// A new swing needs the cutting flag off, no air cleave in progress, and at
					// least 0.3 s since the last swing.
					if (_attackKeyDown && !_isAirCleaving && !_characterModel.SwordHitArea.IsCuttingEnabled() && Time.time > _lastAttackTime + 0.3f)
					{
						_characterModel.PlayUpper("ReadyStrike");
						_lastAttackTime = Time.time;
						
						Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.BeginSwordSwings, _characterModel.SwordTransform, 0f, false);
						
						// A swing started mid-jump with no strafe key becomes an air cleave;
						// OnTouchedFloor ends it.
						if (_isJumping && !_rightKeyDown && !_leftKeyDown && !_isJetpackEngaged)
						{
							_isAirCleaving = true;
							_characterModel.SetUpperBool("StrikeAirCleave", true);
						}
						
						_struckForwardRightLastTime = !_struckForwardRightLastTime;
					}
					
					// While strafing, the strike side comes from the keys when the cursor is still
					// (right key sets StrikeLeft), but cursor turning overrides it.
					if (!_isAirCleaving && (_rightKeyDown || _leftKeyDown))
					{
						if (_horizontalCursorMovement == 0)
						{
							_characterModel.SetUpperBool("StrikeLeft", _rightKeyDown);
							_characterModel.SetUpperBool("StrikeRight", _leftKeyDown && !_rightKeyDown);
						}
						else
						{
							_characterModel.SetUpperBool("StrikeRight", _horizontalCursorMovement > 0f);
							_characterModel.SetUpperBool("StrikeLeft", _horizontalCursorMovement < 0f);
						}
					}
					else
					{
						_characterModel.SetUpperBool("StrikeRight", false);
						_characterModel.SetUpperBool("StrikeLeft", false);
					}
				}
			}
			else if (_currentWeapon == WeaponType.Bow)
			{
				// The bow draws on a press or a hold of either attack button, and fires on a
				// release.
				if (_attackKeyHeld || _secondAttackKeyHeld || _attackKeyDown || _secondAttackKeyDown)
				{
					// Nock the arrow...
					if (_nockedArrow == null)
					{
						if (_energySource != null && !_energySource.CanConsume(Singleton<ProjectileManager>.Instance.ArrowEnergyCost))
						{
							if (IsPlayer)
							{
								// The warning fires only on a fresh press, not on every frame a
								// button is held.
								if (_attackKeyDown || _secondAttackKeyDown)
								{
									Singleton<GlobalEventManager>.Instance.Dispatch("InsufficientEnergyAttempt", Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
								}
							}
						}
						else
						{
							// Arrows cost energy
							if (_energySource != null)
							{
								// The cost is taken at draw time and refunded if the shot is
								// released too early.
								_energySource.Consume(Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
							}
							
							_bowDrawSound = Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.BowDraw, _characterModel.BowTransform, 0f, false);
							
							_characterModel.PlayUpper("Bow_DrawBack");
							_characterModel.ArrowHolder.gameObject.SetActive(true);
							_nockedArrow = Singleton<ProjectileManager>.Instance.CreateInactiveArrow();
							_nockedArrow.transform.SetParent(_characterModel.ArrowHolder, false);
							_nockedArrow.transform.localPosition = Vector3.zero;
							_nockedArrow.transform.localEulerAngles = Vector3.zero;
							
							_nockedArrow.SetBladeWidth(_upgradeCollection.GetUpgradedFloat(UpgradeType.ArrowWidth, 1f));
							
							// The second attack button rotates the arrow 90° about its local Z
							// axis, and each further press while it is nocked adds another 90°.
							if (_secondAttackKeyHeld || _secondAttackKeyDown)
							{
								_nockedArrow.transform.localEulerAngles += new Vector3(0, 0, 90f);
							}
							
							// When a camera animator exists, drawing adds a small leftward push of
							// 4.5 units/s with 1.5 more units of budget; firing pushes right the
							// same way.
							if (CameraHolderAnimator != null)
							{
								_distanceLeftToKnockBack += 1.5f;
								_temporaryVelocity = -transform.right * 4.5f;
								CameraHolderAnimator.SetBool("HasNockedArrow", true);
							}
							
							_characterModel.SetUpperBool("HasNockedArrow", true);
							_timeBowDrawStarted = Time.time;
						}
					}
					else
					{
						if (_attackKeyDown || _secondAttackKeyDown)
						{
							_nockedArrow.transform.localEulerAngles += new Vector3(0, 0, 90f);
						}
					}
				}
				else if (_attackKeyUp || _secondAttackKeyUp)
				{
					if (_nockedArrow != null)
					{
						// A release within 0.2 s of the draw cancels it: energy is refunded, the
						// draw sound stops, the arrow is destroyed, and the player sees a hint.
						if (Time.time - _timeBowDrawStarted < 0.2f)
						{
							// Just abandon the arrow. Too soon
							if (_energySource != null)
							{
								_energySource.Credit(Singleton<ProjectileManager>.Instance.ArrowEnergyCost);
							}
							
							if (_bowDrawSound != null && _bowDrawSound.gameObject.activeSelf)
							{
								_bowDrawSound.StopPlaying();
								_bowDrawSound = null;
							}
							
							Destroy(_nockedArrow.gameObject);
							_nockedArrow = null;
							_characterModel.SetUpperBool("HasNockedArrow", false);
							if (CameraHolderAnimator != null)
							{
								CameraHolderAnimator.SetBool("HasNockedArrow", false);
							}
							
							if (IsPlayer)
							{
								Singleton<GameUIRoot>.Instance.EnergyUI.SetErrorLabelVisible("Hold to draw...");
							}
						}
						else
						{
							_characterModel.PlayUpper("Bow_Release");
							_characterModel.SetUpperBool("HasNockedArrow", false);
							_characterModel.ArrowHolder.gameObject.SetActive(false);
							
							// The arrow moves to the level root, keeping its world pose, so it no
							// longer follows the character.
							_nockedArrow.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
							Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.BowRelease, _characterModel.BowTransform, 0f, false);
							
							// We shouldn't be able to stop the sound once it's past the time you need to draw.
							_bowDrawSound = null;
							
							if (CameraHolderAnimator != null)
							{
								// The arrows are seeming to pop out in front of the player, so start them between the camera and the arrow holder
								var prevCamPosition = CameraHolderTransform.GetChild(0).transform.position;
								// The start point lies along camera-forward at half the
								// camera-to-holder distance: with the holder 1 unit from the
								// camera, the arrow starts 0.5 units ahead of the camera.
								var arrowBackInTimePosition = prevCamPosition + (0.5f * CameraHolderTransform.forward * (_characterModel.ArrowHolder.position - prevCamPosition).magnitude);
								_nockedArrow.StartFlying(arrowBackInTimePosition, CameraHolderTransform.forward, !IsPlayer, this);
							}
							else
							{
								_nockedArrow.StartFlying(_characterModel.ArrowHolder.position, CameraHolderTransform.forward, !IsPlayer, this);
							}
							
							// Releasing the second button turns the flying arrow a further 90°.
							if (_secondAttackKeyUp)
							{
								_nockedArrow.transform.localEulerAngles += new Vector3(0, 0, 90f);
							}
							
							_nockedArrow = null;
							
							if (CameraHolderAnimator != null)
							{
								_distanceLeftToKnockBack += 1.5f;
								_temporaryVelocity = transform.right * 4.5f;
								CameraHolderAnimator.SetBool("HasNockedArrow", false);
							}
						}
					}
				}
			}
		}
		
		_characterModel.SetUpperBool("IsMoving", _isMoving);
		_characterModel.SetLegsBool("IsMoving", _isMoving);
		_characterModel.SetUpperBool("IsMovingForward", _isMovingForward);
		_characterModel.SetUpperBool("IsMovingBack", _isMovingBack);
		_characterModel.SetUpperBool("IsMovingLeft", _isMovingLeft);
		_characterModel.SetUpperBool("IsMovingRight", _isMovingRight);
		_characterModel.SetLegsBool("IsMovingForward", _isMovingForward);
		_characterModel.SetLegsBool("IsMovingBack", _isMovingBack);
		
		// One-frame inputs and cursor deltas are cleared here, so the next frame sees only new
		// input.
		_downKeyDown = false;
		_upKeyDown = false;
		_leftKeyDown = false;
		_rightKeyDown = false;
		_jumpKeyDown = false;
		_verticalCursorMovement = 0f;
		_horizontalCursorMovement = 0f;
		_jetpackKeyDown = false;
	}
	
	/// <summary>
	/// Moves the transform directly rather than through the rigidbody, except while falling, when
	/// rigidbody velocity carries the character.
	/// </summary>
	protected void FixedUpdate()
	{
		if (!IsAlive())
		{
			return;
		}
		
		// If the player's model ended up going below the floor, snap it up to the floor.
		float floorColliderDelta = _characterModel.FloorCollider.localPosition.y - _lastFloorColliderY;
		// If the floor collider's local Y dropped since the last step, the body is raised by the
		// same amount: a change from 0.10 to 0.05 lifts it by 0.05. Upward changes are ignored.
		if (floorColliderDelta < 0f)
		{
			transform.position += new Vector3(0f, -floorColliderDelta, 0f);
		}
		_lastFloorColliderY = _characterModel.FloorCollider.localPosition.y;
		
		if (!_isFalling)
		{
			if (_isMoving || _temporaryVelocity.magnitude > 0f || _isJetpackEngaged)
			{
				// Distance per step: with MaxSpeed 10, a 0.02 s step and a 0.5 multiplier, the
				// character moves 0.1 units.
				float moveAmount = Time.deltaTime * MaxSpeed * _moveSpeedMultiplier;
				Vector3 newMove = _moveDirection * moveAmount;
				
				Vector3 desiredPosition = transform.position + newMove;
				
				// Knockback moves the character only while its distance budget is positive and any
				// delay has passed; each step spends speed × dt from the budget.
				if (_distanceLeftToKnockBack > 0f && Time.time > _timeToEngageTemporaryVelocity)
				{
					_distanceLeftToKnockBack -= _temporaryVelocity.magnitude * Time.deltaTime;
					desiredPosition += _temporaryVelocity * Time.deltaTime;
				}
				
				if (_isJetpackEngaged)
				{
					JetpackUpgrade jetpackUpgrade = GetUpgrade<JetpackUpgrade>(UpgradeType.Jetpack);
					
					float accelerationDeltaTime = Mathf.Min(1f, (Time.time - _jetPackActivationTime) / jetpackUpgrade.AccelerationTime);
					
					// The jetpack adds forward thrust on top of steering; only strafing is steered
					// while it is engaged.
					desiredPosition += jetpackUpgrade.TravelVelocity * Time.deltaTime * transform.forward;
					
					if (_jetpackEnergyLeftToDrain <= 0f)
					{
						SetJetpackEngaged(false);
					}
					else
					{
						// Real energy is taken only when enough is available, but the burst budget
						// always drains, so a burst lasts budget ÷ EnergyDrainPerSecond: 1 ÷ 0.5
						// gives 2 s.
						float energyDrained = jetpackUpgrade.EnergyDrainPerSecond * Time.deltaTime;
						if (_energySource != null && _energySource.CanConsume(energyDrained))
						{
							_energySource.Consume(energyDrained);
						}
						
						// Always drain the fake energy even if we don't have an energy source associated with this character
						_jetpackEnergyLeftToDrain -= energyDrained;
					}
				}
				
				transform.position = desiredPosition;
				// Temporary velocity decays by (1 - dt) each step and snaps to zero below 0.05,
				// even after the budget is spent, so the move branch keeps running until then.
				_temporaryVelocity *= 1f - Time.deltaTime;
				if (_temporaryVelocity.magnitude < 0.05f)
				{
					_temporaryVelocity = Vector3.zero;
				}
			}
		}
	}
	
	public float GetRotatedYSwingSum()
	{
		return _rotatedYSwingSum;
	}
	
	public float GetHorizontalCursorMovementSum()
	{
		float sum = 0f;
		for (int i = 0; i < _horizontalCursorMovements.Count; ++i)
		{
			sum += _horizontalCursorMovements[i];
		}
		return sum;
	}
	
	public void SetCameraLookAtSpeedMultiplier(float value)
	{
		_cameraLookAtSpeedMultiplier = value;
	}
	
	public void SetCameraLookAtTarget(Transform target)
	{
		_cameraLookAtTarget = target;
	}
	
	public void ClearCameraLookAtTarget()
	{
		_cameraLookAtTarget = null;
	}
	
	/// <summary>
	/// Non-players can always kick; the player needs KickUnlock. Forward, then left, then right
	/// decides which side (0°, -90°, +90°) is searched for an upright enemy within
	/// MaxDistanceToKick.
	/// </summary>
	private void tryKicking()
	{
		if (!_isKicking && (!IsPlayer || _upgradeCollection.HasUpgrade(UpgradeType.KickUnlock)))
		{
			if (_upKeyDown)
			{
				FirstPersonMover opponent = Singleton<CharacterTracker>.Instance.GetLivingUprightEnemyInDirection(this, MaxDistanceToKick, 0f);
				if (opponent != null)
				{
					kickOpponentIfEnoughEnergy(opponent, "SpinKickForward", transform.forward);
				}
			}
			else if (_leftKeyDown)
			{
				FirstPersonMover opponent = Singleton<CharacterTracker>.Instance.GetLivingUprightEnemyInDirection(this, MaxDistanceToKick, -90f);
				if (opponent != null)
				{
					kickOpponentIfEnoughEnergy(opponent, "SpinKickLeft", -transform.right);
				}
			}
			else if (_rightKeyDown)
			{
				FirstPersonMover opponent = Singleton<CharacterTracker>.Instance.GetLivingUprightEnemyInDirection(this, MaxDistanceToKick, 90f);
				if (opponent != null)
				{
					kickOpponentIfEnoughEnergy(opponent, "SpinKickRight", transform.right);
				}
			}
		}
	}
	
	/// <summary>
	/// Distance adds to any remaining budget, while velocity replaces the current one, with its
	/// vertical part dropped.
	/// </summary>
	public void KnockBackCharacter(Vector3 velocity, float distance)
	{
		_distanceLeftToKnockBack += distance;
		velocity.y = 0f;
		_temporaryVelocity = velocity;
	}
	
	/// <summary>
	/// Energy is charged before anything happens; if it is short, the warning event is sent and the
	/// kick is abandoned.
	/// </summary>
	private void kickOpponentIfEnoughEnergy(FirstPersonMover opponent, string kickAnimationName, Vector3 kickDirection)
	{
		// A kick costs energy
		if (_energySource != null)
		{
			float kickCost = Singleton<AttackManager>.Instance.KickEneryCost;
			if (_energySource.CanConsume(kickCost))
			{
				_energySource.Consume(kickCost);
			}
			else
			{
				Singleton<GlobalEventManager>.Instance.Dispatch("InsufficientEnergyAttempt", kickCost);
				return;
			}
		}
		
		_isKicking = true;
		// The kicker bounces up and away from the kick: for a forward direction (0,0,1), the
		// velocity points along (0,1,-1)/√2 at KickVelocityMagnitude.
		GetComponent<Rigidbody>().velocity = KickVelocityMagnitude * (transform.up - kickDirection).normalized;
		
		_characterModel.PlayLegs(kickAnimationName);
		
		float powerMultiplier = _upgradeCollection.GetUpgradedFloat(UpgradeType.KickPower, 1.0f);
		opponent.SendFalling(kickDirection, powerMultiplier);
	}
	
	public float GetTilt()
	{
		return CameraHolderTransform.localEulerAngles.x;
	}
	
	/// <summary>
	/// Knocks this character down. It faces back toward the source (direction yaw + 180), is moved
	/// 2 units along the fall vector, and is launched along the direction tilted up by half a unit
	/// before normalizing. It stays down for the GetUp-upgraded time, which defaults to
	/// KickedTimeToStayDown.
	/// </summary>
	public void SendFalling(Vector3 direction, float powerMultiplier)
	{
		_isFalling = true;
		_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		_characterModel.PlayLegs("FallDown_Intro");
		_characterModel.SetLegsBool("IsFalling", true);
		_characterModel.PlayUpper("FallDown_Intro");
		_characterModel.SetUpperBool("IsFalling", true);
		SetJetpackEngaged(false);
		
		transform.eulerAngles = new Vector3(0f, WorldQueries.GetRotationYFromDirection(direction) + 180f, 0f);
		
		Vector3 fallVector = (powerMultiplier * KickedVelocityMagnitude * (direction + Vector3.up * 0.5f).normalized);
		transform.position += fallVector.normalized * 2.0f;
		GetComponent<Rigidbody>().velocity = fallVector;
		_isOnFloorFromKick = true;
		float stayDownTime = _upgradeCollection.GetUpgradedFloat(UpgradeType.GetUp, KickedTimeToStayDown);
		_timeToRecoverFromKick = Time.time + stayDownTime;
	}
	
	/// <summary>
	/// Engaging requires a non-null jetpackUpgrade, because its DisableGravity is read. Disengaging
	/// always restores gravity.
	/// </summary>
	public void SetJetpackEngaged(bool engaged, JetpackUpgrade jetpackUpgrade = null)
	{
		_isJetpackEngaged = engaged;
		
		_characterModel.SetLegsBool("IsJetPackEngaged", engaged);
		_characterModel.SetUpperBool("IsJetPackEngaged", engaged);
		
		if (CameraHolderAnimator != null)
		{
			CameraHolderAnimator.SetBool("HasJetPack", engaged);
		}
		
		if (engaged)
		{
			if (_energySource != null)
			{
				// A burst lasts at most 1 energy's worth, and less if the source holds less.
				_jetpackEnergyLeftToDrain = Mathf.Min(_energySource.GetCurrentEnergy(), 1f);
			}
			else
			{
				_jetpackEnergyLeftToDrain = 1f;
			}
			
			_jetPackActivationTime = Time.time;
			_characterModel.PlayLegs("Jetpack_Idle");
			GetComponent<Rigidbody>().useGravity = !jetpackUpgrade.DisableGravity;
		}
		else
		{
			GetComponent<Rigidbody>().useGravity = true;
		}
		
		if (_characterModel.JetpackVFX != null)
		{
			_characterModel.JetpackVFX.SetVFXActive(engaged);
		}
		
		if (IsPlayer)
		{
			if (engaged)
			{
				Singleton<GlobalEventManager>.Instance.Dispatch("PlayerJetpackEngaged");
			}
			else
			{
				Singleton<GlobalEventManager>.Instance.Dispatch("PlayerJetpackDisengaged");
			}
		}
	}
	
	private bool hasCollisionInDirection(Vector3 probeDirection, Vector3 desiredMoveVector)
	{
		return false;
	}
	
	/// <summary>
	/// Once the player has KickPower level 1 or more, a falling non-player that hits another
	/// living, upright non-player knocks it over along its own rigidbody velocity.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (!IsAlive())
		{
			return;
		}
		
		if (!IsPlayer && _isFalling && Singleton<UpgradeManager>.Instance.GetPlayerUpgradeLevel(UpgradeType.KickPower) >= 1)
		{
			FirstPersonMover collidedPerson = collision.gameObject.GetComponent<FirstPersonMover>();
			if (collidedPerson != null && collidedPerson.IsPlayer == IsPlayer)
			{
				if (collidedPerson.IsAlive() && !collidedPerson.HasFallenDown())
				{
					collidedPerson.SendFalling(GetComponent<Rigidbody>().velocity, 1.0f);
				}
			}
		}
	}
	
	public void OnTouchedFloor()
	{
		// Hack for when animations are firing before the physics update, causing some animation blip resulting in a hit of the floor. Ugly.
		if (Time.time - _lastJumpTime < 0.2f)
		{
			return;
		}
		
		// Landing ends kicking, jumping, falling and any air cleave, and turns off cutting after a
		// cleave.
		_isKicking = false;
		
		if (_isJumping)
		{
			_isJumping = false;
			_characterModel.SetLegsBool("IsJumping", false);
			_characterModel.SetUpperBool("IsJumping", false);
		}
		if (_isFalling)
		{
			_characterModel.SetLegsBool("IsFalling", false);
			_characterModel.SetUpperBool("IsFalling", false);
			_isFalling = false;
		}
		if (_isAirCleaving)
		{
			_isAirCleaving = false;
			_characterModel.SetUpperBool("StrikeAirCleave", false);
			_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		}
	}
	
	public void OnSwordCutFinished()
	{
		_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
	}
	
	/// <summary>
	/// Called as a swing begins: enables cutting unless fallen, then picks a swing sound from the
	/// current upper-animator state, with vertical swings as the fallback.
	/// </summary>
	public void OnSwordSwingStarted()
	{
		if (!HasFallenDown())
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled(true);
			
			AnimatorStateInfo currentInfo = GetCurrentAnimatorStateInfo();
			if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeRight")
			    || currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeLeft"))
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordSwingHorizontal, _characterModel.SwordTransform, 0f, false);
			}
			else if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeAirCleave"))
			{
				Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordSwingAirCleave, _characterModel.SwordTransform, 0f, false);
			}
			else
			{
				// This is the default.
				Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordSwingsVertical, _characterModel.SwordTransform, 0f, false);
			}
		}
	}
	
	/// <summary>
	/// Death rules: a damaged head, or a disconnected right arm, head or spine, or both legs
	/// damaged, kills the character. A lost left arm drops the bow and kills a non-player that was
	/// using it.
	/// </summary>
	public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart,
	                                        List<MechBodyPart> disconnectedBodyParts,
	                                        Vector3 impactDirection,
	                                        int attackID,
	                                        bool knockbackOnImpact)
	{
		if (!IsAlive())
		{
			return;
		}
		
		base.OnBodyPartsDamaged(damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact);
		
		_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		
		if (damagedBodyPart.PartType == MechBodyPartType.Head)
		{
			_isAlive = false;
		}
		
		bool playDefaultHitReact = true;
		foreach (MechBodyPart disconnectedBodyPart in disconnectedBodyParts)
		{
			// Marks each lost part; IsDamaged checks only for the key, so any entry counts as
			// damaged.
			_damagedBodyParts[disconnectedBodyPart.PartType] = true;
			
			if (disconnectedBodyPart.PartType == MechBodyPartType.RightArm ||
			    disconnectedBodyPart.PartType == MechBodyPartType.Head ||
			    disconnectedBodyPart.PartType == MechBodyPartType.Spine ||
			    (IsDamaged(MechBodyPartType.LeftLeg) && IsDamaged(MechBodyPartType.RightLeg)))
			{
				_isAlive = false;
			}
			
			if (disconnectedBodyPart.PartType == MechBodyPartType.RightArm)
			{
				dropWeapon(WeaponType.Sword);
			}
			
			if (disconnectedBodyPart.PartType == MechBodyPartType.LeftArm)
			{
				// If this character was just using the bow, it should just die, since it can't do anything.
				// The player doesn't have to worry about this to "not die".
				if (!IsPlayer && GetEquippedWeaponType() == WeaponType.Bow)
				{
					_isAlive = false;
				}
				
				dropWeapon(WeaponType.Bow);
				
				// Try switching to the sword, if it's here. If it's not, just let them run around until they die.
				if (_isAlive && _equippedWeapons.Contains(WeaponType.Sword))
				{
					// Wait a bit to switch weapons.
					Singleton<DelegateScheduler>.Instance.Schedule(() =>
					{
						// The switch happens only if no other weapon was equipped in the meantime.
						if (_currentWeapon == WeaponType.None)
						{
							SetEquippedWeaponType(WeaponType.Sword);
						}
					}, 1.5f);
					
					if (!HasFallenDown())
					{
						_characterModel.PlayUpper("DroppedBow_SwitchToSword");
						_hitReactionsDisabledUntil = Time.time + 1f;
						playDefaultHitReact = false;
					}
				}
			}
		}
		
		// Impacts never push downward; a negative Y is flattened to 0.
		if (impactDirection.y < 0)
		{
			impactDirection.y = 0;
		}
		
		if (knockbackOnImpact)
		{
			// Knockback replaces any remaining budget rather than adding to it, unlike
			// KnockBackCharacter.
			_distanceLeftToKnockBack = DistanceToKnockback;
			_temporaryVelocity = VelocityKnockbackOnImpact * impactDirection;
		}
		
		if (!IsAlive())
		{
			onDeath();
		}
		else
		{
			if (playDefaultHitReact)
			{
				playImpactReactAnimation(impactDirection);
			}
			
			// The left leg is checked first, so with both legs damaged only IsOneLeggedRight is
			// set, although that case already counts as death above.
			if (IsDamaged(MechBodyPartType.LeftLeg))
			{
				_characterModel.SetLegsBool("IsOneLeggedRight", true);
				setMoveSpeedMultiplier(0.5f);
			}
			else if (IsDamaged(MechBodyPartType.RightLeg))
			{
				
				_characterModel.SetLegsBool("IsOneLeggedLeft", true);
				setMoveSpeedMultiplier(0.5f);
			}
		}
	}
	
	/// <summary>
	/// Shuts the character down: cutting off, jetpack off, both weapons dropped, animators
	/// disabled, floor collider hidden, colliders made solid, and any nocked arrow destroyed.
	/// </summary>
	protected override void onDeath()
	{
		if (_characterModel.SwordHitArea != null)
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		}
		
		SetJetpackEngaged(false);
		
		dropWeapon(WeaponType.Sword);
		dropWeapon(WeaponType.Bow);
		
		_characterModel.UpperAnimator.enabled = false;
		_characterModel.LegsAnimator.enabled = false;
		_characterModel.FloorCollider.gameObject.SetActive(false);
		_characterModel.MakeAllCollidersNonTriggers();
		
		if (_nockedArrow != null)
		{
			_nockedArrow.DestroyProjectile();
			_nockedArrow = null;
		}
		
		if (IsPlayer && CameraHolderTransform != null)
		{
			// The player's camera detaches to the level root, levels out, and circles at 20°/s
			// around Y.
			CameraHolderAnimator.Play("DeathCamera", 0, 0f);
			CameraHolderTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
			CameraHolderTransform.eulerAngles = new Vector3(0, CameraHolderTransform.eulerAngles.y, 0);
			Rotator rotator = CameraHolderTransform.gameObject.AddComponent<Rotator>();
			rotator.SetRotationSpeed(new Vector3(0, 20f, 0));
		}
		
		transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
		base.onDeath();
	}
	
	/// <summary>
	/// Removes the weapon from the owned list, lets its model drop if present, and unequips it if
	/// it was current. Works whether or not the weapon was owned.
	/// </summary>
	private void dropWeapon(WeaponType weaponType)
	{
		if (_equippedWeapons.Contains(weaponType))
		{
			_equippedWeapons.Remove(weaponType);
		}
		
		Transform weaponTransform = (weaponType == WeaponType.Sword ? _characterModel.SwordTransform : _characterModel.BowTransform);
		WeaponModel weaponModel = weaponTransform != null ? weaponTransform.GetComponent<WeaponModel>() : null;
		if (weaponModel != null)
		{
			weaponModel.DropWeapon();
		}
		
		if (_currentWeapon == weaponType)
		{
			SetEquippedWeaponType(WeaponType.None);
		}
	}
	
	/// <summary>
	/// Picks whichever of four directions relative to the torso is nearest the impact yaw. Torso 0
	/// and impact 80 give differences of 80, 100, 10 and 170, so HitReactionRight plays; ties keep
	/// the earlier choice.
	/// </summary>
	private void playImpactReactAnimation(Vector3 impactDirection)
	{
		if (Time.time < _hitReactionsDisabledUntil)
		{
			return;
		}
		
		if (HasFallenDown())
		{
			if (!_isGettingUpFromKick)
			{
				_characterModel.PlayUpper("Fallen_HitReaction");
				_characterModel.PlayLegs("Fallen_HitReaction");
			}
		}
		else
		{
			float impactDirectionRotation = WorldQueries.GetRotationYFromDirection(impactDirection);
			float torsoRotation = WorldQueries.GetRotationYFromDirection(_characterModel.TorsoTransform.forward);
			
			float closeness = 10000f;
			string animationName = string.Empty;
			float diff = Mathf.Abs(Mathf.DeltaAngle(torsoRotation, impactDirectionRotation));
			if (diff < closeness)
			{
				closeness = diff;
				animationName = "HitReactionForwards";
			}
			
			diff = Mathf.Abs(Mathf.DeltaAngle(torsoRotation + 180f, impactDirectionRotation));
			if (diff < closeness)
			{
				closeness = diff;
				animationName = "HitReactionBackwards";
			}
			
			diff = Mathf.Abs(Mathf.DeltaAngle(torsoRotation + 90f, impactDirectionRotation));
			if (diff < closeness)
			{
				closeness = diff;
				animationName = "HitReactionRight";
			}
			
			diff = Mathf.Abs(Mathf.DeltaAngle(torsoRotation - 90f, impactDirectionRotation));
			if (diff < closeness)
			{
				closeness = diff;
				animationName = "HitReactionLeft";
			}
			
			_characterModel.PlayUpper(animationName);
		}
	}
	
	public void OnStruckOpponent(FirstPersonMover opponent, int attackID)
	{
		// We should only receive this once per attack.
		if (_lastAttackIDThatLanded != attackID)
		{
			_lastAttackIDThatLanded = attackID;
		}
	}
	
	/// <summary>
	/// The bounce bool is cleared 0.1 s later through Invoke by method name, so renaming
	/// resetSwordBounce would silently stop the reset.
	/// </summary>
	private void beginBounceSword()
	{
		_characterModel.SetUpperBool("BounceSword", true);
		Invoke("resetSwordBounce", 0.1f);
		_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
	}
	
	private void resetSwordBounce()
	{
		_characterModel.SetUpperBool("BounceSword", false);
		_characterModel.SetUpperBool("BounceSwordUnbalanced", false);
	}
	
	/// <summary>
	/// Resolves a blade clash from this side. If this character is cutting, it is the striker and
	/// may bounce; otherwise it is the blocker and plays a block or knock-away animation.
	/// </summary>
	public void OnSwordHitSword(FirstPersonMover opponent)
	{
		if (_characterModel.SwordHitArea.IsCuttingEnabled())
		{
			// This guy struck. Only bounce if the opponent has the blocking upgrade.
			if (!opponent._upgradeCollection.HasUpgrade(UpgradeType.BlockSwords) || opponent._isUnbalanced)
			{
				return;
			}
			
			UnbalanceOpponentUpgrade upgrade = _upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent);
			if (upgrade != null && upgrade.ContinueStrike)
			{
				// Continue the strike, so no bounce.
				return;
			}
			
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.SwordBlocks, _characterModel.SwordTransform, 0f, false);
			
			Vector3 awayDirection = transform.position - opponent.transform.position;
			float awayRotation = WorldQueries.GetRotationYFromDirection(awayDirection);
			float rotationDiff = Mathf.DeltaAngle(opponent.transform.eulerAngles.y, awayRotation);
			
			UnbalanceOpponentUpgrade opponentUpgrade = opponent._upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent);
			// A non-swinging blocker with a KnockAside reaction unbalances the striker, and the
			// bounce side comes from the sign of the yaw difference.
			if (!opponent.IsSwingingSword() && opponentUpgrade != null &&
			    (opponentUpgrade.BlockReaction == BlockReaction.KnockAside ||
			 	opponentUpgrade.BlockReaction == BlockReaction.KnockAsideHard))
			{
				_characterModel.SetUpperBool("BounceSwordUnbalanced", true);
				_characterModel.SetUpperBool("BounceRight", rotationDiff < 0f);
				setUnbalanced(opponentUpgrade.RecoveryMultiplier);
			}
			else
			{
				_characterModel.SetUpperBool("BounceSword", true);
			}
			
			Invoke("resetSwordBounce", 0.1f);
			_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		}
		else
		{
			// Opponent struck, this guy is blocking.
			if (!_upgradeCollection.HasUpgrade(UpgradeType.BlockSwords) || _isUnbalanced)
			{
				return;
			}
			
			UnbalanceOpponentUpgrade upgrade = opponent._upgradeCollection.GetUpgrade<UnbalanceOpponentUpgrade>(UpgradeType.UnbalanceOpponent);
			AnimatorStateInfo currentInfo = opponent.GetCurrentAnimatorStateInfo();
			// When the striker's upgrade has a strike reaction, this blocker is unbalanced and
			// knocks the sword away; the side follows the striker's animation state, or else the
			// relative yaw.
			if (upgrade != null && upgrade.StrikeReaction != BlockReaction.None)
			{
				setUnbalanced(upgrade.RecoveryMultiplier);
				if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeRight"))
				{
					_characterModel.PlayUpper("KnockAwaySwordRight");
				}
				else if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeLeft"))
				{
					_characterModel.PlayUpper("KnockAwaySwordLeft");
				}
				else
				{
					Vector3 awayDirection = opponent.transform.position - transform.position;
					float awayRotation = WorldQueries.GetRotationYFromDirection(awayDirection);
					float rotationDiff = Mathf.DeltaAngle(transform.eulerAngles.y, awayRotation);
					if (rotationDiff < 0)
					{
						_characterModel.PlayUpper("KnockAwaySwordLeft");
					}
					else
					{
						_characterModel.PlayUpper("KnockAwaySwordRight");
					}
				}
			}
			else if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeRight"))
			{
				_characterModel.PlayUpper("BlockRight");
			}
			else if (currentInfo.fullPathHash == Animator.StringToHash("Base Layer.StrikeLeft"))
			{
				_characterModel.PlayUpper("BlockLeft");
			}
			else
			{
				Vector3 awayDirection = opponent.transform.position - transform.position;
				float awayRotation = WorldQueries.GetRotationYFromDirection(awayDirection);
				float rotationDiff = Mathf.DeltaAngle(transform.eulerAngles.y, awayRotation);
				if (rotationDiff < 0)
				{
					_characterModel.PlayUpper("BlockUpLeft");
				}
				else
				{
					_characterModel.PlayUpper("BlockUpRight");
				}
			}
		}
	}
	
	/// <summary>
	/// Recovery speed is the given multiplier times the GoodForm upgrade (default 1); it returns to
	/// 1 after 0.8 s, and `_isUnbalanced` is cleared in Update once idle.
	/// </summary>
	private void setUnbalanced(float recoveryMultiplier)
	{
		_isUnbalanced = true;

		recoveryMultiplier *= _upgradeCollection.GetUpgradedFloat(UpgradeType.GoodForm, 1.0f);
		_characterModel.SetUpperFloat("UnbalancedRecoverSpeed", recoveryMultiplier);
		
		Invoke("restoreUnbalancedRecoverSpeed", 0.8f);
	}
	
	private void restoreUnbalancedRecoverSpeed()
	{
		_characterModel.SetUpperFloat("UnbalancedRecoverSpeed", 1f);
	}
	
	public bool IsSwingingSword()
	{
		return _characterModel.SwordHitArea.IsCuttingEnabled();
	}
	
	public void PlayGrabbedForUpgradeAnimation()
	{
		_characterModel.SetUpperBool("IsGrabbedForUpgrade", true);
		_characterModel.SetLegsBool("IsGrabbedForUpgrade", true);
		
		_characterModel.PlayUpper("GrabbedForUpgrade");
		_characterModel.PlayLegs("GrabbedForUpgrade");
	}
	
	public void StopGrabbedForUpgradeAnimation()
	{
		_characterModel.SetUpperBool("IsGrabbedForUpgrade", false);
		_characterModel.SetLegsBool("IsGrabbedForUpgrade", false);
	}
	
	public void PlayGrabbedForUpgradeCameraAnimation()
	{
		CameraHolderAnimator.Play("GrabbedForUpgrade", 0, 0f);
	}
	
	public void RestoreCameraAnimation()
	{
		CameraHolderAnimator.Play("Sword", 0, 0f);
	}
	
	public void PlayBlockProjectileAnimation(Transform projectile)
	{
		if (_characterModel.SwordHitArea.IsCuttingEnabled())
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		}
		
		List<string> animationOptions = new List<string>() { "BlockUpLeft", "BlockUpRight", "BlockLeft", "BlockRight" };
		// The integer Range excludes its upper bound, so indexes 0 to 3 cover all four options.
		_characterModel.PlayUpper(animationOptions[UnityEngine.Random.Range(0, 4)]);
		Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowHitSword, _characterModel.SwordTransform, 0f, false);
	}
	
	public AnimatorStateInfo GetCurrentAnimatorStateInfo()
	{
		return _characterModel.UpperAnimator.GetCurrentAnimatorStateInfo(0);
	}
	
	public bool HasLegDamage()
	{
		return IsDamaged(MechBodyPartType.RightLeg) || IsDamaged(MechBodyPartType.LeftLeg);
	}
	
	public bool IsDamaged(MechBodyPartType partType)
	{
		return _damagedBodyParts.ContainsKey(partType);
	}
	
	private void setMoveSpeedMultiplier(float value)
	{
		_moveSpeedMultiplier = value;
	}
	
	public bool HasFallenDown()
	{
		return _isOnFloorFromKick || _isFalling;
	}
	
	public WeaponType GetEquippedWeaponType()
	{
		return _currentWeapon;
	}
	
	/// <summary>
	/// Calls made before Start are queued. Re-selecting the current weapon, or one not owned, is
	/// ignored, while None is always accepted. Switching hides both models, destroys any nocked
	/// arrow, and shows the chosen weapon.
	/// </summary>
	public void SetEquippedWeaponType(WeaponType weaponType)
	{
		if (_equippedWeapons == null)
		{
			// HACK: _equippedWeapons is kind of created in _Start_, so this may get called before that's done.
			_currentWeaponToInitialize = weaponType;
			return;
		}
		
		if (_currentWeapon == weaponType || (!_equippedWeapons.Contains(weaponType) && weaponType != WeaponType.None))
		{
			return;
		}
		
		if (_currentWeapon == WeaponType.Sword)
		{
			_characterModel.SwordHitArea.SetSwordCuttingEnabled(false);
		}
		
		_currentWeapon = weaponType;
		
		if (_characterModel.SwordTransform != null)
		{
			_characterModel.SwordTransform.gameObject.SetActive(false);
		}
		if (_characterModel.BowTransform != null)
		{
			_characterModel.BowTransform.gameObject.SetActive(false);
		}
		_characterModel.SetUpperBool("HasBow", weaponType == WeaponType.Bow);
		_characterModel.ArrowHolder.gameObject.SetActive(false);
		
		if (_nockedArrow != null)
		{
			_nockedArrow.DestroyProjectile();
			_nockedArrow = null;
		}
		
		if (CameraHolderAnimator != null)
		{
			CameraHolderAnimator.SetBool("HasNockedArrow", false);
		}

		if (weaponType == WeaponType.Sword)
		{
			_characterModel.SwordTransform.gameObject.SetActive(true);
		}
		else if (weaponType == WeaponType.Bow)
		{
			_characterModel.BowTransform.gameObject.SetActive(true);
		}
		
		if (IsPlayer)
		{
			Singleton<GlobalEventManager>.Instance.Dispatch("PlayerWeaponChanged");
		}
	}
	
	public Vector3 GetCenterOfChestPosition()
	{
		return _characterModel.GetCenterOfChestPosition();
	}
	
	public void SetCameraEnabled(bool isEnabled)
	{
		CameraHolderTransform.gameObject.SetActive(isEnabled);
	}
	
	public void PlayCloneActivationAnimation()
	{
		CameraHolderAnimator.Play("ActivateClone", 0, 0f);
		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.ActivateClone, 0f);
	}
	
	/// <summary>
	/// The camera keeps its world pose under the new parent, then slides to its local origin over
	/// moveTime with shake disabled; MovePlayerCameraBack reverses this and re-enables shake when
	/// done.
	/// </summary>
	public void ReparentCamera(Transform newCameraParent, float moveTime, System.Action completeCallback = null)
	{
		PlayerCamera.transform.SetParent(newCameraParent, true);
		MoveLocalToZero moveLocalToZero = PlayerCamera.gameObject.AddComponent<MoveLocalToZero>();
		moveLocalToZero.StartMoving(moveTime, completeCallback);
		PlayerCamera.GetComponent<CameraShaker>().enabled = false;
	}
	
	public void MovePlayerCameraBack(float moveTime)
	{
		PlayerCamera.transform.SetParent(_playerCameraParent, true);
		MoveLocalToZero moveLocalToZero = PlayerCamera.gameObject.AddComponent<MoveLocalToZero>();
		moveLocalToZero.StartMoving(moveTime, () =>
		{
			PlayerCamera.GetComponent<CameraShaker>().enabled = true;
		});
	}
	
	
	public void RollbackAsIfKicked()
	{
		_characterModel.PlayLegs("SpinKickForward");
		// Unlike KnockBackCharacter, this velocity keeps an upward part, so FixedUpdate lifts the
		// character while it rolls back over a 7-unit budget.
		_temporaryVelocity = (-transform.forward + new Vector3(0, 0.55f, 0)) * 25f;
		_distanceLeftToKnockBack = 7f;
	}
}
