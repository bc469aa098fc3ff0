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
        // Robots are cut by the blade; anything solid that is not a robot stops the projectile.
        if (!_isFlying || otherCollider.isTrigger || otherCollider.GetComponentInParent<Character>() != null)
        {
            return;
        }
        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.ArrowImpactGround, transform, 0f, false);
        SetInactive();
        Destroy(gameObject, MaxFlyTime);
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
