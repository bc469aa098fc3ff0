/*
 * A flying Character that collects garbage. SetTargetMovePosition stores a destination and a
 * callback, and FixedUpdate flies straight there and calls the callback once it is within
 * MoveStopDistance. A consumed attack press picks up nearby unclaimed garbage when empty, or drops
 * everything into the chute state when loaded. Carried pieces are pulled toward GarbageAttachPoint
 * every frame. Death releases carried garbage as ReadyToCollect, stops the looping rotor audio and
 * notifies GarbageManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbageRobot : Character 
{
	public float CursorRotationSpeedHorizontal;
	public float CursorRotationSpeedVertical;
	public Transform GarbageAttachPoint;
	public ParticleSystem CollectParticleSystem;
	public float RadiusToPickUpGarbage;
	public int MaxPiecesToPickUp;

	public float MoveStopDistance;
	public Rotator PropellerRotator;

	private Vector3 _positionLastFrame;
	private List<GarbageTarget> _attachedGarbagePieces;
	private bool _isMoving;
	private Vector3 _targetMovePosition;
	private System.Action _moveArrivedCallback;
	private WorldAudioSource _helicopterAudio;

	protected override void Awake()
	{
		base.Awake();

		_attachedGarbagePieces = new List<GarbageTarget>();
		GarbageAttachPoint.gameObject.SetActive(false);
		// The looping clip follows this transform; it is stopped and nulled on death or destroy,
		// so it is stopped only once.
		_helicopterAudio = Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.GarbageHelicopterLoop, transform, 0f, true);

	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_helicopterAudio != null)
		{
			_helicopterAudio.StopPlaying();
			_helicopterAudio = null;
		}
	}

	protected override void onDeath()
	{
		base.onDeath();

		if (PropellerRotator != null)
		{
			Destroy(PropellerRotator);
			PropellerRotator = null;
		}


		dropAllGarbage(GarbageState.ReadyToCollect);

		if (_helicopterAudio != null)
		{
			_helicopterAudio.StopPlaying();
			_helicopterAudio = null;
		}

		Singleton<GarbageManager>.Instance.OnRobotKilled();
	}

	public override void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact)
	{
		base.OnBodyPartsDamaged (damagedBodyPart, disconnectedBodyParts, impactDirection, attackID, knockbackOnImpact);

		// helicopter robot cannot lose wings!
		for (int i = 0; i < disconnectedBodyParts.Count; i++)
		{
			// Losing any part other than the torso counts as death.
			if (disconnectedBodyParts[i].PartType != MechBodyPartType.Torso)
			{
				_isAlive = false;
			}
		}

		if (!IsAlive())
		{
			onDeath();
		}
		else
		{
			GetComponent<EnemySpeaker>().PlaySpeech("GarbageRobotDamage");
		}
	}

	public void SetTargetMovePosition(Vector3 targetPosition, System.Action arrivedCallback)
	{
		_targetMovePosition = targetPosition;
		_moveArrivedCallback = arrivedCallback;
		_isMoving = true;
	}
	
	protected override void Update()
	{
		base.Update();

		if (!IsAlive())
		{
			return;
		}

		if (_attackKeyDown)
		{
			_attackKeyDown = false;

			if (_attachedGarbagePieces.Count == 0)
			{
				// pick up garbage
				List<GarbageTarget> availableGarbage = Singleton<GarbageManager>.Instance.GetUnclaimedGarbageAround(GarbageAttachPoint.position, RadiusToPickUpGarbage);

				AIGarbageRobotController ai = GetComponent<AIGarbageRobotController>();
				if (ai != null)
				{
					// ai is also considered to have claimed that garbage, even tho it didn't set the attach position yet 
					GarbageTarget garbageTarget = ai.GetGarbageTarget();
					if (garbageTarget != null)
					{
						// The AI's assigned piece goes to the front so it is taken before any
						// others.
						availableGarbage.Insert(0, garbageTarget);
					}
				}

				// Takes at most MaxPiecesToPickUp pieces: with 3 allowed and 5 found, the first 3
				// are attached.
				for (int i = 0; i < MaxPiecesToPickUp && i < availableGarbage.Count; i++)
				{
					_attachedGarbagePieces.Add(availableGarbage[i]);
					// Reparenting keeps each piece's world position; the loop below then pulls it
					// toward the attach point.
					availableGarbage[i].transform.SetParent(this.transform, true);
					availableGarbage[i].SetCarrier(this);

				}

				GetComponent<EnemySpeaker>().PlaySpeechIfGoodTime("GarbageRobotCollect");
			}
			else
			{
				// drop all garbage
				dropAllGarbage(GarbageState.InGarbageShute);
			}


			if (HasGarbageAttached())
			{
				CollectParticleSystem.Play();
			}
			else
			{
				CollectParticleSystem.Stop();
			}


		}

		for (int i = 0; i < _attachedGarbagePieces.Count; i++)
		{
			_attachedGarbagePieces[i].MoveTowards(GarbageAttachPoint.position);
		}

		// Movement and look inputs are discarded every frame, since FixedUpdate moves the robot
		// along its target path.
		_downKeyDown = false;
		_upKeyDown = false;
		_leftKeyDown = false;
		_rightKeyDown = false;
		_jumpKeyDown = false;
		_verticalCursorMovement = 0f;
		_horizontalCursorMovement = 0f;


	}

	private void FixedUpdate()
	{

		if (!IsAlive())
		{
			return;
		}

		if (_isMoving)
		{
			Vector3 diffToTargetPosition = _targetMovePosition - transform.position;
			if (diffToTargetPosition.magnitude > MoveStopDistance)
			{
				// The step is capped at the remaining distance so it does not overshoot. At
				// MaxSpeed 10 and a 0.02 s step it moves 0.2, or less when closer.
				float moveDelta = MaxSpeed * Time.deltaTime;
				if (moveDelta > diffToTargetPosition.magnitude)
				{
					moveDelta = diffToTargetPosition.magnitude;
				}

				transform.position += diffToTargetPosition.normalized * moveDelta;

                // rotate in the direction flying
                float rotation = WorldQueries.GetRotationYFromDirection(diffToTargetPosition);
                transform.eulerAngles = new Vector3(0f, rotation, 0f);

			}
			else
			{
				// _isMoving is cleared first, so the callback runs once per destination.
				_isMoving = false;
				if (_moveArrivedCallback != null)
				{
					_moveArrivedCallback();
					// Clearing after the call also discards any callback registered from inside it
					// through SetTargetMovePosition.
					_moveArrivedCallback = null;
				}
			}

		}

	}

	private void dropAllGarbage(GarbageState newState)
	{
		for (int i = 0; i < _attachedGarbagePieces.Count; i++)
		{
			_attachedGarbagePieces[i].State = newState;
			// Pieces move to the garbage world root, keeping their world position, and lose their
			// carrier.
			_attachedGarbagePieces[i].transform.SetParent(Singleton<GarbageWorldRoot>.Instance.transform, true);
			_attachedGarbagePieces[i].SetCarrier(null);
		}
		_attachedGarbagePieces.Clear();
	}

	public bool HasGarbageAttached()
	{
		return _attachedGarbagePieces.Count > 0;
	}


}
