/*
 * Builds a detached body part. A prefab copy is placed under the level root and given the original
 * volume's dimensions, pivot, material and world pose. It is filled with only the voxels passed
 * in, launched along the impact direction, and set to play the body-part landing sound. The caller
 * receives the new root transform.
 */
using PicaVoxel;
using UnityEngine;

using System.Collections.Generic;

public class SeveredVolumeGenerator : Singleton<SeveredVolumeGenerator>
{
	public float SeveredPartVelocity;

	public Transform SeveredBodyPartPrefab;

	public Transform CreateVolumeCopy(Volume original, List<VoxelAtPosition> voxelsToCreate, Vector3 impactDirection)
	{
		Transform severedPartTransform = Instantiate(SeveredBodyPartPrefab);
		Volume copy = severedPartTransform.GetComponentInChildren<Volume>();

		// The part is parented before its pose is set, so the world position and rotation assigned
		// below are the ones that hold.
		severedPartTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
		severedPartTransform.gameObject.name += original.gameObject.name;

		// setting volume properties
		copy.VoxelSize = original.VoxelSize;
		copy.XSize = original.XSize;
		copy.YSize = original.YSize;
		copy.ZSize = original.ZSize;
		copy.Pivot = original.Pivot;
		copy.Material = original.Material;

		// setting positioning properties
		severedPartTransform.position = original.transform.position;
		severedPartTransform.localScale = original.transform.lossyScale;
		severedPartTransform.rotation = original.transform.rotation;

		// setting frame;
		Frame copyFrame = copy.GetCurrentFrame();
		copyFrame.XSize = copy.XSize;
		copyFrame.YSize = copy.YSize;
		copyFrame.ZSize = copy.ZSize;
		// A fresh array sized to the copied dimensions and left at default values; only the voxels
		// listed in voxelsToCreate are written into it below.
		copyFrame.Voxels = new Voxel[copyFrame.XSize * copyFrame.YSize * copyFrame.ZSize];

		// copied a new Frame; need to adjust localPosition
		copyFrame.transform.localPosition = original.GetCurrentFrame().transform.localPosition;

		copy.CreateChunks();

		// draw the proper slices into the new volume
		for (int i = 0; i < voxelsToCreate.Count; i++)
		{
			copyFrame.SetVoxelAtArrayPosition(voxelsToCreate[i].ArrayPosition, voxelsToCreate[i].Voxel);
		}

		// copy over enviro blade property from original body to detached part
		MechBodyPart copyBodyPart = copy.GetComponent<MechBodyPart>();
		MechBodyPart origBodyPart = original.GetComponent<MechBodyPart>();
		if (copyBodyPart != null && origBodyPart != null)
		{
			copyBodyPart.CanBeDamagedByEnvironment = origBodyPart.CanBeDamagedByEnvironment;
		}

		// An impact of (1, 0, 0) with a SeveredPartVelocity of 5 gives (5, 7, 0); the fixed 7
		// always adds upward speed.
		severedPartTransform.GetComponent<Rigidbody>().velocity = impactDirection * SeveredPartVelocity + new Vector3(0, 7, 0);

		// set proper sound on land
		severedPartTransform.GetComponent<PlaySoundOnHitGround>().SetClip(Singleton<AudioLibrary>.Instance.BodyPartsHitGround);

		return severedPartTransform;
	}

}
