/*
 * Finds which solid voxels of a frame still form connected islands after damage.
 * PopulateConnectedGroupsAround flood-fills from the six face neighbors of each damaged position.
 * It maps each solid voxel it visits, by linear index, to its group, and it keeps the distinct
 * groups in a list. When a fill reaches a voxel owned by another group, the two groups are merged.
 * Setup must be called first, and AreAllVoxelsConnected and GetConnectedGroups read the result of
 * the last populate call.
 */
using UnityEngine;
using PicaVoxel;

using System.Collections.Generic;

public class VoxelIslandDetector
{
    public Frame _voxelFrame;
    public Dictionary<int, List<PicaVoxelPoint>> _connectedGroups;
    private List<List<PicaVoxelPoint>> _allGroups;

    public void Setup(Frame frame)
    {
        _voxelFrame = frame;
    }

    public bool AreAllVoxelsConnected()
    {
        // True for zero or one group, so an empty damage list also counts as connected.
        return _allGroups.Count <= 1;
    }

    public List<List<PicaVoxelPoint>> GetConnectedGroups()
    {
        return _allGroups;
    }

    /// <summary>
    /// recursionsLeft bounds the search. The default of -1 only decreases and never reaches 0, so
    /// the fill is unbounded. A value of 3 reaches voxels up to two steps from a damaged position.
    /// </summary>
    public void PopulateConnectedGroupsAround(List<PicaVoxelPoint> damagedVoxelPositions, int recursionsLeft = -1)
    {
        if (_connectedGroups == null)
        {
            _connectedGroups = new Dictionary<int, List<PicaVoxelPoint>>();
            _allGroups = new List<List<PicaVoxelPoint>>();
        }
        else
        {
            _connectedGroups.Clear();
            _allGroups.Clear();
        }
        for (int i = 0; i < damagedVoxelPositions.Count; i++)
        {
            int destroyedX = damagedVoxelPositions[i].X;
            int destroyedY = damagedVoxelPositions[i].Y;
            int destroyedZ = damagedVoxelPositions[i].Z;


            populateConnectedGroupsAround(destroyedX + 1, destroyedY, destroyedZ, recursionsLeft - 1);
            populateConnectedGroupsAround(destroyedX - 1, destroyedY, destroyedZ, recursionsLeft - 1);
            populateConnectedGroupsAround(destroyedX, destroyedY + 1, destroyedZ, recursionsLeft - 1);
            populateConnectedGroupsAround(destroyedX, destroyedY - 1, destroyedZ, recursionsLeft - 1);
            populateConnectedGroupsAround(destroyedX, destroyedY, destroyedZ + 1, recursionsLeft - 1);
            populateConnectedGroupsAround(destroyedX, destroyedY, destroyedZ - 1, recursionsLeft - 1);
        }
    }

    private void populateConnectedGroupsAround(int x, int y, int z, int recursionsLeft, List<PicaVoxelPoint> currentExpandGroup = null)
    {
        if (recursionsLeft == 0
            || x < 0
            || y < 0
            || z < 0
            || x >= _voxelFrame.XSize
            || y >= _voxelFrame.YSize
            || z >= _voxelFrame.ZSize
            )
        {
            return;
        }

        // This linear index is also used to read Voxels. With an XSize of 4 and a YSize of 3, (1,
        // 2, 1) maps to 1 + 4 * (2 + 3 * 1) = 21.
        int hashed = x + _voxelFrame.XSize * (y + _voxelFrame.YSize * z);
        if (_connectedGroups.ContainsKey(hashed))
        {
            // Top-level seeds pass no group, so a seed that an earlier fill already visited just
            // stops here without merging.
            if (currentExpandGroup != null && _connectedGroups[hashed] != currentExpandGroup)
            {
                // need to combine the groups!
                List<PicaVoxelPoint> toRemove = _connectedGroups[hashed];

                // fill in the new map with new 
                for (int i = 0; i < toRemove.Count; i++)
                {
                    int convertToHashed = toRemove[i].X + _voxelFrame.XSize * (toRemove[i].Y + _voxelFrame.YSize * toRemove[i].Z);
                    _connectedGroups[convertToHashed] = currentExpandGroup;
                }
                currentExpandGroup.AddRange(toRemove);
                // Every key of the absorbed group is re-pointed first, so no map entry still
                // refers to the removed list.
                _allGroups.Remove(toRemove);
            }

            // we have either been to this position or already moved this group to another
            return;
        }

        Voxel voxelOnPosition = _voxelFrame.Voxels[hashed];
        if (!voxelOnPosition.Active || voxelOnPosition.Value == 1) // either transparent or empty
        {
            return;
        }

        // A seed that lands on a solid voxel starts a new group; recursive calls always pass the
        // current group along.
        if (currentExpandGroup == null)
        {
            currentExpandGroup = new List<PicaVoxelPoint>();
            _allGroups.Add(currentExpandGroup);
        }

        // mark in the map that we have been here
        _connectedGroups[hashed] = currentExpandGroup;
        currentExpandGroup.Add(new PicaVoxelPoint(x, y, z));


        populateConnectedGroupsAround(x + 1, y, z, recursionsLeft - 1, currentExpandGroup);
        populateConnectedGroupsAround(x - 1, y, z, recursionsLeft - 1, currentExpandGroup);
        populateConnectedGroupsAround(x, y + 1, z, recursionsLeft - 1, currentExpandGroup);
        populateConnectedGroupsAround(x, y - 1, z, recursionsLeft - 1, currentExpandGroup);
        populateConnectedGroupsAround(x, y, z + 1, recursionsLeft - 1, currentExpandGroup);
        populateConnectedGroupsAround(x, y, z - 1, recursionsLeft - 1, currentExpandGroup);
    }


}
