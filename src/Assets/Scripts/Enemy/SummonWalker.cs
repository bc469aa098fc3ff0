/*
 * Summons a copy of PrefabToSummon by visibly assembling it from voxels delivered by flying
 * construction cubes. ScheduleNextSpawn sets the timeline. Before construction begins, Update
 * spawns cubes that idle and speed up as their number grows. At the construction time it creates
 * the hidden mech, waits 0.1 s, moves it into place, turns off its AI and attaches a
 * VoxelVolumeConstructor to each of its voxel volumes. Every frame it then sends cubes to fill the
 * lowest unclaimed voxels. When no constructor has voxels left, it hands the mech back to its AI
 * and clears the schedule. _voxelsToSpawnPerSecond at -1 means the voxel setup is not ready.
 */
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

public class SummonWalker : Character
{
    public FirstPersonMover PrefabToSummon;
    public float ConstructionTime;
    public Transform SpawnPoint;
    public Transform ConstructionCubeSpawnPoint;
    public PooledPrefab ConstructionCubePrefab;
    public int NumConstructionCubesToSpawn;
    public int VoxelsSpawnedPerCube;
    public Light SpawnLight;
    public float SpawnLightIntensityPerActiveObject;
    public Vector3 CubeSpawnOffset;

    /// <summary>
    /// Time at which the mech is created; the summon finishes ConstructionTime seconds later.
    /// </summary>
    private float _timeToStartConstruction;
    private float _timeToSpawnCube;
    private float _constructionCubeInitialSpawnInterval;
    private List<ConstructionCube> _idleCubes;
    private List<VoxelVolumeConstructor> _constructors;
    private FirstPersonMover _objectUnderConstruction;
    /// <summary>
    /// Rate that spreads the mech's voxel total over ConstructionTime; -1 keeps the delivery and
    /// completion steps off until the delayed setup sets it.
    /// </summary>
    private float _voxelsToSpawnPerSecond;
    /// <summary>
    /// Voxels left over from earlier frames' rounding, carried forward and possibly negative.
    /// </summary>
    private int _bonusVoxelsFromLastFrame;
    private bool _hasScheduledSpawn;

    protected override void Start()
    {
        base.Start();
        _idleCubes = new List<ConstructionCube>();
        _constructors = new List<VoxelVolumeConstructor>();
        // The Rigidbody rotation is unfrozen one second after Start.
        Invoke("enableRigidbodyRotation", 1f);
    }

    private void enableRigidbodyRotation()
    {
        GetComponent<Rigidbody>().freezeRotation = false;
    }

    public void ScheduleNextSpawn(float waitTime)
    {
        _voxelsToSpawnPerSecond = -1f;
        float timeOfSpawn = Time.time + waitTime;
        // With a wait of 10 s and a ConstructionTime of 4 at time 100, the spawn lands at 110 and
        // construction starts at 106. With 6 cubes, cubes appear every second from 101.
        _timeToStartConstruction = timeOfSpawn - ConstructionTime;

        // If waitTime is shorter than ConstructionTime, this interval is negative, so a cube
        // spawns every frame until the idle limit is reached.
        _constructionCubeInitialSpawnInterval =
            (_timeToStartConstruction - Time.time) / NumConstructionCubesToSpawn;
        _timeToSpawnCube = Time.time + _constructionCubeInitialSpawnInterval;
        _bonusVoxelsFromLastFrame = 0;
        _hasScheduledSpawn = true;
    }

    public bool HasScheduledSpawn()
    {
        return _hasScheduledSpawn;
    }

