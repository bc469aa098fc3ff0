/*
 * Moves the arena camera between preset poses, either at once or through ITweenMover tweens, and
 * runs a preview mode that cycles the camera over the enemies. SetArenaPreviewModeActive switches
 * preview mode and clears the target list. Update then rebuilds the list from CharacterTracker's
 * living enemies and steps through them on a randomised timer, ending each cycle on the wide arena
 * shot. When a pan onto an enemy completes, onCameraArrivedAtTarget feeds that enemy scripted
 * inputs so it jumps and attacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaCameraManager : Singleton<ArenaCameraManager>
{
	public MinMaxRange TimeBetweenEnemyFocuses;
	public Vector3 EnemyFocusOffset;
	public Vector3 EnemyFocusRotation;
	public float EnemyFocusFieldOfView;

	public Transform ArenaCameraTransform;
	public Camera ArenaCamera;
	public ITweenMover ArenaCameraMover;

	public ArenaCameraTarget CommentatorTarget;
	public ArenaCameraTarget CommentatronTarget;
	public ArenaCameraTarget AnalysisBotTarget;
	public ArenaCameraTarget WideArenaTarget;
	public ArenaCameraTarget TitleScreenTarget;
	public ArenaCameraTarget CommentatorZoomOutTarget;
	public ArenaCameraTarget EnemyApproachGroundTarget;
	public ArenaCameraTarget EmperorSpeechTarget;
	public ArenaCameraTarget EmperorSpeechTargetZoomedOut;

	public ITweenHash EmperorZoomOutHash;

	public Camera TitleScreenCamera;
	public GameObject ComingUpUI;

	public ITweenHash PanHash;
	public ITweenHash EnemyFocusPanHash;

	private bool _isInArenaPreviewMode;
	/// <summary>
	/// Null means Update must rebuild the list on its next preview frame. The list is a snapshot of
	/// enemy transforms taken at that moment.
	/// </summary>
	private List<Transform> _arenaFocusTargets;
	private float _timeToFocusOnNextTarget;
	/// <summary>
	/// Runs from 0 up to the list count inclusive, where the value equal to the count stands for
	/// the wide arena shot.
	/// </summary>
	private int _focusIndex;
	/// <summary>
	/// Set only when the camera pans onto an enemy, and read by onCameraArrivedAtTarget once that
	/// pan completes.
	/// </summary>
	private Character _lastCharacterFocusedOn;

	void Start()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", onArenaLiftArrived);
		Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", onGameRestarted);
	}

	void OnDestroy()
	{
		// Removes the same handlers Start added, so the event manager holds no callbacks into a
		// destroyed object.
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", onArenaLiftArrived);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", onGameRestarted);
	}

	private void OnPostStart()
	{
		if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom)
		{

		}
	}

	private void onArenaLiftArrived()
	{
		// Don't do anything right now...
	}

	private void onGameRestarted()
	{
		SetArenaPreviewModeActive(false);
	}

	public void SetArenaPreviewModeActive(bool active)
	{
		// Clearing the list makes Update take a fresh enemy snapshot and restart its timer the
		// next time preview mode runs.
		_arenaFocusTargets = null;
		_isInArenaPreviewMode = active;
		ComingUpUI.gameObject.SetActive(active);
		_focusIndex = 0;
	}

	public void ShowTitleScreenCamera()
	{
		SnapToView(TitleScreenTarget);
		TitleScreenCamera.gameObject.SetActive(true);
	}

	public void HideTitleScreenCamera()
	{
		SnapToView(CommentatorTarget);
		TitleScreenCamera.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets position, rotation and field of view in a single frame, with no tween.
	/// </summary>
	public void SnapToView(ArenaCameraTarget cameraTarget)
	{
		ArenaCameraTransform.position = cameraTarget.transform.position;
		ArenaCameraTransform.eulerAngles = cameraTarget.transform.eulerAngles;

		ArenaCamera.fieldOfView = cameraTarget.TargetFieldOfView;
	}

	public void PanToView(ArenaCameraTarget cameraTarget)
	{
		PanToView(cameraTarget, PanHash);
	}

	/// <summary>
	/// Starts three tweens that all use panHash, so position, rotation and field of view move
	/// together.
	/// </summary>
	public void PanToView(ArenaCameraTarget cameraTarget, ITweenHash panHash)
	{
		ArenaCameraMover.MoveTo(cameraTarget.transform.position, panHash);
		ArenaCameraMover.RotateTo(cameraTarget.transform.eulerAngles, panHash);
		ArenaCameraMover.FieldOfViewTo(cameraTarget.TargetFieldOfView, panHash);
	}

	void Update()
	{
		if (_isInArenaPreviewMode)
		{
			// On the first preview frame, build the list and wait one full random interval before
			// the first pan.
			if (_arenaFocusTargets == null)
			{
				_arenaFocusTargets = new List<Transform>();
				List<Character> enemies = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
				for (int i = 0; i < enemies.Count; i++)
				{
					_arenaFocusTargets.Add(enemies[i].transform);
				}

				_timeToFocusOnNextTarget = Time.time + TimeBetweenEnemyFocuses.GetRandomValue();
			}
			else if (Time.time > _timeToFocusOnNextTarget)
			{
				// Example with two enemies: indices 0 and 1 focus on each enemy, index 2 pans to
				// WideArenaTarget, then the index wraps to 0. With no enemies, every step is the
				// wide shot.
				if (_focusIndex == _arenaFocusTargets.Count)
				{
					PanToView(WideArenaTarget);
				}
				else
				{
					_lastCharacterFocusedOn = _arenaFocusTargets[_focusIndex].GetComponent<Character>();
					// Only this tween carries the arrival callback, so the scripted moves fire
					// once per enemy focus. The position is the enemy's position plus a fixed
					// offset, while rotation and field of view are fixed values rather than taken
					// from a target.
					ArenaCameraMover.MoveTo(_arenaFocusTargets[_focusIndex].position + EnemyFocusOffset, EnemyFocusPanHash, onCameraArrivedAtTarget);
					ArenaCameraMover.RotateTo(EnemyFocusRotation, EnemyFocusPanHash);
					ArenaCameraMover.FieldOfViewTo(EnemyFocusFieldOfView, EnemyFocusPanHash);
				}

				_focusIndex++;
				if (_focusIndex > _arenaFocusTargets.Count)
				{
					_focusIndex = 0;
				}

				// A new random delay is drawn for every step, so the time between shots varies.
				_timeToFocusOnNextTarget = Time.time + TimeBetweenEnemyFocuses.GetRandomValue();
			}
		}
	}

	private void onCameraArrivedAtTarget()
	{
		// Also catches a focused character that Unity has destroyed in the meantime, since such
		// objects compare equal to null.
		if (_lastCharacterFocusedOn == null)
		{
			return;
		}

		FirstPersonMover firstPersonMover = _lastCharacterFocusedOn as FirstPersonMover;
		if (firstPersonMover != null)
		{
			// Timeline after arrival: jump input at once, the spin kick leg animation at 0.1 s,
			// attack pressed at 0.5 s and released at 0.6 s.
			firstPersonMover.SetJumpKeyDown(true);
			Singleton<DelegateScheduler>.Instance.Schedule(delegate
			{
				firstPersonMover.GetCharacterModel().PlayLegs("SpinKickForward");
			}, 0.1f);
			Singleton<DelegateScheduler>.Instance.Schedule(delegate
			{
				firstPersonMover.SetAttackKeyDown(true);
			}, 0.5f);
			Singleton<DelegateScheduler>.Instance.Schedule(delegate
			{
				firstPersonMover.SetAttackKeyDown(false);
			}, 0.6f);
		}
	}

	public void ReparentPlayerCamera(float travelTime, System.Action completeCallback = null)
	{
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		// With no player registered, nothing happens and completeCallback is never invoked.
		if (player != null)
		{
			player.ReparentCamera(ArenaCamera.transform, travelTime, completeCallback);
		}
	}
}
