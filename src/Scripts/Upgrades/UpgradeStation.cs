/*
 * Drives the upgrade robot's sequence of grabbing the player, upgrading her and releasing her.
 * Update shows the E prompt when the player is near and out of combat. Pressing E starts a chain:
 * the spine turns to face the player, onRotationComplete parents her to the robot's hand, an
 * animation event calls ReparentPlayerCamera, and once the camera arrives the upgrade UI opens.
 * When that UI closes, the robot plays the upgrade or clone animation, or releases her at once if
 * nothing was bought. Private flags, set by global events, carry state across these asynchronous
 * steps.
 */
using UnityEngine;

//! Listens for player input to grab her; also responsible for grabbing the player and turning her towards an Upgrade Target
public class UpgradeStation : MonoBehaviour {
	
	//---
	// Editor Properties
	//---
	// -- Influence on the Upgrade Button
	// Prompt to pull the player over
	public GameObject UpgradePressE;
	public Transform PressETarget;
	public float MaxActivationDistance;
	
	// Animator
	public Animator RobotAnimator;
	public ITweenMover RobotSpine;
	
	// Tween Targets for the Robot's Spine
	public ITweenHash FacePlayerHash;
	public ITweenHash FaceForwardHash;

	// Animation Moves the Grabbed Player to here
	public Transform PlayerHandParent;
	public float MoveToHandTime;

	// Animation moves the camera to the upgrade target
	public Transform UpgradeCamera;
	// A sequence of camera movements
	public float CameraMoveTime_Grab;
	public float CameraMoveTime_Release;
	public float CameraMoveTime_ReleaseAfterUpgrade;
	public float CameraMoveTime_Clone;
	
	// Labels
	public GameObject UpgradeAvailableLabel;
	public GameObject UpgradeNotAvailableLabel;

	public float WaitBetweenGrabs;


	//---
	// Member Properties
	//---
	private bool _playUpgradeAnimationOnUIClosed;
	private bool _playCloneAnimationOnUIClosed;
	private bool _showBowTutorialOnClose;
	private bool _showJetPackTutorialOnClose;
	/// <summary>
	/// True from the grab until the release; it blocks a second grab and hides both availability
	/// labels.
	/// </summary>
	private bool _isHoldingPlayer;
	/// <summary>
	/// Records the release time, which Update compares with WaitBetweenGrabs as a cooldown before
	/// the prompt can show again.
	/// </summary>
	private float _lastPlayerReleaseTime;


	private void Start() {
		Singleton<GlobalEventManager>.Instance.AddEventListener("AvailableSkillPointsChanged", refreshUpgradeRobot);
		Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", onGameRestarted);
		Singleton<GlobalEventManager>.Instance.AddEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
	}


	private void OnDestroy() {
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("AvailableSkillPointsChanged", refreshUpgradeRobot);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", onGameRestarted);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener<UpgradeDescription>("UpgradeCompleted", onUpgradeCompleted);
	}

	
	/// <summary>
	/// Clears every in-progress flag, so an animation or tutorial queued before the restart does
	/// not fire afterwards.
	/// </summary>
	private void onGameRestarted() {
		_isHoldingPlayer = false;
		_showBowTutorialOnClose = false;
		_showJetPackTutorialOnClose = false;
		_playUpgradeAnimationOnUIClosed = false;
		_playCloneAnimationOnUIClosed = false;
		refreshUpgradeRobot();
	}


	/// <summary>
	/// The robot's idle animation and the two labels follow whether any skill point remains; while
	/// the robot holds the player, neither label shows.
	/// </summary>
	private void refreshUpgradeRobot() {
		bool hasUpgrades = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints() > 0;

		RobotAnimator.SetBool("HasUpgrades", hasUpgrades);
		UpgradeAvailableLabel.SetActive(hasUpgrades && !_isHoldingPlayer);
		UpgradeNotAvailableLabel.SetActive(!hasUpgrades && !_isHoldingPlayer);
	}