    protected override void onDeath()
    {
        base.onDeath();
        Destroy(SpawnLight.gameObject);
        GetComponent<Animator>().enabled = false;
        // Pooled cubes are destroyed together, including any cubes still flying toward the mech.
        ConstructionCubePrefab.DestroyAllObjects();

        // Destroying object under construction will always result in give up if it's still under construction
        if (_objectUnderConstruction != null)
        {
            // Killing the half-built mech keeps it from being left behind as a separate character
            // once the summoner is gone.
            _objectUnderConstruction.Kill();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (!IsAlive())
        {
            return;
        }

        // The light grows with the number of active pooled cubes; 10 cubes at 0.5 each give an
        // intensity of 5.
        SpawnLight.intensity =
            ConstructionCubePrefab.GetNumActiveObjects() * SpawnLightIntensityPerActiveObject;

        if (!_hasScheduledSpawn)
        {
            return;
        }

        // Update idle construction cubes
        if (
            Time.time > _timeToSpawnCube
            && _objectUnderConstruction == null
            && _idleCubes.Count < NumConstructionCubesToSpawn
        )
        {
            // Idle cubes are spawned only before the mech exists and only up to
            // NumConstructionCubesToSpawn.
            ConstructionCube cube = spawnConstructionCube();
            cube.EnterIdleMode(ConstructionCubeSpawnPoint);
            _idleCubes.Add(cube);
            _timeToSpawnCube = Time.time + _constructionCubeInitialSpawnInterval;

            // ACCELERATE
            float acceleration = 0.33f + 5f * Mathf.Pow(
                (float)_idleCubes.Count / NumConstructionCubesToSpawn, 1.5f);
            for (int i = 0; i < _idleCubes.Count; i++)
            {
                _idleCubes[i].SetAccelerationMultiplier(acceleration);
            }
        }

        // Start building owner
        if (Time.time > _timeToStartConstruction && _objectUnderConstruction == null)
        {
            _objectUnderConstruction = Instantiate(PrefabToSummon);
            _objectUnderConstruction.transform.SetParent(
                Singleton<LevelSpecificWorldRoot>.Instance.transform,
                true
            );
            // The mech starts far off, and the delayed step moves it to SpawnPoint.
            _objectUnderConstruction.transform.position =
                SpawnPoint.position + 2000f * Vector3.one; // Move it far away to hide, hackiness to avoid animator warnings
            GetComponent<Animator>().Play("Summon", 0, 0f);

            // Create a delayed effect for 0.1 to avoid flicking summoned body parts 1 fram at
            // - Set position back to spawn point
            // - Hide half built mech
            // - Move body parts under mech control
            Singleton<DelegateScheduler>.Instance.Schedule(
                () =>
                {
                    _objectUnderConstruction.transform.position = SpawnPoint.position;

                    // Disable mech AI until spawning is done
                    AIController aiController =
                        _objectUnderConstruction.GetComponent<AIController>();
                    if (aiController != null)
                    {
                        aiController.enabled = false;
                    }
                    Volume[] volumes = _objectUnderConstruction
                        .transform.GetComponentsInChildren<Volume>();
                    for (int i = 0; i < volumes.Length; i++)
                    {
                        VoxelVolumeConstructor constructor = volumes[i].gameObject.AddComponent<VoxelVolumeConstructor>();
                        constructor.HideVolumeAndSetupSpawnData();
                        _constructors.Add(constructor);
                    }

                    int totalVoxelsToSpawn = 0;
                    for (int i = 0; i < _constructors.Count; i++)
                    {
                        totalVoxelsToSpawn += _constructors[i].GetNumVoxelsToSpawn();
                    }
                    // This rate is set only here, so delivery starts only after the 0.1 s delay.
                    // For example, 1200 voxels over 4 s gives 300 per second.
                    _voxelsToSpawnPerSecond = (float)totalVoxelsToSpawn / ConstructionTime;
                },
                0.1f
            );
        }

        // Shoot particles
        if (_voxelsToSpawnPerSecond > 0f && hasConstructorsWithUnclaimedVoxels())
        {
            // At 300 voxels per second and 0.016 s per frame, 5 voxels are due. With 8 per cube,
            // that rounds to 1 cube and leaves a carry of -3. The next frame then has 2 voxels and
            // sends no cube, and the carry keeps the average rate right.
            int voxelsToSpawn =
                Mathf.RoundToInt(Time.deltaTime * _voxelsToSpawnPerSecond)
                + _bonusVoxelsFromLastFrame;
            int cubesToSpawn = Mathf.RoundToInt((float)voxelsToSpawn / VoxelsSpawnedPerCube);
            _bonusVoxelsFromLastFrame = voxelsToSpawn - cubesToSpawn * VoxelsSpawnedPerCube;
            for (int i = 0; i < cubesToSpawn; i++)
            {
                VoxelVolumeConstructor constructor = getConstructorWithUnclaimedVoxels();
                if (constructor != null)
                {
                    ConstructionCube cube = getOrCreateFreeCube();
                    // A cube is taken out of the idle list so it is not reused while flying; for a
                    // newly made cube the removal does nothing.
                    _idleCubes.Remove(cube);
                    Vector3 flyingTarget = constructor.GetUnclaimedSpawnTarget(
                        VoxelsSpawnedPerCube
                    );
                    // The voxels are claimed straight after the target is read, so the next cube
                    // picks a different set.
                    constructor.ClaimVoxelsToSpawn(VoxelsSpawnedPerCube);
                    cube.FlyToPositionAndSpawnVoxels(
                        flyingTarget,
                        constructor,
                        VoxelsSpawnedPerCube
                    );
                }
            }
        }

        // Done
        if (
            _voxelsToSpawnPerSecond > 0f
            && _objectUnderConstruction != null
            && !hasConstructorsWithVoxelsLeftToSpawn()
        )
        {
            _objectUnderConstruction.GetComponent<AIController>().enabled = true;
            _objectUnderConstruction = null;
            _voxelsToSpawnPerSecond = -1f;
            for (int i = 0; i < _constructors.Count; i++)
            {
                Destroy(_constructors[i]);
            }
            _constructors.Clear();
            _hasScheduledSpawn = false;
        }
    }

    private bool hasConstructorsWithVoxelsLeftToSpawn()
    {
        for (int i = 0; i < _constructors.Count; i++)
        {
            if (_constructors[i].HasUnspawnedVoxels())
            {
                return true;
            }
        }
        return false;
    }

    private bool hasConstructorsWithUnclaimedVoxels()
    {
        for (int i = 0; i < _constructors.Count; i++)
        {
            if (_constructors[i].HasUnclaimedVoxels())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the constructor whose next unclaimed target is lowest in world Y, so the mech is
    /// filled from the bottom up across all its volumes. It returns null when nothing is unclaimed.
    /// </summary>
    private VoxelVolumeConstructor getConstructorWithUnclaimedVoxels()
    {
        VoxelVolumeConstructor constructor = null;
        float lowestTargetY = float.MaxValue;
        for (int i = 0; i < _constructors.Count; i++)
        {
            if (_constructors[i].HasUnclaimedVoxels())
            {
                float targetY = _constructors[i].GetUnclaimedSpawnTarget(
                    VoxelsSpawnedPerCube).y;
                if (targetY < lowestTargetY)
                {
                    lowestTargetY = targetY;
                    constructor = _constructors[i];
                }
            }
        }
        return constructor;
    }

    /// <summary>
    /// Reuses the first idle cube that reports idle; otherwise it makes a new pooled cube, which is
    /// never added to the idle list.
    /// </summary>
    private ConstructionCube getOrCreateFreeCube()
    {
        for (int i = 0; i < _idleCubes.Count; i++)
        {
            if (_idleCubes[i].IsIdle())
            {
                return _idleCubes[i];
            }
        }
        return spawnConstructionCube();
    }

    private ConstructionCube spawnConstructionCube()
    {
        ConstructionCube cube = ConstructionCubePrefab.InstantiateNewObject().GetComponent<ConstructionCube>();
        cube.transform.SetParent(transform, true);
        // The cube is scattered at random within plus or minus CubeSpawnOffset on each axis around
        // the spawn point.
        cube.transform.position = ConstructionCubeSpawnPoint.position
            + new Vector3(
                Random.Range(-CubeSpawnOffset.x, CubeSpawnOffset.x),
                Random.Range(-CubeSpawnOffset.y, CubeSpawnOffset.y),
                Random.Range(-CubeSpawnOffset.z, CubeSpawnOffset.z));
        return cube;
    }
}
