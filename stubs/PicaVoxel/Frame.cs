// Stand-in for PicaVoxel's Frame (one animation frame of a Volume: the voxel array and its chunks). Not PicaVoxel.
// Array index = x + XSize * (y + YSize * z). Frame-local position of voxel (x,y,z)'s centre = ((x,y,z) + 0.5) * VoxelSize;
// the frame's own localPosition is -Volume.Pivot (as PicaVoxel sets it), so volume-local = frame-local - Pivot.
// World <-> frame-local goes through the frame's Transform (TransformPoint / InverseTransformPoint).
using System.Collections.Generic;
using UnityEngine;

namespace PicaVoxel
{
    public class Frame : MonoBehaviour
    {
        public Volume ParentVolume;
        public Voxel[] Voxels;
        public int XSize = 32;
        public int YSize = 32;
        public int ZSize = 32;

        private readonly HashSet<PicaVoxelPoint> _dirtyChunks = new HashSet<PicaVoxelPoint>();

        void Awake()
        {
            if (ParentVolume == null && transform.parent != null) ParentVolume = transform.parent.GetComponent<Volume>();
        }

        void Update()
        {
            if (_dirtyChunks.Count > 0) UpdateChunks(false);
        }

        Volume Vol
        {
            get
            {
                if (ParentVolume == null && transform.parent != null) ParentVolume = transform.parent.GetComponent<Volume>();
                return ParentVolume;
            }
        }
        float Size { get { Volume v = Vol; return v != null ? v.VoxelSize : 0.1f; } }
        int ChunkX { get { Volume v = Vol; return v != null && v.XChunkSize > 0 ? v.XChunkSize : 16; } }
        int ChunkY { get { Volume v = Vol; return v != null && v.YChunkSize > 0 ? v.YChunkSize : 16; } }
        int ChunkZ { get { Volume v = Vol; return v != null && v.ZChunkSize > 0 ? v.ZChunkSize : 16; } }

        public bool IsInArray(int x, int y, int z) { return x >= 0 && y >= 0 && z >= 0 && x < XSize && y < YSize && z < ZSize; }
        public int GetArrayIndex(int x, int y, int z) { return x + XSize * (y + YSize * z); }
        public int GetArrayIndex(PicaVoxelPoint p) { return GetArrayIndex(p.X, p.Y, p.Z); }

        public Voxel? GetVoxelAtArrayPosition(int x, int y, int z)
        {
            if (Voxels == null || !IsInArray(x, y, z)) return null;
            return Voxels[GetArrayIndex(x, y, z)];
        }
        public Voxel? GetVoxelAtArrayPosition(PicaVoxelPoint p) { return GetVoxelAtArrayPosition(p.X, p.Y, p.Z); }

        public Voxel? GetVoxelAtWorldPosition(Vector3 worldPos) { return GetVoxelAtArrayPosition(GetVoxelArrayPosition(worldPos)); }

        // May lie outside the array (then GetVoxelAtArrayPosition answers null).
        public PicaVoxelPoint GetVoxelArrayPosition(Vector3 worldPos)
        {
            Vector3 l = transform.InverseTransformPoint(worldPos) / Size;
            return new PicaVoxelPoint(Mathf.FloorToInt(l.x), Mathf.FloorToInt(l.y), Mathf.FloorToInt(l.z));
        }

        public Vector3 GetVoxelWorldPosition(int x, int y, int z)
        {
            float s = Size;
            return transform.TransformPoint(new Vector3((x + 0.5f) * s, (y + 0.5f) * s, (z + 0.5f) * s));
        }

        public void SetVoxelAtArrayPosition(int x, int y, int z, Voxel voxel)
        {
            if (Voxels == null || !IsInArray(x, y, z)) return;
            Voxels[GetArrayIndex(x, y, z)] = voxel;
            SetChunkAtVoxelPositionDirty(x, y, z);
        }
        public void SetVoxelAtArrayPosition(PicaVoxelPoint p, Voxel voxel) { SetVoxelAtArrayPosition(p.X, p.Y, p.Z, voxel); }

        public void SetVoxelStateAtArrayPosition(int x, int y, int z, VoxelState state)
        {
            if (Voxels == null || !IsInArray(x, y, z)) return;
            Voxels[GetArrayIndex(x, y, z)].State = state;
            SetChunkAtVoxelPositionDirty(x, y, z);
        }
        public void SetVoxelStateAtArrayPosition(PicaVoxelPoint p, VoxelState state) { SetVoxelStateAtArrayPosition(p.X, p.Y, p.Z, state); }