	private void Update() {
		if (Singleton<GameFlowManager>.Instance.IsInCombat()) {
			return;
		}
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if (player == null) {
			return;
		}

		Vector3 vectorToPlayer = PressETarget.position - player.transform.position;
		// Height is ignored, so only the horizontal distance decides whether the player is close.
		vectorToPlayer.y = 0.0f;

		// Player is close
		if (vectorToPlayer.magnitude < MaxActivationDistance && !Singleton<InputManager>.Instance.IsCursorEnabled() && !_isHoldingPlayer && Time.time > _lastPlayerReleaseTime + WaitBetweenGrabs) {
			// The prompt is positioned and its Show animation restarted only on the frame it first
			// appears.
			if (!UpgradePressE.activeSelf) {
				UpgradePressE.SetActive(true);
				UpgradePressE.GetComponent<FollowWorldTransform>().UpdatePosition();
				UpgradePressE.GetComponent<Animator>().Play("Show", 0, 0.0f);
			}

			// Grabbing is blocked while a tutorial from the previous release is still waiting to
			// be shown.
			if (Input.GetKeyDown(KeyCode.E) && !_showBowTutorialOnClose && !_showJetPackTutorialOnClose) {
				activateUpgradeStation();
			}
		}
		// Player is far away
		else {
			UpgradePressE.SetActive(false);
		}
	}


	private void activateUpgradeStation() {
		_isHoldingPlayer = true;

		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

		player.SetJetPackKeyDown(false);
		player.SetJetpackEngaged(false, null);

		refreshUpgradeRobot();

		Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(true);
		Singleton<GameUIRoot>.Instance.SetCursorEnabledLockedOn(true);

		RobotAnimator.SetBool("GrabPlayer", true);

		Vector3 vectorToPlayer = Singleton<CharacterTracker>.Instance.GetPlayerTransform().position - transform.position;
		// A signed angle in the range -180 to 180, from the station's facing to the player, used
		// as the spine's target rotation.
		float yRotation = Mathf.DeltaAngle(transform.eulerAngles.y, WorldQueries.GetRotationYFromDirection(vectorToPlayer));
		RobotSpine.RotateTo(new Vector3(0.0f, yRotation, 0.0f), FacePlayerHash, onRotationComplete);
		
		// Registered once per grab, so each UI close answers the grab that opened it.
		Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("UpgradeUIClosed", onUpgradeUIClosed);
	}


	private void onRotationComplete() {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// The player is made kinematic before reparenting, so physics does not fight the component
		// that moves her to the hand's origin over MoveToHandTime.
		player.GetComponent<Rigidbody>().isKinematic = true;
		player.transform.SetParent(PlayerHandParent, true);
		player.PlayGrabbedForUpgradeAnimation();
		MoveLocalToZero moveToHand = player.gameObject.AddComponent<MoveLocalToZero>();
		moveToHand.StartMoving(MoveToHandTime, null);
		
		RobotSpine.RotateTo(Vector3.zero, FaceForwardHash, null);
	}


	public void ReparentPlayerCamera() {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// The camera's travel ends in onCameraMoved, which opens the upgrade UI.
		player.ReparentCamera(UpgradeCamera, CameraMoveTime_Grab, onCameraMoved);
		player.PlayGrabbedForUpgradeCameraAnimation();
	}


	private void onUpgradeUIClosed() {
		// When both flags are set, the clone takes priority and clears both of them.
		if (_playCloneAnimationOnUIClosed) {
			_playCloneAnimationOnUIClosed = false;
			_playUpgradeAnimationOnUIClosed = false;
			FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
			player.RestoreCameraAnimation();
			player.MovePlayerCameraBack(CameraMoveTime_Clone);
			RobotAnimator.Play("MakeClone", 0, 0.0f);
		}
		else if (_playUpgradeAnimationOnUIClosed) {
			RobotAnimator.Play("PerformUpgrade", 0, 0.0f);
			_playUpgradeAnimationOnUIClosed = false;
		}
		else {
			// Nothing was bought during this visit, so the player is released at once using
			// CameraMoveTime_Release.
			releasePlayerAndRestoreCamera(false);
		}
	}
	

