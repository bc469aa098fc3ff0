/*
 * Recolors a voxel volume on start. Every active voxel in the current frame whose red, green and
 * blue each lie within 0.01 of Old becomes an active voxel of color New, and the chunks are
 * rebuilt once if anything changed.
 */
using UnityEngine;
using PicaVoxel;


public class ReplaceVoxelColor : MonoBehaviour
{
	public Color Old;
	public Color New;

	void Start()
	{
		ReplaceColors(GetComponent<Volume>(), Old, New);
	}

	public static void ReplaceColors(Volume volume, Color oldColor, Color newColor)
	{
		Frame frame = volume.GetCurrentFrame();

		// prepare the new voxel result first
		Voxel newVoxel = new Voxel();
		newVoxel.Color = newColor;
		newVoxel.State = VoxelState.Active;

		bool modified = false;

		// sort through all voxels in the frame to look for the target color
		for (int x = 0; x < frame.XSize; x++)
		{
			for (int y = 0; y < frame.YSize; y++)
			{
				for (int z = 0; z < frame.ZSize; z++)
				{
					Voxel? maybeVoxel = frame.GetVoxelAtArrayPosition(x, y, z);
					if (maybeVoxel.HasValue && maybeVoxel.Value.Active)
					{
						// Alpha is not compared. Old (0.5, 0.5, 0.5) matches (0.505, 0.5, 0.495)
						// but not (0.52, 0.5, 0.5).
						Color voxelColor = maybeVoxel.Value.Color;

						// check with tolerance
						if (Mathf.Abs(voxelColor.r - oldColor.r) < 0.01f &&
							Mathf.Abs(voxelColor.g - oldColor.g) < 0.01f &&
							Mathf.Abs(voxelColor.b - oldColor.b) < 0.01f)
						{
							frame.SetVoxelAtArrayPosition(x, y, z, newVoxel);

							modified = true;
						}
					}
				}
			}
		}

		if (modified)
		{
			frame.UpdateAllChunks();
		}

	}
}
