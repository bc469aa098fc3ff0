using UnityEngine;

/// <summary>
/// Something shot through the air in a straight line (arrows, mortar shrapnel). It stops when it hits the
/// environment and is removed when it has flown for too long.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float Speed;
    public float MaxFlyTime = 5f;

    protected bool _isFlying;
    protected Character _owner;
    protected Vector3 _velocity;

    private float _timeToDestroy;

    public virtual void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
    {
        _isFlying = true;
        _owner = owner;
        _velocity = flyDirection.normalized * Speed;
        _timeToDestroy = Time.time + MaxFlyTime;
        transform.position = startPosition;
        transform.rotation = Quaternion.LookRotation(flyDirection);
        if (makeFlyBySound)
        {
            Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowFlyBy, transform, 0f, false);
        }
    }

    protected virtual void Update()
    {
        if (!_isFlying)
        {
            return;
        }
        transform.position += _velocity * Time.deltaTime;
        if (Time.time > _timeToDestroy)
        {
            DestroyProjectile();
        }
    }

    protected virtual void OnTriggerEnter(Collider otherCollider)
    {
        // Robots are cut by the blade, or block it with their sword; anything solid that is not a robot stops the projectile.
        if (!_isFlying || otherCollider.isTrigger)
        {
            return;
        }
        Character character = otherCollider.GetComponentInParent<Character>();
        if (character != null)
        {
            tryBeingBlocked(character as FirstPersonMover);
            return;
        }
        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowImpactGround, transform, 0f, false);
        SetInactive();
        Destroy(gameObject, MaxFlyTime);
    }

    // A living robot holding its sword, with the upgrade to block projectiles, turns one coming at it within the covered angle
    // of its facing: back, or at the opponent nearest that angle. The projectile is the blocker's from then on.
    private void tryBeingBlocked(FirstPersonMover blocker)
    {
        BlockProjectilesUpgrade upgrade = blocker == null ? null : blocker.GetUpgrade<BlockProjectilesUpgrade>(UpgradeType.BlockProjectiles);
        if (upgrade == null || !blocker.IsAlive() || blocker.GetEquippedWeaponType() != WeaponType.Sword ||
            Mathf.Abs(Mathf.DeltaAngle(blocker.transform.eulerAngles.y, WorldQueries.GetRotationYFromDirection(-_velocity))) > upgrade.CoveredAngleFromCenter)
        {
            return;
        }
        Vector3 direction = -_velocity;
        FirstPersonMover target = upgrade.DeflectAtNearestTarget ?
            Singleton<CharacterTracker>.Instance.GetCharacterAtClosestAngleInDirection(blocker, upgrade.CoveredAngleFromCenter) : null;
        if (target != null)
        {
            direction = target.transform.position - blocker.transform.position;
        }
        blocker.PlayBlockProjectileAnimation(transform);
        _owner = blocker;
        _velocity = direction.normalized * Speed;
        transform.rotation = Quaternion.LookRotation(direction);
        OnProjectileDeflected();
    }

    public virtual void SetInactive()
    {
        _isFlying = false;
    }

    protected virtual void OnProjectileDeflected()
    {
    }

    public void DestroyProjectile()
    {
        SetInactive();
        Destroy(gameObject);
    }
}