	private void onCameraMoved() {
		Singleton<GameUIRoot>.Instance.UpgradeUI.Show();
	}


	private void onUpgradeCompleted(UpgradeDescription upgrade) {
		// Only the kind of animation is chosen here; it plays when the UI closes, in
		// onUpgradeUIClosed.
		if (upgrade is CloneUpgrade) {
			_playCloneAnimationOnUIClosed = true;
		}
		else {
			_playUpgradeAnimationOnUIClosed = true;
		}

		// A tutorial is queued only if the player has not seen it before; it shows after she is
		// released.
		if (upgrade.UpgradeType == UpgradeType.BowUnlock && !Singleton<SettingsManager>.Instance.HasSeenTutorialOverlayBow()) {
			 _showBowTutorialOnClose = true;
		}

		if (upgrade.UpgradeType == UpgradeType.Jetpack && !Singleton<SettingsManager>.Instance.HasSeenJetpackTutorial()) {
			_showJetPackTutorialOnClose = true;
		}
	}


	public void ReleasePlayerAfterClone() {
		ReleasePlayerAfterUpgrade();
	}


	public void ReleasePlayerAfterUpgrade() {
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();

		// Reset rotation, adjust position
		player.transform.eulerAngles = new Vector3(0.0f, -transform.eulerAngles.y, 0.0f);
		player.RollbackAsIfKicked();

		releasePlayerAndRestoreCamera(true);
		refreshUpgradeRobot();

		// Make sure the player didn't get launched at all.
		player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, transform.position.z);
	}


	private void releasePlayerAndRestoreCamera(bool performedUpgrade) {
		// Starts the WaitBetweenGrabs cooldown that Update checks.
		_lastPlayerReleaseTime = Time.time;

		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		
		player.ClearCameraLookAtTarget();
		player.MovePlayerCameraBack(performedUpgrade ? CameraMoveTime_ReleaseAfterUpgrade : CameraMoveTime_Release);
		player.RestoreCameraAnimation();
		
		player.GetComponent<Rigidbody>().isKinematic = false;
		// The player is reparented under the world root and reduced to yaw only, so she stands
		// upright again.
		player.transform.SetParent(Singleton<WorldRoot>.Instance.transform, true);
		player.transform.eulerAngles = new Vector3(0.0f, player.transform.eulerAngles.y, 0.0f);
		player.StopGrabbedForUpgradeAnimation();
		
		RobotAnimator.SetBool("GrabPlayer", false);
		
		_isHoldingPlayer = false;
		refreshUpgradeRobot();

		Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(false);
		Singleton<GameUIRoot>.Instance.SetCursorEnabledLockedOn(false);
			
		// At most one tutorial is scheduled per release, with the bow tutorial first. It is marked
		// seen at once, but its flag stays set until the scheduled call runs a second later, which
		// keeps E blocked in the meantime.
		if (_showBowTutorialOnClose) {
			Singleton<DelegateScheduler>.Instance.Schedule(showBowTutorial, 1.0f);
			Singleton<SettingsManager>.Instance.MarkTutorialOverlayBowSeen();
		}
		else if (_showJetPackTutorialOnClose) {
			Singleton<DelegateScheduler>.Instance.Schedule(showJetPackTutorial, 1.0f);
			Singleton<SettingsManager>.Instance.MarkTutorialOverlayJetpackSeen();
		}
	}


	private void showBowTutorial() {
		_showBowTutorialOnClose = false;
		Singleton<GameUIRoot>.Instance.TutorialOverlayBow.Show();
	}


	private void showJetPackTutorial() {
		_showJetPackTutorialOnClose = false;
		Singleton<GameUIRoot>.Instance.TutorialOverlayJetpack.Show();
	}
}
