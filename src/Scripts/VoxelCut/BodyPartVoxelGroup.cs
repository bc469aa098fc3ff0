/*
 * Plain data bundle holding a group's voxel positions, whether it links to a parent, and the child
 * body parts inside it.
 */
using System.Collections.Generic;
using PicaVoxel;

public class BodyPartVoxelGroup
{
    public List<PicaVoxelPoint> Positions;
    public bool HasParentConnection;
    public List<MechBodyPart> ChildPartsInGroup;
}
