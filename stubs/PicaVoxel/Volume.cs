// Stand-in for PicaVoxel's Volume (a voxel model: frames of voxel arrays, chunked under each frame). Not PicaVoxel:
// the voxel data and its world positions are real, nothing is meshed or drawn.
// Hierarchy, as PicaVoxel builds it: Volume → Frame (localPosition = -Pivot) → "Chunks" → Chunk.
using System.Collections.Generic;
using UnityEngine;

namespace PicaVoxel
{
    public class Volume : MonoBehaviour
    {
        public int XChunkSize = 16;
        public int YChunkSize = 16;
        public int ZChunkSize = 16;
        public int XSize = 32;
        public int YSize = 32;
        public int ZSize = 32;
        public float VoxelSize = 0.1f;
        public Vector3 Pivot = Vector3.zero;
        public int CurrentFrame = 0;
        public List<Frame> Frames = new List<Frame>();
        public Material Material;
        public bool CollisionTrigger;
        public CollisionMode CollisionMode = CollisionMode.MeshColliderConvex;

        void Awake()
        {
            if (Frames == null || Frames.Count == 0) Frames = new List<Frame>(GetComponentsInChildren<Frame>(true));
            foreach (Frame f in Frames) if (f != null && f.ParentVolume == null) f.ParentVolume = this;
        }

        public Frame GetCurrentFrame() { return Frames[CurrentFrame]; }
        public void UpdateAllChunks() { GetCurrentFrame().UpdateAllChunks(); }
        public void CreateChunks() { foreach (Frame f in Frames) if (f != null) f.CreateChunks(); }

        public void ChangeCollisionMode(CollisionMode mode)
        {
            CollisionMode = mode;
            foreach (Frame f in Frames) if (f != null) f.GenerateMeshColliders();
        }

        // Hides (State = Hidden, so not Active) every active voxel of the current frame whose centre lies within radius
        // (plus half a voxel, in world units) of position and whose Value passes the filter; returns them with their world positions.
        public Batch Explode(Vector3 position, float explosionRadius, int valueFilter, Exploder.ExplodeValueFilterOperation valueFilterOperation)
        {
            Batch batch = new Batch(this);
            Frame frame = GetCurrentFrame();
            if (frame.Voxels == null) return batch;
            float reach = explosionRadius + 0.5f * VoxelSize * Mathf.Abs(frame.transform.lossyScale.x);
            for (int z = 0; z < frame.ZSize; z++)
                for (int y = 0; y < frame.YSize; y++)
                    for (int x = 0; x < frame.XSize; x++)
                    {
                        Voxel v = frame.Voxels[frame.GetArrayIndex(x, y, z)];
                        if (!v.Active || !Exploder.Passes(v.Value, valueFilter, valueFilterOperation)) continue;
                        Vector3 world = frame.GetVoxelWorldPosition(x, y, z);
                        if ((world - position).magnitude > reach) continue;
                        batch.Add(v, x, y, z, world);
                        frame.SetVoxelStateAtArrayPosition(x, y, z, VoxelState.Hidden);
                    }
            return batch;
        }

        // Not PicaVoxel's API: the host's factory for placeholder art. A Volume GameObject named name (under parent, if
        // given) with one Frame of x*y*z voxels, all Active, of the given color and Value 128, Pivot at the block's
        // centre (so the Volume's position is the block's centre), chunks laid out with colliders as collisionMode asks.
        public static Volume CreateBlock(string name, int x, int y, int z, float voxelSize, Color32 color, Transform parent = null,
            CollisionMode collisionMode = CollisionMode.MeshColliderConvex, bool collisionTrigger = false)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            Volume vol = go.AddComponent<Volume>();
            vol.XSize = x; vol.YSize = y; vol.ZSize = z;
            vol.VoxelSize = voxelSize;
            vol.Pivot = new Vector3(x, y, z) * (voxelSize * 0.5f);
            vol.CollisionMode = collisionMode;
            vol.CollisionTrigger = collisionTrigger;

            GameObject fgo = new GameObject("Frame");
            fgo.transform.SetParent(go.transform, false);
            fgo.transform.localPosition = -vol.Pivot;
            Frame frame = fgo.AddComponent<Frame>();
            frame.ParentVolume = vol;
            frame.XSize = x; frame.YSize = y; frame.ZSize = z;
            frame.Voxels = new Voxel[x * y * z];
            for (int i = 0; i < frame.Voxels.Length; i++)
                frame.Voxels[i] = new Voxel { State = VoxelState.Active, Color = color, Value = 128 };
            vol.Frames = new List<Frame> { frame };
            vol.CurrentFrame = 0;
            frame.CreateChunks();
            return vol;
        }
    }
}
