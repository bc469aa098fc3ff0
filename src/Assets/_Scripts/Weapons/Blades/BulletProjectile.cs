using UnityEngine;
using PicaVoxel;

using System.Collections.Generic;

/// <summary>
/// A projectile that stabs voxels out of body parts it hits.
/// </summary>
public class BulletProjectile : Projectile
{
	public int VoxelDestructionRadius;
	public bool ApplyKnockDown;

	public float KnockdownMultiplier = 1.0f;

	public bool OwnerImmuneToDamage;

	private Vector3 _positionTwoFramesAgo;
	private Vector3 _positionLastFrame;

	protected List<MechBodyPart> _bodyPartsHit = new List<MechBodyPart>();

	public override void StartFlying(Vector3 startPosition, Vector3 flyDirection, bool makeFlyBySound, Character owner)
	{
		base.StartFlying(startPosition, flyDirection, makeFlyBySound, owner);

		// Both history points start at the launch position, so the first stab does not span back
		// to an earlier flight.
		_positionTwoFramesAgo = _positionLastFrame = transform.position;


		_bodyPartsHit.Clear();
	}

	protected override void OnTriggerEnter(Collider otherCollider)
	{

		base.OnTriggerEnter(otherCollider);



		if (!_isFlying)
		{
			return;
		}

		// see if we're hitting the chunk
		// check the chunk instead of the volume because volume may not be in it for enviro pieces
		Chunk chunk = otherCollider.GetComponent<Chunk>();
		if (chunk != null)
		{
			// complicated due to moving voxels and sibling body part chunks
			// we get the Voxels, then the main volume, then the body part organizer, and then the body part
			MechBodyPart bodyPart = chunk.transform.parent.parent.parent.GetComponent<MechBodyPart>();

			if (bodyPart != null && bodyPart.CanBeDamaged)
			{
				// Hits are only collected here and resolved in Update.
				_bodyPartsHit.Add(bodyPart);
			}
		}

	}

	protected override void Update()
	{
		base.Update();

		if (!_isFlying)
		{
			return;
		}

		if (_bodyPartsHit.Count > 0)
		{
			for (int i = 0; i < _bodyPartsHit.Count; i++)
			{
				Character character = _bodyPartsHit[i].transform.GetComponentInParent<Character>();
				FirstPersonMover mover = null;
				if (character != null)
				{
					// ignore collisions with ourselves
					if (OwnerImmuneToDamage && character == _owner)
					{
						// A hit on the owner discards every hit collected this frame.
						_bodyPartsHit.Clear();
						return;
					}

					mover = character.GetComponent<FirstPersonMover>();
				}

				// we know we hit since we have a trigger; hit arm/leg
				bool destroyed = _bodyPartsHit[i].TryStabVolume(_positionTwoFramesAgo, transform.position, Singleton<AttackManager>.Instance.GetNextAttackID(), VoxelDestructionRadius);
				if (destroyed)
				{
					if (ApplyKnockDown && mover != null)
					{
						mover.SendFalling(_velocity.normalized, KnockdownMultiplier);
					}
					// The first part that loses voxels ends the projectile, and the remaining hits
					// are ignored.
					DestroyProjectile();
					return;
				}
			}
		}

		// The history only advances when no part was destroyed this frame.
		_positionTwoFramesAgo = _positionLastFrame;
		_positionLastFrame = transform.position;
	}
}
