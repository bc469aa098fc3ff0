/*
 * Records every active voxel of a PicaVoxel volume, clears the volume, then writes the voxels back
 * in recorded order, one batch at a time. Two cursors index the recorded list. ClaimVoxelsToSpawn
 * advances the claim cursor that GetUnclaimedSpawnTarget reads. SpawnVoxels advances the spawn
 * cursor. This lets a batch be reserved and aimed at before it appears.
 * HideVolumeAndSetupSpawnData must run first, because it builds the list the other methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PicaVoxel;
using UnityEngine;

public class VoxelVolumeConstructor : MonoBehaviour
{
    private Frame _currentFrame;
    private List<VoxelAtPosition> _originalVoxelsAtPositions;
    private int _spawnIndex;
    private int _reservedSpawnIndex;

    public void HideVolumeAndSetupSpawnData()
    {
        _spawnIndex = 0;
        _reservedSpawnIndex = 0;

        Volume volume = GetComponent<Volume>();
       
        _currentFrame = volume.GetCurrentFrame();

        _originalVoxelsAtPositions = new List<VoxelAtPosition>();

        for (int y = 0; y < _currentFrame.YSize; y++)
        {
            for (int x = 0; x < _currentFrame.XSize; x++)
            {
                for (int z = 0; z < _currentFrame.ZSize; z++)
                {
                    // Flat index is x + XSize*(y + YSize*z). With sizes 4 and 3, point (1,2,1)
                    // maps to 1 + 4*(2+3) = 21.
                    Voxel voxel = _currentFrame.Voxels[x + volume.XSize*(y + volume.YSize*z)];
                    if (voxel.Active)
                    {
                        VoxelAtPosition vap = new VoxelAtPosition();
                        vap.Voxel = voxel;
                        vap.ArrayPosition = new PicaVoxelPoint(x, y, z);
                        vap.OriginalGlobalWorldPosition = _currentFrame.GetVoxelWorldPosition(x, y, z);
                        // Stored in this constructor's local space so spawn targets computed later
                        // follow the volume if it moves.
                        vap.LocalWorldPosition = transform.InverseTransformPoint(vap.OriginalGlobalWorldPosition);
                        
                        _originalVoxelsAtPositions.Add(vap);
                    }

                }
            }
        }

        _originalVoxelsAtPositions.Sort(VoxelAtPosition.CompareWorldYAsc);

        // Replaces the frame's voxels with a fresh array of the same total size and rebuilds all
        // chunks. The recorded voxels come back only through SpawnVoxels.
        _currentFrame.Voxels = new Voxel[volume.XSize*volume.YSize*volume.ZSize];
        volume.UpdateAllChunks();
    }

    public void ClaimVoxelsToSpawn(int numVoxels)
    {
        _reservedSpawnIndex += numVoxels;
    }

    public void SpawnVoxels(int numVoxels)
    {
        for (int i = 0; i < numVoxels; i++)
        {
            // Reads from the spawn cursor, not the claim cursor, so the voxels placed are always
            // the next ones in list order, whichever caller spawns them.
            int spawnIndex = _spawnIndex + i;

            if (spawnIndex < _originalVoxelsAtPositions.Count)
            {
                Voxel voxel = _originalVoxelsAtPositions[spawnIndex].Voxel;
                PicaVoxelPoint arrayPosition = _originalVoxelsAtPositions[spawnIndex].ArrayPosition;
                _currentFrame.SetVoxelAtArrayPosition(arrayPosition, voxel);
                _currentFrame.SetChunkAtVoxelPositionDirty(arrayPosition.X, arrayPosition.Y, arrayPosition.Z);
            }
        }
        // Advances by the full count even past the end of the list. HasUnspawnedVoxels compares
        // with <, so it stays false once the end is passed.
        _spawnIndex += numVoxels;
    }

    public bool HasUnclaimedVoxels()
    {
        return _reservedSpawnIndex < _originalVoxelsAtPositions.Count;
    }

    public bool HasUnspawnedVoxels()
    {
        return _spawnIndex < _originalVoxelsAtPositions.Count;
    }

    public Vector3 GetUnclaimedSpawnTarget(int numVoxels)
    {
        // Averages the local positions of the next numVoxels unclaimed voxels and converts the
        // result to world space. Call this before ClaimVoxelsToSpawn for the same batch. With 10
        // voxels in batches of 4, the third target averages only entries 8 and 9.
        Vector3 localSpawnTargetSum = Vector3.zero;
        int numAdded = 0;

        for (int i = 0; i < numVoxels; i++)
        {
            int claimIndex = _reservedSpawnIndex + i;

            if (claimIndex < _originalVoxelsAtPositions.Count)
            {
                localSpawnTargetSum += _originalVoxelsAtPositions[claimIndex].LocalWorldPosition;
                numAdded++;
            }
        }

        return transform.TransformPoint(localSpawnTargetSum/numAdded);
    }

    public int GetNumVoxelsToSpawn()
    {
        // Returns the total recorded count, not the number still waiting to spawn.
        return _originalVoxelsAtPositions.Count;
    }
}
