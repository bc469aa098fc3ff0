/*
 * Drives a walking mortar enemy from per-frame input flags that Update reads and then clears, so
 * each flag acts for one frame only. Movement follows the body's own forward and right axes, and
 * the attack flag starts a staggered burst of projectiles along the spawn point's up axis.
 * RotateHeadTowards builds up a head yaw and pitch that Update eases back toward zero. Once the
 * yaw passes 10 degrees, the body makes a timed turn that blocks movement. Launch speed comes from
 * SetProjectileVelocity, and cutting off a power crystal detonates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MortarWalker : Character
{
    public float CursorRotationSpeedHorizontal;

    public Transform[] LegRotatorsR;
    public Transform[] LegRotatorsL;
    public Transform Head;
    public Transform ProjectileSpawnPoint;
    public int NumProjectiles = 1;
    public float HeadRotationSpeed;
    public float HeadRotationRestoreSpeed;
    public ParticleSystem FireVFX;
    public float MaxLegTiltAdjustment;
    public float LegAdjustmentPerBodyTilt;
    public float TimeBetweenRotations;
    public float TimeToRotate;
    public float WaitBetweenProjectiles;
    public float VelocityOffset;

    private Animator _animator;
    /// <summary>
    /// Head yaw in degrees relative to the body; RotateHeadTowards raises it, and Update decays it
    /// and uses it to start body turns.
    /// </summary>
    private float _relativeHeadRotationY;
    private float _relativeHeadRotationX;
    /// <summary>
    /// Base launch speed set through SetProjectileVelocity; until then it is zero, so projectiles
    /// get zero velocity.
    /// </summary>
    private float _projectileVelocity;
    /// <summary>
    /// Start time of the current body turn; Update compares it with TimeBetweenRotations and
    /// TimeToRotate.
    /// </summary>
    private float _lastRotationTime;
    private float _rotationSpeed;

    protected override void Awake()
    {
        base.Awake();
        _animator = GetComponent<Animator>();
    }

    protected override void Update()
    {
        base.Update();
        if (!IsAlive())
        {
            return;
        }

        bool isMoving = false;
        Vector3 velocity = Vector3.zero;
        if (_upKeyDown)
        {
            velocity += transform.forward;
            isMoving = true;
        }
        else if (_downKeyDown)
        {
            velocity -= transform.forward;
            isMoving = true;
        }
        if (_rightKeyDown)
        {
            velocity += transform.right;
            isMoving = true;
        }
        else if (_leftKeyDown)
        {
            velocity -= transform.right;
            isMoving = true;
        }

        if (_attackKeyDown)
        {
            StartCoroutine(fireProjectiles());
            FireVFX.Play();
            _animator.Play("Fire", 0, 0f);

            Singleton<AudioManager>.Instance.PlayClipAtTransform(
                Singleton<AudioLibrary>.Instance.MortarFire,
                ProjectileSpawnPoint,
                0f,
                false
            );
        }

        // Leg tilt angle adjustment
        float tiltAmount = Mathf.Max(
            Mathf.Abs(Mathf.DeltaAngle(0f, transform.eulerAngles.x)),
            Mathf.Abs(Mathf.DeltaAngle(0f, transform.eulerAngles.z))
        );
        // The tilt is the larger of pitch and roll folded into -180..180, so 350 degrees counts as
        // 10. With a 10 degree tilt, a per-tilt factor of 2 and a cap of 15, the legs get min(15,
        // 20) = 15 degrees, mirrored between the left and right sides.
        float legRotation = Mathf.Min(MaxLegTiltAdjustment, tiltAmount * LegAdjustmentPerBodyTilt);
        for (int i = 0; i < LegRotatorsL.Length; i++)
        {
            LegRotatorsL[i].localEulerAngles = new Vector3(0f, 0f, -legRotation);
        }
        for (int j = 0; j < LegRotatorsR.Length; j++)
        {
            LegRotatorsR[j].localEulerAngles = new Vector3(0f, 0f, legRotation);
        }

        // A turn starts only when the head is more than 10 degrees off centre and the cooldown
        // since the last turn has passed.
        if (
            Mathf.Abs(_relativeHeadRotationY) > 10f
            && Time.time > _lastRotationTime + TimeBetweenRotations
        )
        {
            _lastRotationTime = Time.time;
            // The speed is fixed so the whole current yaw is covered in TimeToRotate; 30 degrees
            // over 0.5 s gives 60 degrees per second.
            _rotationSpeed = _relativeHeadRotationY / TimeToRotate;
            _animator.Play("RotateRight", 0, 0f);
        }

        // Don't move for a bit to indicate rotation, helps with readibilty in complex levels
        if (Time.time > _lastRotationTime && Time.time < _lastRotationTime + TimeToRotate)
        {
            // The strict comparison skips the frame the turn starts; after that, for TimeToRotate
            // seconds the body only yaws and any movement input is ignored.
            transform.localEulerAngles += new Vector3(0f, _rotationSpeed * Time.deltaTime, 0f);
        }
        else if (isMoving)
        {
            transform.position += velocity * MaxSpeed * Time.deltaTime;
        }

        _animator.SetBool("IsMoving", isMoving);
        // X cancels the body's pitch and adds the head's own pitch, and Z cancels the body's roll,
        // so the head stays level while the body tilts.
        Head.localEulerAngles = new Vector3(
            // Add to account for tilt in body, no way to have head not tilt otherwise because of scaling
            -transform.localEulerAngles.x + _relativeHeadRotationX,
            _relativeHeadRotationY,
            -transform.localEulerAngles.z
        );

        // The head decays by a fraction of deltaTime times the restore speed each frame; with 0.02
        // s and a speed of 5, it keeps 90% per frame.
        float headRestorePercent = Time.deltaTime * HeadRotationRestoreSpeed;
        _relativeHeadRotationY *= 1f - headRestorePercent;
        _relativeHeadRotationX *= 1f - headRestorePercent;

        // Input flags are cleared after use, so whoever sets them must set them again before every
        // Update. The early return on death skips this reset.
        _downKeyDown = false;
        _upKeyDown = false;
        _leftKeyDown = false;
        _rightKeyDown = false;
        _jumpKeyDown = false;
        _verticalCursorMovement = 0f;
        _horizontalCursorMovement = 0f;
    }

    private IEnumerator fireProjectiles()
    {
        // The direction and base speed are captured once, so every shot in a burst shares the aim
        // taken when it began.
        Vector3 fireVector = GetFireDirection() * _projectileVelocity;
        for (int i = 0; i < NumProjectiles; i++)
        {
            // Each shot scales the velocity by VelocityOffset plus its share of the burst. With 3
            // shots and an offset of 0.5, that gives 0.83, 1.17 and 1.5 times, so the shots land
            // at spread-out distances.
            createProjectile(fireVector * (VelocityOffset + (float)(i + 1) / NumProjectiles));
            yield return new WaitForSeconds(WaitBetweenProjectiles);
        }
    }

    private void createProjectile(Vector3 fireVector)
    {
        // Checked again for each shot because the coroutine keeps running through its waits; shots
        // after death are skipped.
        if (!IsAlive())
        {
            return;
        }

        MortarProjectile projectile = Singleton<ProjectileManager>.Instance.CreateMortarProjectile(
            this
        );
        projectile.transform.position = ProjectileSpawnPoint.position;
        projectile.transform.eulerAngles = ProjectileSpawnPoint.eulerAngles;
        projectile.GetComponent<Rigidbody>().velocity = fireVector;
    }

    /// <summary>
    /// Direction to fire projectile
    /// </summary>
    /// <returns>Normal vector of direction</returns>
    public Vector3 GetFireDirection()
    {
        return ProjectileSpawnPoint.up;
    }

    /// <summary>
    /// Position to spawn projectile
    /// </summary>
    /// <returns>Spawn point</returns>
    public Vector3 GetFirePosition()
    {
        return ProjectileSpawnPoint.position;
    }

    public void SetProjectileVelocity(float value)
    {
        _projectileVelocity = value;
    }

    protected override void onDeath()
    {
        base.onDeath();
        // Disabling the animator stops the animations, so they no longer drive the body after
        // death.
        _animator.enabled = false;
    }

    public void RotateHeadTowards(float relativeRotationY)
    {
        float t = Time.deltaTime * HeadRotationSpeed;
        // This moves yaw a fraction t toward the requested angle and pitch toward a fixed 45
        // degrees. It is framerate-scaled through deltaTime.
        _relativeHeadRotationY = _relativeHeadRotationY * (1f - t) + t * relativeRotationY;
        _relativeHeadRotationX = _relativeHeadRotationX * (1f - t) + t * 45f;
    }

    public override void OnBodyPartsDamaged(
        MechBodyPart damagedBodyPart,
        List<MechBodyPart> disconnectedBodyParts,
        Vector3 impactDirection,
        int attackID,
        bool knockbackOnImpact
    )
    {
        base.OnBodyPartsDamaged(
            damagedBodyPart,
            disconnectedBodyParts,
            impactDirection,
            attackID,
            knockbackOnImpact
        );

        // Only the first disconnected power crystal is handled; the loop stops there even if that
        // part has no ExplodeWhenCut.
        for (int i = 0; i < disconnectedBodyParts.Count; i++)
        {
            if (disconnectedBodyParts[i].PartType == MechBodyPartType.PowerCrystal)
            {
                ExplodeWhenCut explodable = disconnectedBodyParts[i].GetComponent<ExplodeWhenCut>();
                if (explodable != null)
                {
                    explodable.Explode(attackID, impactDirection);
                }
                break;
            }
        }
    }
}
