/*
 * Base component for every fighter in the arena. It registers with CharacterTracker on Start and
 * unregisters on destroy. It holds input flags and cursor values that outside code writes through
 * the Set methods. Death is a one-time transition: Kill clears the alive flag once, then onDeath
 * frees the rigidbody, tells the tracker, marks the object for garbage collection and notifies any
 * AIController. Hits count once per attack ID, and each new ID triggers a brief slowdown and
 * camera shake.
 */
using UnityEngine;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
    public bool IsPlayer;
    public bool IsNeutral;
    public int NumFramesToSumCursorMovements;
    public float MaxSpeed;
    public float MaxLegsRotation;

    protected bool _downKeyDown;
    protected bool _upKeyDown;
    protected bool _leftKeyDown;
    protected bool _rightKeyDown;
    protected float _horizontalCursorMovement;
    protected float _verticalCursorMovement;
    protected bool _jumpKeyDown;
    protected bool _attackKeyDown;
    protected bool _attackKeyUp;
    protected bool _attackKeyHeld;
    protected bool _secondAttackKeyDown;
    protected bool _secondAttackKeyUp;
    protected bool _secondAttackKeyHeld;
    protected bool _jetpackKeyDown;

    /// <summary>
    /// Filled in Awake with NumFramesToSumCursorMovements zeros, so that value must be set before
    /// Awake runs.
    /// </summary>
    protected List<float> _horizontalCursorMovements;
    protected int _horizontalMeasurementIndex;

    protected bool _isAlive;

    protected Vector3 _temporaryVelocity;
    protected float _distanceLeftToKnockBack;

    protected Dictionary<MechBodyPartType, bool> _damagedBodyParts;
    /// <summary>
    /// Records attack IDs already handled, so one attack that hits several parts gives only one
    /// slowdown and shake.
    /// </summary>
    protected Dictionary<int, bool> _damagedByAttackIDs;

    protected Vector3 _spawnPosition;

    virtual protected void Awake()
    {
        _isAlive = true;
        _horizontalCursorMovements = new List<float>();
        for (int i = 0; i < NumFramesToSumCursorMovements; i++)
        {
            _horizontalCursorMovements.Add(0f);
        }
        _horizontalMeasurementIndex = 0;

        _damagedBodyParts = new Dictionary<MechBodyPartType, bool>();
        _damagedByAttackIDs = new Dictionary<int, bool>();
    }

    virtual protected void Start()
    {
        Singleton<CharacterTracker>.Instance.TrackLivingCharacter(this);
    }

    virtual protected void OnDestroy()
    {
        Singleton<CharacterTracker>.Instance.OnCharacterDestroyed(this);
    }

    virtual protected void Update()
    {
        if (!IsAlive())
        {
            return;
        }
    }

    public bool IsAlive()
    {
        return _isAlive;
    }

    /// <summary>
    /// The alive check means onDeath runs only on the first call to Kill.
    /// </summary>
    public void Kill()
    {
        if (IsAlive())
        {
            _isAlive = false;
            onDeath();
        }
    }

    virtual protected void onDeath()
    {
        // Lifting all constraints and turning on gravity lets the body fall over freely.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        GetComponent<Rigidbody>().useGravity = true;

        Singleton<CharacterTracker>.Instance.OnCharacterDied(this);
        GetComponent<GarbageTarget>().State = GarbageState.ReadyToCollect;

        // Notify the AI that they've died...
        AIController ai = GetComponent<AIController>();
        if (ai != null)
        {
            ai.OnDeath();
        }
    }

    /// <summary>
    /// Returns how far the legs should turn from the body's yaw, in degrees, clamped to
    /// ±MaxLegsRotation. Forward or sideways moves face the move direction. A move only backwards
    /// uses the opposite yaw, so a straight backward move gives 0 rather than ±180. With no move,
    /// the result is 0. Example: body yaw 10, forward move at yaw 100 and MaxLegsRotation 45 give a
    /// raw difference of 90, clamped to 45.
    /// </summary>
    protected float getRotationDiffFromMove(bool movedThisFrame, bool isMovingBack, bool isMovingForward, bool isMovingLeft, bool isMovingRight, Vector3 moveDirection)
    {
        float desiredRotationYDiffFromBody = 0f;

        if (movedThisFrame)
        {
            if (isMovingForward || isMovingLeft || isMovingRight)
            {
                float desiredRotationY = WorldQueries.GetRotationYFromDirection(moveDirection);
                desiredRotationYDiffFromBody = Mathf.DeltaAngle(transform.eulerAngles.y, desiredRotationY);
            }
            else if (isMovingBack)
            {
                float desiredRotationY = WorldQueries.GetRotationYFromDirection(moveDirection) + 180f;
                desiredRotationYDiffFromBody = Mathf.DeltaAngle(transform.eulerAngles.y, desiredRotationY);
            }
        }
        else
        {
            desiredRotationYDiffFromBody = 0f;
        }

        if (desiredRotationYDiffFromBody > 180f)
        {
            desiredRotationYDiffFromBody -= 360f;
        }

        if (desiredRotationYDiffFromBody < -180f)
        {
            desiredRotationYDiffFromBody += 360f;
        }

        desiredRotationYDiffFromBody = Mathf.Min(MaxLegsRotation, desiredRotationYDiffFromBody);
        desiredRotationYDiffFromBody = Mathf.Max(-MaxLegsRotation, desiredRotationYDiffFromBody);

        return desiredRotationYDiffFromBody;
    }

    /// <summary>
    /// Ignored once the character is dead. This base version uses only attackID; subclasses that
    /// override it receive the other arguments.
    /// </summary>
    virtual public void OnBodyPartsDamaged(MechBodyPart damagedBodyPart, List<MechBodyPart> disconnectedBodyParts, Vector3 impactDirection, int attackID, bool knockbackOnImpact)
    {
        if (!IsAlive())
        {
            return;
        }

        if (!_damagedByAttackIDs.ContainsKey(attackID))
        {
            _damagedByAttackIDs[attackID] = true;

            Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(0.7f, 0.3f);
            Singleton<CameraShaker>.Instance.ShakeCamera(0.15f, 0.3f);
        }
    }

    public void SetDownKeyDown(bool value)
    {
        _downKeyDown = value;
    }

    public void SetUpKeyDown(bool value)
    {
        _upKeyDown = value;
    }

    public void SetLeftKeyDown(bool value)
    {
        _leftKeyDown = value;
    }

    public void SetRightKeyDown(bool value)
    {
        _rightKeyDown = value;
    }

    public void SetJumpKeyDown(bool value)
    {
        _jumpKeyDown = value;
    }

    public void SetAttackKeyDown(bool value)
    {
        _attackKeyDown = value;
    }

    public void SetAttackKeyUp(bool value)
    {
        _attackKeyUp = value;
    }

    public void SetAttackKeyHeld(bool value)
    {
        _attackKeyHeld = value;
    }

    public void SetSecondAttackKeyDown(bool value)
    {
        _secondAttackKeyDown = value;
    }

    public void SetSecondAttackKeyUp(bool value)
    {
        _secondAttackKeyUp = value;
    }

    public void SetSecondAttackKeyHeld(bool value)
    {
        _secondAttackKeyHeld = value;
    }

    public void SetVerticalCursorMovement(float value)
    {
        _verticalCursorMovement = value;
    }

    public void SetHorizontalCursorMovement(float value)
    {
        _horizontalCursorMovement = value;
    }

    public void SetJetPackKeyDown(bool value)
    {
        _jetpackKeyDown = value;
    }

    public void SetSpawnPosition(Vector3 spawnPosition)
    {
        _spawnPosition = spawnPosition;
    }

    public Vector3 GetSpawnPosition()
    {
        return _spawnPosition;
    }
}
