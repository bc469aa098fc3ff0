/*
 * Creates arrows, mortar shells and mortar shrapnel, and keeps track of what it makes so
 * DestroyAllProjectiles can clear it all in one pass. Arrows and shrapnel are new instances listed
 * in _projectiles. Mortar shells come from a pool, and DestroyAllProjectiles deactivates them
 * rather than destroying them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the projectiles of the bows and mortars, and clears them all away between levels.
/// </summary>
public class ProjectileManager : Singleton<ProjectileManager>
{
    public float ArrowEnergyCost;
    public ArrowProjectile ArrowPrefab;
    public BulletProjectile MortarShrapnelPrefab;
    public PooledPrefab MortarProjectilePool;
    public Transform MortarExplodeVFXPrefab;

    /// <summary>
    /// Holds arrows and shrapnel. An entry may already have destroyed itself, which is why
    /// DestroyAllProjectiles checks for null.
    /// </summary>
    private List<Projectile> _projectiles = new List<Projectile>();

    public ArrowProjectile CreateInactiveArrow()
    {
        // The arrow does not move until StartFlying is called on it.
        ArrowProjectile arrow = Instantiate(ArrowPrefab);
        arrow.SetInactive();
        _projectiles.Add(arrow);
        return arrow;
    }

    public float GetArrowVelocity()
    {
        // This is the speed an arrow gets from its prefab.
        return ArrowPrefab.Speed;
    }

    public MortarProjectile CreateMortarProjectile(Character owner)
    {
        Transform projectileTransform = MortarProjectilePool.InstantiateNewObject();
        projectileTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
        MortarProjectile projectile = projectileTransform.GetComponent<MortarProjectile>();
        projectile.Initialize(owner);
        return projectile;
    }

    public void CreateMortarShrapnel(Vector3 position, Vector3 direction, Character owner)
    {
        BulletProjectile shrapnel = Instantiate(MortarShrapnelPrefab);
        shrapnel.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
        // Shrapnel flies without the fly-by sound.
        shrapnel.StartFlying(position, direction, false, owner);
        _projectiles.Add(shrapnel);
    }

    public void CreateMortarExplodeVFX(Vector3 position)
    {
        Transform explosion = Instantiate(MortarExplodeVFXPrefab);
        explosion.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
        explosion.position = position;
    }

    public void DestroyAllProjectiles()
    {
        for (int i = 0; i < _projectiles.Count; i++)
        {
            if (_projectiles[i] != null)
            {
                Destroy(_projectiles[i].gameObject);
            }
        }
        _projectiles.Clear();
        // Pooled shells are only deactivated, so the pool can hand them out again.
        MortarProjectilePool.DestroyAllObjects();
    }
}
