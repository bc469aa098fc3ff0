/*
 * Turns blade sweeps and stabs into voxel damage on one PicaVoxel volume, and splits the volume
 * when a hit leaves pieces disconnected. TryCutVolume and TryStabVolume mark each hit voxel with
 * the hit colour and Value 1, and queue it for deactivation in Update. They then pass the hit
 * points to DisconnectSegmentsAfterCut. That method groups the surviving voxels into islands and
 * decides which islands break off into severed volumes, together with any child body parts
 * attached to them. Parts form a tree: each part keeps the flat voxel indices touching its parent
 * and, per child, its own voxel indices touching that child, and these seam lists drive both the
 * island decisions and the severing of children. The owning Character is told which parts were
 * lost.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using System.Collections.Generic;
using PicaVoxel;

public class MechBodyPart : MonoBehaviour
{
    public MechBodyPartType PartType;
    /// <summary>
    /// Raised first in DisconnectSegmentsAfterCut with the attack id and impact direction, before
    /// any island analysis or severing happens.
    /// </summary>
    public event Action<int,Vector3> BodyPartDamaged;

    [SerializeField]
    private Dictionary<int, PicaVoxelPoint> _voxelsToDestroy;

    [SerializeField]
    private float _timeToDestroyVoxels = -1f;

    // voxel stuff
    private Volume _volume;
    /// <summary>
    /// When set, populateBodyPartConnectionLists uses this as the parent volume instead of
    /// searching the transform hierarchy.
    /// </summary>
    public Volume ConnectedParentOverride;

    /// <summary>
    /// Filled in by addParentConnectionIfPresent when a touching parent voxel is found;
    /// SeverConnectionWithParent expects it to be set.
    /// </summary>
    public MechBodyPart ParentBodyPart;
    public List<BodyPartConnection> _childConnections;      // list of bodyparts connected eg. for Legs it would be list of thighs
    /// <summary>
    /// Holds flat indices into this part's frame, as returned by GetArrayIndex, not coordinates;
    /// when the list is empty, no island can count as parent-connected.
    /// </summary>
    public List<int> _parentConnectionArrayPositions;       // list of voxel connections between own voxels and its parent bodypart

    public bool CanBeDamaged = true;
    public bool CanBeDamagedByEnvironment = true;

    void Awake()
    {
        // Created in Awake so that HasDestroyedVoxel and DestroyVoxelAfterWait work even if a hit
        // arrives before Start.
        _voxelsToDestroy = new Dictionary<int, PicaVoxelPoint>();
        _volume = GetComponent<Volume>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Debug view only: paints child-seam voxels red and parent-seam voxels green, overwriting
        // their real colour and state in the frame.
        if (Singleton<DebugManager>.Instance.ShowBodyPartSeams)
        {
            Frame frame = GetComponent<Volume>().GetCurrentFrame();
            for (int i = 0; i < _childConnections.Count; i++)
            {
                for (int j = 0; j < _childConnections[i].ConnectionArrayPositions.Count; j++)
                {
                    int arrayPosA = _childConnections[i].ConnectionArrayPositions[j];
                    frame.Voxels[arrayPosA] = new Voxel() { State = VoxelState.Active, Color = Color.red };
                }
            }

            for (int i = 0; i < _parentConnectionArrayPositions.Count; i++)
            {
                frame.Voxels[_parentConnectionArrayPositions[i]] = new Voxel() { State = VoxelState.Active, Color = Color.green };
            }

            // The direct array writes above are followed by a chunk update request so that the
            // painted seams are drawn.
            frame.UpdateAllChunksNextFrame();
        }
    }

    public bool HasDestroyedVoxel(PicaVoxelPoint picaVoxelPoint)
    {
        // True only while the voxel is waiting for deactivation; after Update clears the
        // dictionary, the same point reports false again.
        int key = GetDictionaryKey(picaVoxelPoint);
        return _voxelsToDestroy.ContainsKey(key);
    }

    public void DestroyVoxelAfterWait(PicaVoxelPoint picaVoxelPoint)
    {
        int key = GetDictionaryKey(picaVoxelPoint);
        // Writing by key keeps one entry per voxel. The timer is reset on every call, so a steady
        // stream of hits keeps postponing deactivation of all pending voxels until
        // VoxelCutDuration has passed after the last hit.
        _voxelsToDestroy[key] = picaVoxelPoint;
       
        _timeToDestroyVoxels = Time.time + Singleton<AttackManager>.Instance.VoxelCutDuration;
    }

    private int GetDictionaryKey(PicaVoxelPoint picaVoxelPoint)
    {
        // Packs the coordinates into one int: (2, 3, 4) gives 2003004. Keys stay distinct only
        // while Y and Z stay below 1000.
        return picaVoxelPoint.X * 1000000 + picaVoxelPoint.Y * 1000 + picaVoxelPoint.Z;
    }

    /// <summary>
    /// Deactivates all pending voxels in one batch once the timer passes. For example, with a
    /// VoxelCutDuration of 0.2 and a last hit at t = 5.0, they vanish on the first frame after t =
    /// 5.2.
    /// </summary>
    void Update()
    {
        // animate scale by disabling voxels
        if (_voxelsToDestroy.Count > 0 && Time.time > _timeToDestroyVoxels)
        {
            Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();
            foreach (PicaVoxelPoint point in _voxelsToDestroy.Values)
            {
                currentFrame.SetVoxelStateAtArrayPosition(point, VoxelState.InActive);
                // Each changed voxel's chunk is flagged so that its mesh is rebuilt without the
                // voxel.
                currentFrame.SetChunkAtVoxelPositionDirty(point.X, point.Y, point.Z);
            }

            
            // Resetting both values together returns the part to the idle state that the check at
            // the top of Update tests for.
            _timeToDestroyVoxels = -1;
            _voxelsToDestroy.Clear();
        }
    }

    /// <summary>
    /// Runs after cut or stab hits. Groups the voxels around the hit points into connected islands
    /// and decides for each island whether it stays on this part or breaks off into a separate
    /// volume. Then severs child connections whose seam voxels are all gone, and reports every lost
    /// body part to the owning Character.
    /// </summary>
    public void DisconnectSegmentsAfterCut(List<PicaVoxelPoint> pointsCut, int attackID, Vector3 impactDirection, bool knockbackOnImpact = true)
    {
        // Collects the child parts lost in this call, both those carried off with chunks and those
        // severed at their seam.
        List<MechBodyPart> newDestroyedBodyParts = new List<MechBodyPart>();


        if (BodyPartDamaged != null)
        {
            BodyPartDamaged(attackID,impactDirection);
        }

        Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();

        VoxelIslandDetector islandDetector = new VoxelIslandDetector();
        islandDetector.Setup(currentFrame);
        islandDetector.PopulateConnectedGroupsAround(pointsCut);

       

        
        List<List<PicaVoxelPoint>> connectedGroups = islandDetector.GetConnectedGroups();

        List<BodyPartVoxelGroup> partGroups = new List<BodyPartVoxelGroup>();

        for (int i = 0; i < connectedGroups.Count; i++)
        {
            BodyPartVoxelGroup newGroup = new BodyPartVoxelGroup();
            newGroup.Positions = connectedGroups[i];
            // An island counts as parent-attached if any of its voxels is in
            // _parentConnectionArrayPositions.
            newGroup.HasParentConnection = ContainsParentConnection(newGroup.Positions);
            newGroup.ChildPartsInGroup = new List<MechBodyPart>();
            for (int j = 0; j < _childConnections.Count; j++)
            {
                // Each child is tested independently against every island, so one child can be
                // listed in several islands.
                if (_childConnections[j].ContainsAnyPoint(newGroup.Positions,currentFrame))
                {
                    newGroup.ChildPartsInGroup.Add(_childConnections[j].BodyPart);
                }
            }

            partGroups.Add(newGroup);
        }

        // remove child parts that are attached to other groups with parent connections
        for (int i = 0; i < partGroups.Count; i++)
        {
            // Pruning pass: a child already held by a parent-attached island is dropped from every
            // detached island, so it stays with this part instead of leaving with a chunk. For
            // example, with island A parent-attached holding the arm and island B detached holding
            // the arm and the hand, B is left with only the hand.
            if (!partGroups[i].HasParentConnection && partGroups[i].ChildPartsInGroup.Count > 0)
            {
                List<MechBodyPart> childPartMatchesToRemove = new List<MechBodyPart>();
                for (int j = 0; j < partGroups[i].ChildPartsInGroup.Count; j++)
                {
                    MechBodyPart childPart = partGroups[i].ChildPartsInGroup[j];
                    for (int k = 0; k < partGroups.Count; k++)
                    {
                        if (i == k) continue;

                        if (partGroups[k].HasParentConnection && partGroups[k].ChildPartsInGroup.Contains(childPart))
                        {
                            // there is another group with a parent connection containing the child part of this group, lets remove it
                            childPartMatchesToRemove.Add(childPart);
                            break;
                        }
                    }

                }

                // Removal happens after the inner scan so that ChildPartsInGroup is not changed
                // while it is being iterated.
                for (int j = 0; j < childPartMatchesToRemove.Count; j++)
                {
                    partGroups[i].ChildPartsInGroup.Remove(childPartMatchesToRemove[j]);
                }
            }
        }


        // look for groups without a connection to the parent or children and remove them from this collection
        for (int i = 0; i < partGroups.Count; i++)
        {
            BodyPartVoxelGroup currentGroup = partGroups[i];

            if (currentGroup.HasParentConnection)
            {
                // this group has a connection to its parent, thus we can stay alive
                continue;
            }

            // we have detached from the parent, loking for connection with someone else
            if (ParentBodyPart != null && ParentBodyPart.HasConnectionToChildBodyPart(this) && partGroups.Count == 1)
            {
                // this is the only remaining group, and has a connection to the parent body part
                CreateFreeChunkFromGroup(currentGroup, newDestroyedBodyParts, impactDirection);

            }else if (currentGroup.ChildPartsInGroup.Count == 0)
            {
                // this group has no connection to any child body parts, or parent (checked above), lets remove it from this body part. 
                bool otherGroupHasConnections = false;
                for (int j = 0; j < partGroups.Count; j++)
                {
                    if (partGroups[j] != currentGroup)
                    {
                        if (partGroups[j].HasParentConnection || partGroups[j].ChildPartsInGroup.Count > 0)
                        {
                            otherGroupHasConnections = true;
                        }
                    }
                }

                // If no other island has any connection, the first island (i == 0) stays and every
                // later one breaks off; three loose islands keep island 0 and spawn chunks for
                // islands 1 and 2. If any other island still has a connection, this island always
                // breaks off.
                if (otherGroupHasConnections || i > 0)
                {
                    CreateFreeChunkFromGroup(currentGroup, newDestroyedBodyParts, impactDirection);
                }

            }
            else
            {
                // this group has connection with child body parts, and no connection with parent body parts
                // check other groups to see if any of them have a connection to a parent body part. 
                // if one of them does have a parent body part
                //      remove this group from own body parts and create new volume object
                bool isCutOff = false;
                // Any parent-attached island elsewhere turns this child-holding island into a
                // chunk, and its children go with it.
                for (int j = 0; j < partGroups.Count; j++)
                {
                    if (partGroups[j] != currentGroup)
                    {
                        if (partGroups[j].HasParentConnection )
                        {
                            CreateFreeChunkFromGroup(currentGroup, newDestroyedBodyParts, impactDirection);
                            isCutOff = true;
                            break;
                        }
                    }
                }

                bool otherGroupsWithoutChildConnectionFound = false;
                for (int j = 0; j < partGroups.Count; j++)
                {
                    if (partGroups[j] != currentGroup)
                    {
                        if (partGroups[j].ChildPartsInGroup.Count == 0)
                        {
                            otherGroupsWithoutChildConnectionFound = true;
                        }
                    }
                }

                if (otherGroupsWithoutChildConnectionFound || isCutOff)
                {
                    // ignore: already cut off, or don't cut off child parts in favor of a parent child connection
                    continue; 
                }

                //  -if none of them are lacking body part connection: only keep biggest group of the two removing the other being since we may have separated chest from left and right arm for example
                for (int j = 0; j < partGroups.Count; j++)
                {
                    if (partGroups[j] != currentGroup)
                    {
                        // check if current voxel group has less number of voxels than any other group with child parts
                        if (partGroups[j].ChildPartsInGroup.Count != 0 && currentGroup.Positions.Count < partGroups[j].Positions.Count)
                        {
                            CreateFreeChunkFromGroup(currentGroup, newDestroyedBodyParts, impactDirection);    
                            break;
                        }
                    }
                }
            }
        }

        // sever any remaining connections, and remove the components from the voxel parts
        foreach (BodyPartConnection connection in _childConnections)
        {
            // Checked only for connections not already reported severed; detaching through
            // CreateFreeChunkFromGroup marks its children severed via SeverConnectionWithParent. A
            // child whose seam voxels are all inactive or hit-marked is cut loose here, even if no
            // island decision above detached it.
            if (!connection.HasBeenSevered() && connection.AreAllConnenctionPointsDestroyed(currentFrame))
            {
                // A plain container with a Rigidbody and a collectable GarbageTarget, placed at
                // this part's position under the level root, receives the severed child and its
                // descendants.
                GameObject severedBodyPartChildren = new GameObject();
                severedBodyPartChildren.name = "SeveredBodyPartChildConnections";
                severedBodyPartChildren.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);

                severedBodyPartChildren.AddComponent<Rigidbody>();
                GarbageTarget garbageTarget = severedBodyPartChildren.AddComponent<GarbageTarget>();
                garbageTarget.State = GarbageState.ReadyToCollect;
                garbageTarget.SortingBodyPartType = connection.BodyPart.PartType;


                severedBodyPartChildren.transform.position = transform.position;

                Transform parent = severedBodyPartChildren.transform;
                List<MechBodyPart> newParts = new List<MechBodyPart>();
                newParts.Add(connection.BodyPart);
                // The child itself is moved and severed, while the returned list holds only its
                // descendants, so both are added below.
                List<MechBodyPart> detachedChildBodyParts = DetachChildBodyParts(parent, newParts);

                // mark detached child bodyparts as destroyed
                newDestroyedBodyParts.Add(connection.BodyPart);
                newDestroyedBodyParts.AddRange(detachedChildBodyParts);
            }
        }

        

        // Only a living owner is notified, and it gets the full list of parts lost in this call,
        // which may be empty.
        Character ownerCharacter = GetComponentInParent<Character>();
        if (ownerCharacter != null && ownerCharacter.IsAlive()) 
            ownerCharacter.OnBodyPartsDamaged(this, newDestroyedBodyParts,impactDirection,attackID,knockbackOnImpact);
    }

    /// <summary>
    /// Copies an island's voxels into a new volume built by SeveredVolumeGenerator, deactivates
    /// them here, and moves the island's child parts and their descendants under the new volume.
    /// Every lost part is appended to addMatchesToBodyPartList.
    /// </summary>
    public void CreateFreeChunkFromGroup(BodyPartVoxelGroup currentGroup, List<MechBodyPart> addMatchesToBodyPartList, Vector3 impactDirection)
    {
        addMatchesToBodyPartList.AddRange(currentGroup.ChildPartsInGroup);
        List<VoxelAtPosition> voxelsToCopy = new List<VoxelAtPosition>();
        Volume volumeComponent = GetComponent<Volume>();
        Frame frame = volumeComponent.GetCurrentFrame();
        List<PicaVoxelPoint> group = currentGroup.Positions;
        for (int i = 0; i < group.Count; i++)
        {
            Voxel? currentVoxel = frame.GetVoxelAtArrayPosition(group[i]);
            Voxel colorVoxel = currentVoxel.Value;
            // Copying colour, state and value keeps hit-marked voxels (Value 1) marked in the
            // severed copy too.
            Voxel voxelCopy = new Voxel();
            voxelCopy.Color = colorVoxel.Color;
            voxelCopy.State = colorVoxel.State;
            voxelCopy.Value = colorVoxel.Value;

            voxelsToCopy.Add(new VoxelAtPosition() { ArrayPosition = group[i], Voxel = voxelCopy });
            // These voxels are switched off at once rather than through the delayed queue, because
            // the copy takes their place.
            frame.SetVoxelStateAtArrayPosition(group[i], VoxelState.InActive);
        }

        Transform copiedVolume = Singleton<SeveredVolumeGenerator>.Instance.CreateVolumeCopy(volumeComponent, voxelsToCopy, impactDirection);
        // The object returned by CreateVolumeCopy is expected to carry a GarbageTarget, which is
        // tagged with this part's type for sorting.
        copiedVolume.GetComponent<GarbageTarget>().SortingBodyPartType = this.PartType;


        if (currentGroup.ChildPartsInGroup.Count > 0)
        {
            // detach child body part and create a copy of this group into the new volume. 
            // remove all those child components and create the chunk. 
            List<MechBodyPart> detachedChildBodyParts =DetachChildBodyParts(copiedVolume, currentGroup.ChildPartsInGroup);

            addMatchesToBodyPartList.AddRange(detachedChildBodyParts);
        }

        // Rebuilds this volume's meshes after the island's voxels have been switched off.
        volumeComponent.CreateChunks();

        Rigidbody ownerRigidBody = transform.GetComponentInParent<Rigidbody>();

        if (ownerRigidBody != null)
        {
            Singleton<DelegateScheduler>.Instance.Schedule(delegate
            {
                if (ownerRigidBody != null)
                {
                }

            }, 0.5f);
        }
    }

    /// <summary>
    /// Moves the given parts, and every part reachable below them through child connections, out of
    /// this part's sibling subtrees and under newParent. Requires transform.parent. Returns only
    /// the descendants, not the given parts.
    /// </summary>
    public List<MechBodyPart> DetachChildBodyParts(Transform newParent, List<MechBodyPart> childPartsToDetach)
    {
        List<MechBodyPart> childrenOfDetachedParts = new List<MechBodyPart>();

        for (int i = 0; i < childPartsToDetach.Count; i++)
        {
            childPartsToDetach[i].addChildrenRecursivelyToList(childrenOfDetachedParts);
        }

        // Only the subtrees of this part's siblings are searched; this part's own transform is
        // skipped.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            Transform sibling = transform.parent.GetChild(i);
            if (sibling != transform)
            {
                moveMatchingChildBodyParts(sibling, newParent, childPartsToDetach, childrenOfDetachedParts);

            }
        }

       
        return childrenOfDetachedParts;
    }

    /// <summary>
    /// Depth-first walk of the connection tree. Every entry of _childConnections is followed, and a
    /// part reachable along two paths is added twice.
    /// </summary>
    private void addChildrenRecursivelyToList(List<MechBodyPart> childList)
    {
        for ( int i = 0; i < _childConnections.Count; i++)
        {
            childList.Add(_childConnections[i].BodyPart);
            _childConnections[i].BodyPart.addChildrenRecursivelyToList(childList);
        }
    }

    /// <summary>
    /// Recursively moves matching body parts under addToParent. A matching part keeps its world
    /// pose and then acts as the new parent for its own children. A transform without MechBodyPart
    /// but with a matching descendant is replaced by an empty container. A body part in neither
    /// list stays in place with its whole subtree.
    /// </summary>
    private void moveMatchingChildBodyParts(Transform targetTransform, Transform addToParent, List<MechBodyPart> childPartsToDetach, List<MechBodyPart> childrenOfDetachedParts)
    {
        Transform newParent = null;
        MechBodyPart bodyPartComp = targetTransform.GetComponent<MechBodyPart>();
        if (bodyPartComp != null)
        {
            bool isInListToDetach = childPartsToDetach.Contains(bodyPartComp);

            bool isChildOfDetachedPart = childrenOfDetachedParts.Contains(bodyPartComp);

            if (isInListToDetach || isChildOfDetachedPart)
            {
                // Passing true keeps the part at its current world position and rotation when it
                // changes parent.
                targetTransform.SetParent(addToParent, true);
                newParent = targetTransform;

                Volume volumeComp = bodyPartComp.GetComponent<Volume>();

                volumeComp.CollisionTrigger = false;
                // Collisions become solid convex mesh colliders, the only mesh collider kind Unity
                // supports on a non-kinematic Rigidbody such as the severed containers.
                volumeComp.ChangeCollisionMode(CollisionMode.MeshColliderConvex);

                if (isInListToDetach)
                {
                    // Only directly listed parts are severed from their parent; their descendants
                    // keep their connection to the listed part, which travels with them.
                    bodyPartComp.SeverConnectionWithParent();
                }
            }

               
        }else if (childrenContainBodyPart(targetTransform,childPartsToDetach,childrenOfDetachedParts))
        {  // create a container that isn't a volume (no collisions)
            GameObject container = new GameObject();
            container.transform.SetParent(addToParent, false);
            newParent = container.transform;
        }



            if (newParent != null)
        {
            // Children are copied into a list first, because the recursive SetParent calls remove
            // them from targetTransform and would shift the indices.
            List<Transform> sourceChildren = new List<Transform>();
            for (int i = 0; i < targetTransform.childCount; i++)
            {
                sourceChildren.Add(targetTransform.GetChild(i));
            }

            for (int i = 0; i < sourceChildren.Count; i++)
            {
                moveMatchingChildBodyParts(sourceChildren[i], newParent, childPartsToDetach, childrenOfDetachedParts);
            }
        }
    }

    public void SeverConnectionWithParent()
    {
        // Requires ParentBodyPart and reports this part to it so that the matching connection
        // entry gets marked.
        ParentBodyPart.MarkChildConnectionSevered(this);
    }

    public bool HasConnectionToChildBodyPart(MechBodyPart childBodyPart)
    {
        // Uses the first entry for the child; returns false if there is no entry or if that entry
        // reports severed.
        for( int i = 0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                return !_childConnections[i].HasBeenSevered();
            }
        }

        return false;
    }

    public void MarkChildConnectionSevered(MechBodyPart childBodyPart)
    {
        for (int i =0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                _childConnections[i].MarkSevered();
                return;
            }
        }
    }

    /// <summary>
    /// Depth-first; true if the transform itself or any of its descendants carries a MechBodyPart
    /// from either list.
    /// </summary>
    private bool childrenContainBodyPart(Transform targetTransform, List<MechBodyPart> bodyPartsToCheck1, List<MechBodyPart> bodyPartsToCheck2)
    {
        MechBodyPart bodyPartComp = targetTransform.GetComponent<MechBodyPart>();
        if (bodyPartComp != null)
        {
            if (bodyPartsToCheck1.Contains(bodyPartComp) || bodyPartsToCheck2.Contains(bodyPartComp))
            {
                return true;
            }
        }

        for (int i = 0; i < targetTransform.childCount; i++)
        {
            if (childrenContainBodyPart(targetTransform.GetChild(i), bodyPartsToCheck1, bodyPartsToCheck2))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Turns each point into a flat index and looks it up in the parent seam list; the cost is
    /// linear in both lists.
    /// </summary>
    public bool ContainsParentConnection(List<PicaVoxelPoint> arrayPositions)
    {
        Frame currentFrame = GetComponent<Volume>().GetCurrentFrame();

        for (int i = 0; i < arrayPositions.Count; i++)
        {
            int arrayIndex = currentFrame.GetArrayIndex(arrayPositions[i]);
            if (_parentConnectionArrayPositions.Contains(arrayIndex))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks at this part's siblings, not its own children. GetComponentInChildren also checks the
    /// sibling itself and skips inactive objects.
    /// </summary>
    public bool HasBodyPartsInChildren()
    {
        for ( int i = 0; i < transform.parent.childCount; i++)
        {
            Transform sibling = transform.parent.GetChild(i);
            if (sibling != transform)
            {
                if (sibling.GetComponentInChildren<MechBodyPart>() != null)
                {
                    // this body part has siblings with child body parts
                    return true; 
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True only if there is at least one connection and every seam voxel is inactive or hit-marked
    /// (Value 1); a part with no children gives false.
    /// </summary>
    public bool AreAllChildConnectionsDestroyed()
    {
        if (_childConnections.Count == 0) return false;

        Frame currentgFrame = GetComponent<Volume>().GetCurrentFrame();
        for (int i = 0; i < _childConnections.Count; i++)
        {
            for (int j = 0; j < _childConnections[i].ConnectionArrayPositions.Count; j++)
            {
                int arrayPosA = _childConnections[i].ConnectionArrayPositions[j];
                Voxel voxelA = currentgFrame.Voxels[arrayPosA];
                if (voxelA.Active && voxelA.Value != 1)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Sweeps a blade between two edge points from their previous positions to their new ones. It
    /// samples a grid of points every 0.03 world units and marks each active, unhit voxel it
    /// touches. Returns true and runs DisconnectSegmentsAfterCut when at least one voxel was hit.
    /// </summary>
    public bool TryCutVolume(Vector3 lastEdgePosition1, Vector3 lastEdgePosition2, Vector3 newEdgePosition1, Vector3 newEdgePosition2, int attackID, bool KnockbackOnImpact)
    {
        Frame currentFrame = _volume.GetCurrentFrame();

        float resolution = 0.03f;
        Vector3 combinedDelta1 = newEdgePosition1 - lastEdgePosition1;
        Vector3 combinedDelta2 = newEdgePosition2 - lastEdgePosition2;

        // No motion means no cut, and this check also keeps edgeSamples from being zero in the
        // divisions below.
        if (combinedDelta1.magnitude == 0 && combinedDelta2.magnitude == 0)
            return false;

        Vector3 combinedDeltaDirection = (combinedDelta1 + combinedDelta2).normalized;
        float maxDeltaMagnitude = Mathf.Max(combinedDelta1.magnitude, combinedDelta2.magnitude);
        bool hasAnyHits = false;
        List<PicaVoxelPoint> pointsCut = new List<PicaVoxelPoint>();

        // The sample count along the swing follows the edge end that moved furthest: a move of 0.1
        // gives ceil(0.1 / 0.03) = 4, which is five interpolation steps at 0, 0.25, 0.5, 0.75 and
        // 1.
        int edgeSamples = Mathf.CeilToInt(maxDeltaMagnitude / resolution);
        for (int i = 0; i <= edgeSamples; i++)
        {
            Vector3 edgePosition1 = lastEdgePosition1 + combinedDelta1 * (i / (float)edgeSamples);
            Vector3 edgePosition2 = lastEdgePosition2 + combinedDelta2 * (i / (float)edgeSamples);
            Vector3 combinedEdgeDelta = edgePosition2 - edgePosition1;

            Vector3 volumeCenterWorldPosition = currentFrame.GetVoxelWorldPosition(currentFrame.XSize / 2, currentFrame.YSize / 2,
                currentFrame.ZSize / 2);

            // Each interpolated edge is sampled along its length at the same spacing; a blade 0.29
            // long gives ceil(9.67) = 10 steps, which is 11 points.
            int deltaSamples = Mathf.CeilToInt(combinedEdgeDelta.magnitude / resolution);
            for (int j = 0; j <= deltaSamples; j++)
            {
                Vector3 samplePosition = edgePosition1 + combinedEdgeDelta * (j / (float)deltaSamples);

                Voxel? worldVoxel = currentFrame.GetVoxelAtWorldPosition(samplePosition);
                if (worldVoxel.HasValue)
                {
                    if (worldVoxel.Value.Active)
                    {
                        if (worldVoxel.Value.Value != 1)
                        {
                            // DAMAGE!
                            // eliminate Voxel
                            PicaVoxelPoint voxelArrayPos = currentFrame.GetVoxelArrayPosition(samplePosition);
                            if (HasDestroyedVoxel(voxelArrayPos)) continue; // voxel was already destroyed by another sample
                            DestroyVoxelAfterWait(voxelArrayPos);



                            // Fragments fly outward from the volume centre, bent toward the swing
                            // direction.
                            Vector3 impactDirection = (samplePosition - volumeCenterWorldPosition).normalized + combinedDeltaDirection;


                            Voxel fragmentVoxel = new Voxel();
                            fragmentVoxel.Color = worldVoxel.Value.Color;
                            fragmentVoxel.State = VoxelState.Active;

                            VoxelParticleSystem.Instance.SpawnSingle(samplePosition, fragmentVoxel, _volume.VoxelSize * 0.75f, 1 * impactDirection);
                            VoxelParticleSystem.Instance.SpawnSingle(samplePosition, fragmentVoxel, _volume.VoxelSize * 0.75f, 3 * combinedDeltaDirection + 1f * impactDirection);
                            pointsCut.Add(voxelArrayPos);
                            // Hit voxels stay visible in the hit colour with Value 1 until Update
                            // deactivates them. Value 1 makes later samples, cuts and seam checks
                            // treat them as gone.
                            currentFrame.SetVoxelAtArrayPosition(voxelArrayPos, new Voxel() { Color = Singleton<AttackManager>.Instance.HitColor, State = VoxelState.Active, Value = 1 });
                            hasAnyHits = true;
                        }
                    }
                }
            }
        }

        if (hasAnyHits)
        {
            DisconnectSegmentsAfterCut(pointsCut, attackID, combinedDeltaDirection, KnockbackOnImpact);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves a point from lastPosition to newPosition in 0.03 steps, stops at the first active,
    /// unhit voxel and destroys a cube of cells around it. A voxelDestructionRadius of r covers
    /// (2r+1)^3 cells: r = 1 gives 27, and r = 0 gives only the hit voxel. When something was hit,
    /// DisconnectSegmentsAfterCut runs with knockback left at its default of true.
    /// </summary>
    public bool TryStabVolume(Vector3 lastPosition, Vector3 newPosition, int attackID, int voxelDestructionRadius)
    {
        Frame currentFrame = _volume.GetCurrentFrame();

        float resolution = 0.03f;
        Vector3 combinedDelta = newPosition - lastPosition;

        Vector3 combinedDeltaDirection = combinedDelta.normalized;
        bool hasAnyHits = false;
        List<PicaVoxelPoint> pointsCut = new List<PicaVoxelPoint>();


        // Max(1, ...) keeps at least one step, so the division below is defined even when there is
        // no movement.
        int edgeSamples = Mathf.Max(1, Mathf.CeilToInt(combinedDelta.magnitude / resolution));
        for (int i = 0; i <= edgeSamples; i++)
        {
            Vector3 samplePosition = lastPosition + combinedDelta * (i / (float)edgeSamples);

            
            Vector3 volumeCenterWorldPosition = currentFrame.GetVoxelWorldPosition(currentFrame.XSize / 2, currentFrame.YSize / 2,
                currentFrame.ZSize / 2);

            Voxel? worldVoxel = currentFrame.GetVoxelAtWorldPosition(samplePosition);
            if (worldVoxel.HasValue)
            {
                if (worldVoxel.Value.Active)
                {
                    if (worldVoxel.Value.Value != 1)
                    {
                        // DAMAGE!

                        PicaVoxelPoint voxelArrayPos = currentFrame.GetVoxelArrayPosition(samplePosition);
                        // A sample that lands on an already pending voxel is skipped, and the walk
                        // moves on to the next sample.
                        if (HasDestroyedVoxel(voxelArrayPos)) continue; // voxel was already destroyed by another sample

                        hasAnyHits = true;
                        // damage around voxel
                        for (int k = -voxelDestructionRadius; k <= voxelDestructionRadius; k++)
                        {
                            for (int l = -voxelDestructionRadius; l <= voxelDestructionRadius; l++)
                            {
                                for (int m = -voxelDestructionRadius; m <= voxelDestructionRadius; m++)
                                {
                                    tryDestroyVoxel(currentFrame, voxelArrayPos.X + k, voxelArrayPos.Y + l, voxelArrayPos.Z + m, volumeCenterWorldPosition, combinedDeltaDirection, pointsCut);
                                }
                            }
                        }

                        // Only the first hit voxel along the stab makes a crater.
                        break;
                    }
                }
            }

        }



        

        if (hasAnyHits)
        {
            DisconnectSegmentsAfterCut(pointsCut,attackID, combinedDeltaDirection);
            return true;
        }

        return false;
        
    }

    /// <summary>
    /// Used for each crater cell. Cells with no voxel, inactive cells, hit-marked cells and already
    /// pending cells are skipped. Any other cell is queued, spawns one fragment pushed outward from
    /// the volume centre, and is marked with the hit colour and Value 1.
    /// </summary>
    private void tryDestroyVoxel(Frame currentFrame, int x, int y, int z, Vector3 volumeWorldCenter, Vector3 impactDirection, List<PicaVoxelPoint> pointsCut)
    {
        Voxel? worldVoxel = currentFrame.GetVoxelAtArrayPosition(x, y, z);
        if (worldVoxel.HasValue)
        {
            if (worldVoxel.Value.Active)
            {
                if (worldVoxel.Value.Value != 1)
                {
                    PicaVoxelPoint voxelArrayPos = new PicaVoxelPoint(x, y, z);
                    if (HasDestroyedVoxel(voxelArrayPos)) return; // voxel was already destroyed by another sample
                    DestroyVoxelAfterWait(voxelArrayPos);

                    Voxel fragmentVoxel = new Voxel();
                    fragmentVoxel.Color = worldVoxel.Value.Color;
                    fragmentVoxel.State = VoxelState.Active;

                    Vector3 voxelWorldPos = currentFrame.GetVoxelWorldPosition(x, y, z);
                    Vector3 pointImpactDirection = (voxelWorldPos - volumeWorldCenter).normalized + impactDirection;

                    VoxelParticleSystem.Instance.SpawnSingle(voxelWorldPos, fragmentVoxel, _volume.VoxelSize, 3f * pointImpactDirection);

                    pointsCut.Add(voxelArrayPos);
                    currentFrame.SetVoxelAtArrayPosition(voxelArrayPos, new Voxel() { Color = Singleton<AttackManager>.Instance.HitColor, State = VoxelState.Active, Value = 1 });
                }
            }
        }
    }

    public Character GetOwner()
    {
        // GetComponentInParent checks this object first and then its ancestors, so the Character
        // may sit on any of them.
        return GetComponentInParent<Character>();
    }

    /// <summary>
    /// Builds this part's seam with its parent. It clears the parent seam list and finds the parent
    /// volume, using the override first and a hierarchy search otherwise. It then tests all six
    /// face neighbours of every active voxel against that volume. This also fills the parent's
    /// child connection for this part and sets ParentBodyPart. With no parent volume found, the
    /// list stays empty.
    /// </summary>
    private void populateBodyPartConnectionLists()
    {
        _parentConnectionArrayPositions = new List<int>();
        
        Volume ourVolume = GetComponent<Volume>();
        Frame ourFrame = GetComponent<Volume>().GetCurrentFrame();
        MechBodyPart ourBodyPart = ourVolume.GetComponent<MechBodyPart>();
        Volume parentVolume;

        if (ConnectedParentOverride != null)
        {
            parentVolume = ConnectedParentOverride;
        }else
        {
            // find parent
            parentVolume = findParentVolume(transform.parent, transform);
        }
     


        if (parentVolume == null)
        {
            // we don't have parent.
            return;
        }

        // check if any of our voxels are adjacent to the parent voxels, add those to our _parentConnection voxel hashset and ignore them in loops
        Frame parentFrame = parentVolume.GetCurrentFrame();
        MechBodyPart parentBodyPart = parentVolume.GetComponent<MechBodyPart>();

        for (int x = 0; x < ourFrame.XSize; x++)
        {
            for (int y = 0; y < ourFrame.YSize; y++)
            {
                for (int z = 0; z < ourFrame.ZSize; z++)
                {
                    Voxel? voxelNullable = ourFrame.GetVoxelAtArrayPosition(x, y, z);
                    if (voxelNullable.HasValue)
                    {
                        if (voxelNullable.Value.Active)
                        {
                            // we're active, check other volume if adjacent voxels are not empty
                            addParentConnectionIfPresent(x, y, z, ourFrame, ourBodyPart,parentFrame,parentBodyPart, 1, 0, 0);
                            addParentConnectionIfPresent(x, y, z, ourFrame, ourBodyPart, parentFrame, parentBodyPart, -1, 0, 0);

                            addParentConnectionIfPresent(x, y, z, ourFrame, ourBodyPart, parentFrame, parentBodyPart, 0, 1, 0);
                            addParentConnectionIfPresent(x, y, z, ourFrame, ourBodyPart, parentFrame, parentBodyPart, 0, -1, 0);

                            addParentConnectionIfPresent(x, y, z, ourFrame, ourBodyPart, parentFrame, parentBodyPart, 0, 0, 1);
                            addParentConnectionIfPresent(x, y, z, ourFrame, ourBodyPart, parentFrame, parentBodyPart, 0, 0, -1);
                        }
                    }
                }
            }
        }

        // Logs the seam size; zero means that no touching parent voxel passed the distance check.
        print(gameObject.name + " " + transform.parent.gameObject.name + " ||| parent connections: " + _parentConnectionArrayPositions.Count);
    }

    /// <summary>
    /// Checks one face neighbour of our voxel, in world space, against the parent frame. If an
    /// active parent voxel is there and close enough, it records the seam on both sides.
    /// </summary>
    private void addParentConnectionIfPresent(int ourX,int ourY,int ourZ, Frame ourFrame, MechBodyPart ourBodyPart, Frame parentFrame,MechBodyPart parentBodyPart, int offsetX, int offsetY, int offsetZ)
    {
        Vector3 worldVoxelPos = ourFrame.GetVoxelWorldPosition(ourX + offsetX, ourY + offsetY, ourZ + offsetZ);
        Voxel? voxelNullable = parentFrame.GetVoxelAtWorldPosition(worldVoxelPos);
        if (voxelNullable.HasValue)
        {
            if (voxelNullable.Value.Active)
            {
                //check distance, walls can be well apart in z afis because of wrong offset.
                PicaVoxelPoint arrayPosWorldVoxelPos = parentFrame.GetVoxelArrayPosition(worldVoxelPos);
                Vector3 positionDifference = parentFrame.GetVoxelWorldPosition(arrayPosWorldVoxelPos.X,
                    arrayPosWorldVoxelPos.Y,
                    arrayPosWorldVoxelPos.Z) - ourFrame.GetVoxelWorldPosition(ourX, ourY, ourZ);
                float difference = positionDifference.magnitude;
                // Rejects matches more than 1.25 parent voxel sizes away. With a VoxelSize of 0.1
                // the threshold is 0.125, so a voxel 0.1 away passes and one 0.2 away does not.
                if (difference > 1.25f * parentFrame.ParentVolume.VoxelSize)
                {
                    return;
                }


                int ourArrayPosition = ourFrame.GetArrayIndex(ourX, ourY, ourZ);

                ourBodyPart.ParentBodyPart = parentBodyPart;
                // Several neighbours of one voxel can match, so its index is added only once.
                if (!_parentConnectionArrayPositions.Contains(ourArrayPosition))
                {
                    _parentConnectionArrayPositions.Add(ourArrayPosition);
                }

                // The parent records its own flat index for the touching voxel, so each child seam
                // is stored in the parent's frame.
                int parentArrayPosition = parentFrame.GetArrayIndex(parentFrame.GetVoxelArrayPosition(worldVoxelPos));
                parentBodyPart.AddChildConnection(parentArrayPosition, ourBodyPart);

                
                
            }
        }

    }

    /// <summary>
    /// Finds or creates the connection entry for the child and adds the index only once;
    /// _childConnections must already exist.
    /// </summary>
    public void AddChildConnection(int arrayIndex, MechBodyPart childBodyPart)
    {
        BodyPartConnection connection = null;
        for ( int i =0; i < _childConnections.Count; i++)
        {
            if (_childConnections[i].BodyPart == childBodyPart)
            {
                connection = _childConnections[i];
                break;
            }
        }

        if (connection == null)
        {
            connection = new BodyPartConnection();
            connection.BodyPart = childBodyPart;
            connection.ConnectionArrayPositions = new List<int>();
            _childConnections.Add(connection);

        }

        if (!connection.ConnectionArrayPositions.Contains(arrayIndex))
        {
            connection.ConnectionArrayPositions.Add(arrayIndex);
        }
    }

    /// <summary>
    /// Climbs the hierarchy and returns the first Volume found among the direct children of an
    /// ancestor. Gives null if the climb reaches the root or an ancestor carrying FirstPersonMover
    /// first.
    /// </summary>
    private Volume findParentVolume(Transform parentTransform, Transform originalTransform)
    {
        Volume foundVolume = findVolumeInChildren(parentTransform, originalTransform);

        if (foundVolume != null)
        {
            return foundVolume;
        }

        if (parentTransform.parent != null && parentTransform.parent.GetComponent<FirstPersonMover>() == null)
        {
            // check next parent
            return findParentVolume(parentTransform.parent, originalTransform);
        }

        return null;
    }

    private Volume findVolumeInChildren(Transform transformToSearch, Transform originalTransform)
    {
        // The first call passes this part's own parent, which returns null at once, so this part's
        // siblings are never taken as its parent and the real search starts one level up.
        if (transformToSearch == originalTransform.parent)
        {
            return null;
        }

        // Only direct children are checked, in sibling order, and the first one with a Volume
        // wins; it can be the transform that contains this part.
        for ( int i =0; i < transformToSearch.childCount; i++)
        {
            Transform currentSiblingTransform = transformToSearch.GetChild(i);

            Volume volumeComponent = currentSiblingTransform.GetComponent<Volume>();
            if (volumeComponent != null) {
                // found volume as sibling
                return volumeComponent;
            }

        }

        return null;
    }
}
