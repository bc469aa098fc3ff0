/*
 * Runs a mortar shell from firing to explosion. Initialize records the owner and the firing time,
 * and the first qualifying collision marks the shell as landed and schedules detonation. Update
 * then returns the shell to its pool, shows the explosion, and spawns shrapnel with the owner
 * passed along. It also sends living upright characters within KnockbackRange falling away from
 * the blast.
 */
using PicaVoxel;

using UnityEngine;

using System.Collections.Generic;


public class MortarProjectile : MonoBehaviour
{
	public float TimeToLiveAfterLand;
	public int NumShrapnelsToCreate;

	public float KnockbackRange;

	private float _timeToDetonate;
	private float _timeFired;

	private bool _hasLanded;
	private Character _owner;

	/// <summary>
	/// Call this on each reuse from the pool, since it clears _hasLanded and restarts the 0.2 s
	/// grace period.
	/// </summary>
	public void Initialize(Character owner)
	{
		_hasLanded = false;
		_timeFired = Time.time;
		_owner = owner;
	}

	void OnCollisionEnter(Collision collision)
	{
		// ignore collisions with other projectiles and make sure we aren't overlapping
		if (!_hasLanded && Time.time > _timeFired + 0.2f && collision.gameObject.GetComponent<MortarProjectile>() == null)
		{
			_hasLanded = true;
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.MortarProjectileLand, transform, 0f, false);

			_timeToDetonate = Time.time + TimeToLiveAfterLand;
		}
	}

	void Update()
	{
		if (_hasLanded && Time.time > _timeToDetonate)
		{
			// explode with grenade VFX
			PooledPrefabReference pooledReference = GetComponent<PooledPrefabReference>();
			pooledReference.OwnerPool.DestroyObject(gameObject, true);

			Singleton<ProjectileManager>.Instance.CreateMortarExplodeVFX(transform.position);
			Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.MortarExplosion, transform.position, 0f, false);

			// spawn shrapnel at location
			for (int i = 0; i < NumShrapnelsToCreate; i++)
			{
				// The directions are not normalized: the horizontal parts range from -1 to 1,
				// while the upward part stays small at 0.05 to 0.3.
				Singleton<ProjectileManager>.Instance.CreateMortarShrapnel(transform.position, new Vector3(Random.Range(-1f, 1f), Random.Range(0.05f, 0.3f), Random.Range(-1f, 1f)), _owner);
			}

			List<FirstPersonMover> charactersInRange = Singleton<CharacterTracker>.Instance.GetLivingUprightCharactersAround(transform.position, KnockbackRange);
			for (int i = 0; i < charactersInRange.Count; i++)
			{
				charactersInRange[i].SendFalling((charactersInRange[i].transform.position - transform.position).normalized, 1f);
			}
		}
	}
}
