/*
 * Records which voxel array indices join a body part to the rest of the model, and whether the
 * part has been severed. ContainsAnyPoint tests whether a group of voxel points touches any of
 * those indices. AreAllConnenctionPointsDestroyed tests whether every joint voxel is gone.
 */
using System;
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

[Serializable]
public class BodyPartConnection
{
    public MechBodyPart BodyPart;
    public List<int> ConnectionArrayPositions;

    private bool _hasBeenSevered;
    private Dictionary<int, bool> _positionDictionary;

    public bool HasBeenSevered()
    {
        return _hasBeenSevered;
    }

    public void MarkSevered()
    {
        _hasBeenSevered = true;
    }

    public bool ContainsAnyPoint(List<PicaVoxelPoint> connectedGroup, Frame currentFrame)
    {
        // The lookup set is built once, on first use, from ConnectionArrayPositions, so later
        // changes to that list are not seen here.
        if (_positionDictionary == null)
        {
            _positionDictionary = new Dictionary<int, bool>();
            for (int i = 0; i < ConnectionArrayPositions.Count; i++)
            {
                _positionDictionary[ConnectionArrayPositions[i]] = true;
            }
        }
        for (int i = 0; i < connectedGroup.Count; i++)
        {
            int currentArrayPos = currentFrame.GetArrayIndex(connectedGroup[i]);
            if (_positionDictionary.ContainsKey(currentArrayPos))
            {
                return true;
            }
        }
        return false;
    }

    public bool AreAllConnenctionPointsDestroyed(Frame currentFrame)
    {
        for (int i = 0; i < ConnectionArrayPositions.Count; i++)
        {
            Voxel currentVoxel = currentFrame.Voxels[ConnectionArrayPositions[i]];
            // A joint voxel counts as destroyed when it is inactive or its Value is 1, and any
            // other active voxel keeps the connection. An empty list returns true.
            if (currentVoxel.Active && currentVoxel.Value != 1)
            {
                return false;
            }
        }
        return true;
    }
}
