/*
 * Moves a pooled cube in one of two ways: it drifts around a transform in idle mode, or it flies
 * to a point on a VoxelVolumeConstructor, pauses, spawns a batch of that volume's voxels and
 * returns itself to its pool. EnterIdleMode and FlyToPositionAndSpawnVoxels set the two flags that
 * Update reads to choose the behaviour. The flight path reaches spawnVoxelsAndDestroy through an
 * Invoke delay of WaitAfterArrive seconds.
 */
using System;
using PicaVoxel;
using UnityEngine;

public class ConstructionCube : MonoBehaviour
{
    /// <summary>
    /// While the idle cube is within this distance of its idle target it keeps its current
    /// velocity. Each frame it is farther away, it is re-aimed at the target.
    /// </summary>
    public float IdleOrbitDistance;
    public MinMaxRange IdleOrbitSpeed; //distance/sec
    public float AccelerationSpeed; //distance/sec^2
    public float WaitAfterArrive;
    public float MaxSpeed; //distance/sec
    public float ArrivedThreshold;

    private Vector3 _targetPosition;
    private bool _isInIdleMode;
    private bool _isFlyingToTarget;
    private Vector3 _velocity;

    private VoxelVolumeConstructor _targetConstructor;
    private Transform _targetTransform;
    private float _speed;
    private int _numVoxelsToSpawn;
    /// <summary>
    /// Scales only the idle re-aim speed. EnterIdleMode resets it to 1, so
    /// SetAccelerationMultiplier has to be called after EnterIdleMode.
    /// </summary>
    private float _accelerationMultiplier;
    private Vector3 _targetTransformPositionLastFrame;

    public void EnterIdleMode(Transform idleTarget)
    {
        _targetTransform = idleTarget;
        _isInIdleMode = true;
        _isFlyingToTarget = false;
        _accelerationMultiplier = 1f;
        _targetConstructor = null;

        // The random direction is normalized, so the starting drift speed is exactly the value
        // drawn from IdleOrbitSpeed.
        _velocity = IdleOrbitSpeed.GetRandomValue()*new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
    }

    public void SetAccelerationMultiplier(float value)
    {
        _accelerationMultiplier = value;
    }

    public void FlyToPositionAndSpawnVoxels(Vector3 targetPosition, VoxelVolumeConstructor targetConstructor, int voxelsToSpawn)
    {
        _targetPosition = targetPosition;
        _isInIdleMode = false;
        _targetConstructor = targetConstructor;
        _numVoxelsToSpawn = voxelsToSpawn;
        _targetTransform = targetConstructor.transform;
        // Recorded so that the first flight frame sees no movement of the target transform.
        _targetTransformPositionLastFrame = _targetTransform.position;
        _speed = 0f;

        _isFlyingToTarget = true;
    }

    public bool IsIdle()
    {
        return _isInIdleMode;
    }
	
	// Update is called once per frame
	void Update () {

        if (_isInIdleMode)
        {
            Vector3 toTarget = _targetTransform.position - transform.position;

            if (toTarget.magnitude > IdleOrbitDistance)
            {
                toTarget.Normalize();
                // Scaling each axis by 70 to 130 percent puts every re-aim slightly off line, so
                // the cube wanders toward the target instead of heading straight in.
                toTarget.x *= UnityEngine.Random.Range(0.7f, 1.3f);
                toTarget.y *= UnityEngine.Random.Range(0.7f, 1.3f);
                toTarget.z *= UnityEngine.Random.Range(0.7f, 1.3f);
                
                _velocity = toTarget*IdleOrbitSpeed.GetRandomValue()*_accelerationMultiplier;
            }

            transform.position += _velocity*Time.deltaTime;
        }
        else if (_isFlyingToTarget)
        {
            _speed += AccelerationSpeed*Time.deltaTime;
            if (_speed > MaxSpeed)
            {
                _speed = MaxSpeed;
            }

            // Shifts the stored target point by however far the constructor moved since the last
            // frame, so the cube follows a moving volume.
            _targetPosition += _targetTransform.position - _targetTransformPositionLastFrame;
            
            Vector3 toTarget = _targetPosition - transform.position;
            _targetTransformPositionLastFrame = _targetTransform.position;
            float moveDistance = Time.deltaTime*_speed;
            // Clamps the step so the cube stops on the target instead of overshooting. For
            // example, speed 10 and deltaTime 0.02 give a step of 0.2, which is cut to 0.15 if
            // only 0.15 remains.
            if (moveDistance > toTarget.magnitude)
            {
                moveDistance = toTarget.magnitude;
            }
            transform.position += toTarget.normalized*moveDistance;

            // Uses the distance measured before this frame's move, so arrival counts once a frame
            // starts within ArrivedThreshold. Clearing the flag means the delayed spawn is
            // scheduled only once.
            if (toTarget.magnitude < ArrivedThreshold)
            {
                onArrivedAtConstructionTarget();
                _isFlyingToTarget = false;
            }
        }
	}

    private void onArrivedAtConstructionTarget()
    {
        // Invoke finds the method by its name string, so renaming spawnVoxelsAndDestroy breaks
        // this call.
        Invoke("spawnVoxelsAndDestroy", WaitAfterArrive);
    }

    private void spawnVoxelsAndDestroy()
    {
        _targetConstructor.SpawnVoxels(_numVoxelsToSpawn);

        // Needs a PooledPrefabReference on this object and hands the object to that pool's
        // DestroyObject.
        GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject, true);
    }
}