        // Chunk bookkeeping only: no meshes are built.
        public void SetChunkAtVoxelPositionDirty(int x, int y, int z)
        {
            if (IsInArray(x, y, z)) _dirtyChunks.Add(new PicaVoxelPoint(x / ChunkX, y / ChunkY, z / ChunkZ));
        }
        /// <summary>
        /// Both methods here only empty the dirty set, while PicaVoxel rebuilds the dirty chunks'
        /// meshes, so a voxel edit never changes any mesh in this stub.
        /// </summary>
        public void UpdateChunks(bool immediate) { _dirtyChunks.Clear(); }
        public void UpdateAllChunks() { _dirtyChunks.Clear(); }
        public void UpdateAllChunksNextFrame()
        {
            for (int x = 0; x < XSize; x += ChunkX)
                for (int y = 0; y < YSize; y += ChunkY)
                    for (int z = 0; z < ZSize; z += ChunkZ)
                        SetChunkAtVoxelPositionDirty(x, y, z);
        }

        public Transform ChunkContainer
        {
            get
            {
                Transform c = transform.Find("Chunks");
                if (c == null)
                {
                    GameObject go = new GameObject("Chunks");
                    go.transform.SetParent(transform, false);
                    c = go.transform;
                }
                return c;
            }
        }

        public List<Chunk> GetChunks()
        {
            List<Chunk> list = new List<Chunk>();
            Transform c = transform.Find("Chunks");
            if (c == null) return list;
            for (int i = 0; i < c.childCount; i++)
            {
                Chunk ch = c.GetChild(i).GetComponent<Chunk>();
                if (ch != null && ch.gameObject.activeSelf) list.Add(ch);
            }
            return list;
        }

        // Lays out one Chunk GameObject per ChunkSize block of voxels under Frame/"Chunks" (existing chunk objects are
        // reused, extra ones destroyed), each with a MeshCollider (no triangles; its mesh bounds are the chunk's box)
        // as the volume's CollisionMode and CollisionTrigger ask.
        public void CreateChunks()
        {
            Transform container = ChunkContainer;
            List<Chunk> existing = GetChunks();
            int used = 0;
            int cx = ChunkX, cy = ChunkY, cz = ChunkZ;
            for (int x = 0; x < XSize; x += cx)
                for (int y = 0; y < YSize; y += cy)
                    for (int z = 0; z < ZSize; z += cz)
                    {
                        Chunk chunk;
                        if (used < existing.Count) chunk = existing[used];
                        else
                        {
                            GameObject go = new GameObject("Chunk");
                            go.transform.SetParent(container, false);
                            chunk = go.AddComponent<Chunk>();
                        }
                        used++;
                        chunk.Position = new PicaVoxelPoint(x / cx, y / cy, z / cz);
                        chunk.VoxelStart = new PicaVoxelPoint(x, y, z);
                        chunk.VoxelCount = new PicaVoxelPoint(Mathf.Min(cx, XSize - x), Mathf.Min(cy, YSize - y), Mathf.Min(cz, ZSize - z));
                        chunk.gameObject.name = "Chunk (" + chunk.Position.X + "," + chunk.Position.Y + "," + chunk.Position.Z + ")";
                        chunk.transform.localPosition = new Vector3(x, y, z) * Size;
                        chunk.transform.localRotation = Quaternion.identity;
                        chunk.transform.localScale = Vector3.one;
                    }
            for (int i = used; i < existing.Count; i++)
            {
                existing[i].gameObject.SetActive(false);
                Destroy(existing[i].gameObject);
            }
            GenerateMeshColliders();
            UpdateAllChunks();
        }

        public void GenerateMeshColliders()
        {
            Volume v = Vol;
            CollisionMode mode = v != null ? v.CollisionMode : CollisionMode.None;
            foreach (Chunk chunk in GetChunks())
            {
                Collider col = chunk.GetComponent<Collider>();
                if (mode == CollisionMode.None)
                {
                    if (col != null) Destroy(col);
                    continue;
                }
                MeshCollider mc = col as MeshCollider;
                if (mc == null) mc = chunk.gameObject.AddComponent<MeshCollider>();
                Vector3 size = new Vector3(chunk.VoxelCount.X, chunk.VoxelCount.Y, chunk.VoxelCount.Z) * Size;
                if (mc.sharedMesh == null) mc.sharedMesh = new Mesh { name = chunk.gameObject.name };
                // In Unity a mesh with no triangles gives a MeshCollider no surface; this stub's
                // MeshCollider.bounds reads these mesh bounds instead, so this box is what its
                // physics collides with.
                mc.sharedMesh.bounds = new Bounds(size * 0.5f, size);   // the chunk's box, in chunk space
                mc.convex = mode == CollisionMode.MeshColliderConvex;
                mc.isTrigger = v.CollisionTrigger;
            }
        }
    }
}
