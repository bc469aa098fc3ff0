// Stand-in for the PicaVoxel asset (voxel volumes for Unity): its small types. Not PicaVoxel; plain data, no meshes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PicaVoxel
{
    public enum VoxelState : byte { Inactive = 0, InActive = 0, Active = 1, Hidden = 2 }

    public enum CollisionMode { None, MeshColliderConvex }

    [Serializable]
    public struct Voxel
    {
        public VoxelState State;
        public Color32 Color;
        public byte Value;
        public bool Active { get { return State == VoxelState.Active; } set { State = value ? VoxelState.Active : VoxelState.Inactive; } }
    }

    [Serializable]
    public struct PicaVoxelPoint : IEquatable<PicaVoxelPoint>
    {
        public int X, Y, Z;
        public PicaVoxelPoint(int x, int y, int z) { X = x; Y = y; Z = z; }
        public bool Equals(PicaVoxelPoint o) { return X == o.X && Y == o.Y && Z == o.Z; }
        public override bool Equals(object o) { return o is PicaVoxelPoint p && Equals(p); }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
        public override string ToString() { return "(" + X + ", " + Y + ", " + Z + ")"; }
    }

    public struct BatchVoxel
    {
        public Voxel Voxel;
        public PicaVoxelPoint ArrayPosition;
        public Vector3 WorldPosition;
        public BatchVoxel(Voxel voxel, PicaVoxelPoint arrayPosition, Vector3 worldPosition) { Voxel = voxel; ArrayPosition = arrayPosition; WorldPosition = worldPosition; }
    }

    public class Batch : IDisposable
    {
        public Volume VoxelObject;
        public List<BatchVoxel> Voxels = new List<BatchVoxel>();
        public Batch(Volume voxelObject) { VoxelObject = voxelObject; }
        public void Add(Voxel voxel, int x, int y, int z, Vector3 worldPos) { Add(voxel, new PicaVoxelPoint(x, y, z), worldPos); }
        public void Add(Voxel voxel, PicaVoxelPoint p, Vector3 worldPos) { Voxels.Add(new BatchVoxel(voxel, p, worldPos)); }
        public void Dispose() { Voxels.Clear(); VoxelObject = null; }
    }

    // A block of voxels of its frame: a GameObject under Frame/"Chunks" (Volume → Frame → Chunks → Chunk). No mesh;
    // it carries the collider the engine reports hits on.
    public class Chunk : MonoBehaviour
    {
        public PicaVoxelPoint Position;     // chunk index in the frame's chunk grid
        public PicaVoxelPoint VoxelStart;   // first voxel (array position) it covers
        public PicaVoxelPoint VoxelCount;   // how many voxels it covers on each axis
    }

    public class Exploder : MonoBehaviour
    {
        public enum ExplodeValueFilterOperation { LessThan, LessThanOrEqualTo, EqualTo, GreaterThanOrEqualTo }

        public static bool Passes(byte value, int filter, ExplodeValueFilterOperation op)
        {
            switch (op)
            {
                case ExplodeValueFilterOperation.LessThan: return value < filter;
                case ExplodeValueFilterOperation.LessThanOrEqualTo: return value <= filter;
                case ExplodeValueFilterOperation.EqualTo: return value == filter;
                case ExplodeValueFilterOperation.GreaterThanOrEqualTo: return value >= filter;
                default: return value > filter;
            }
        }
    }

    // Voxel debris. Nothing is drawn: spawned particles are only counted. Instance is the one in the scene (set in
    // Awake, as PicaVoxel does), or one made on first use when the scene has none.
    public class VoxelParticleSystem : MonoBehaviour
    {
        static VoxelParticleSystem _instance;
        public static VoxelParticleSystem Instance
        {
            get { if (_instance == null) _instance = new GameObject("VoxelParticleSystem").AddComponent<VoxelParticleSystem>(); return _instance; }
            set { _instance = value; }
        }

        public int ParticlesSpawned;

        void Awake() { _instance = this; }

        public void SpawnSingle(Vector3 worldPos, Voxel voxel, float voxelSize, Vector3 velocity) { ParticlesSpawned++; }
    }
}
