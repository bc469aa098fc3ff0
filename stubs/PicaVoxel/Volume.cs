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
        public float OverlapAmount = 0f;
        public Vector3 Pivot = Vector3.zero;
        public int CurrentFrame = 0;
        public List<Frame> Frames = new List<Frame>();
        public Material Material;
        public bool CollisionTrigger;
        public CollisionMode CollisionMode = CollisionMode.MeshColliderConvex;
        public bool RuntimeOnlyMesh;
        public int ChunkLayer;
        public Color[] PaletteColors = new Color[25];

        public int NumFrames { get { return Frames == null ? 0 : Frames.Count; } }

        void Awake()
        {
            if (Frames == null || Frames.Count == 0) Frames = new List<Frame>(GetComponentsInChildren<Frame>(true));
            foreach (Frame f in Frames) if (f != null && f.ParentVolume == null) f.ParentVolume = this;
        }

        public Frame GetCurrentFrame() { return Frames[CurrentFrame]; }

        public Voxel? GetVoxelAtWorldPosition(Vector3 pos) { return GetCurrentFrame().GetVoxelAtWorldPosition(pos); }
        public Voxel? GetVoxelAtArrayPosition(int x, int y, int z) { return GetCurrentFrame().GetVoxelAtArrayPosition(x, y, z); }
        public PicaVoxelPoint GetVoxelArrayPosition(Vector3 pos) { return GetCurrentFrame().GetVoxelArrayPosition(pos); }
        public Vector3 GetVoxelPosition(Vector3 pos) { return GetCurrentFrame().GetVoxelPosition(pos); }
        public Vector3 GetVoxelWorldPosition(int x, int y, int z) { return GetCurrentFrame().GetVoxelWorldPosition(x, y, z); }
        public void SetVoxelAtArrayPosition(PicaVoxelPoint p, Voxel v) { GetCurrentFrame().SetVoxelAtArrayPosition(p, v); }
        public void SetVoxelAtArrayPosition(int x, int y, int z, Voxel v) { GetCurrentFrame().SetVoxelAtArrayPosition(x, y, z, v); }
        public void SetVoxelStateAtArrayPosition(PicaVoxelPoint p, VoxelState s) { GetCurrentFrame().SetVoxelStateAtArrayPosition(p, s); }
        public void SetVoxelStateAtArrayPosition(int x, int y, int z, VoxelState s) { GetCurrentFrame().SetVoxelStateAtArrayPosition(x, y, z, s); }
        public PicaVoxelPoint SetVoxelAtWorldPosition(Vector3 pos, Voxel v) { return GetCurrentFrame().SetVoxelAtWorldPosition(pos, v); }
        public PicaVoxelPoint SetVoxelStateAtWorldPosition(Vector3 pos, VoxelState s) { return GetCurrentFrame().SetVoxelStateAtWorldPosition(pos, s); }

        public void UpdateChunks(bool immediate) { GetCurrentFrame().UpdateChunks(immediate); }
        public void UpdateAllChunks() { GetCurrentFrame().UpdateAllChunks(); }
        public void UpdateAllChunksNextFrame() { GetCurrentFrame().UpdateAllChunksNextFrame(); }
        public void CreateChunks() { foreach (Frame f in Frames) if (f != null) f.CreateChunks(); }
        public void Rebuild() { foreach (Frame f in Frames) if (f != null) f.Rebuild(); }

        public void ChangeCollisionMode(CollisionMode mode)
        {
            CollisionMode = mode;
            foreach (Frame f in Frames) if (f != null) f.GenerateMeshColliders();
        }

        public void UpdatePivot() { foreach (Frame f in Frames) if (f != null) f.transform.localPosition = -Pivot; }

        public void SetFrame(int frame)
        {
            if (frame < 0 || frame >= NumFrames) return;
            CurrentFrame = frame;
            for (int i = 0; i < Frames.Count; i++) Frames[i].gameObject.SetActive(i == frame);
        }
        public void NextFrame() { if (NumFrames > 1) SetFrame((CurrentFrame + 1) % NumFrames); }
        public void PrevFrame() { if (NumFrames > 1) SetFrame((CurrentFrame + NumFrames - 1) % NumFrames); }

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

        // Leaves the volume's voxels as particles; with actuallyDestroyVoxels, hides them.
        public void Destruct(float particleVelocity, bool actuallyDestroyVoxels)
        {
            Frame frame = GetCurrentFrame();
            if (frame.Voxels == null) return;
            Batch batch = new Batch(this);
            for (int z = 0; z < frame.ZSize; z++)
                for (int y = 0; y < frame.YSize; y++)
                    for (int x = 0; x < frame.XSize; x++)
                    {
                        Voxel v = frame.Voxels[frame.GetArrayIndex(x, y, z)];
                        if (!v.Active) continue;
                        batch.Add(v, x, y, z, frame.GetVoxelWorldPosition(x, y, z));
                        if (actuallyDestroyVoxels) frame.SetVoxelStateAtArrayPosition(x, y, z, VoxelState.Hidden);
                    }
            if (batch.Voxels.Count > 0) VoxelParticleSystem.Instance.SpawnBatch(batch, p => (p - transform.position).normalized * particleVelocity);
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
