/*
 * Pairs a voxel with its array index and positions. CompareWorldYAsc orders instances by original
 * world height for use with List.Sort.
 */
using PicaVoxel;
using UnityEngine;


public class VoxelAtPosition 
{
    public Voxel Voxel;
    public Vector3 LocalWorldPosition;
    public Vector3 OriginalGlobalWorldPosition;
    public PicaVoxelPoint ArrayPosition;	

	/// <summary>
	/// Lower voxels sort first: y 2 against y 5 returns -1.
	/// </summary>
	public static int CompareWorldYAsc(VoxelAtPosition v1, VoxelAtPosition v2)
	{
		if (v2.OriginalGlobalWorldPosition.y > v1.OriginalGlobalWorldPosition.y)
		{
			return -1;
		}
		else if (v2.OriginalGlobalWorldPosition.y < v1.OriginalGlobalWorldPosition.y)
		{
			return 1;
		}

		// even height - order doesn't matter
		return 0;
	}
}
