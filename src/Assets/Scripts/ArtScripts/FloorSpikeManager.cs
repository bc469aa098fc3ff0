/*
 * A singleton that takes a spike from the pool, places it at a world position and starts its stab
 * cycle.
 */
using UnityEngine;

public class FloorSpikeManager : Singleton<FloorSpikeManager>
{
    public PooledPrefab FloorSpikePool;

    public void CreateFloorSpikeAt(Vector3 position)
    {
        Transform newSpike = FloorSpikePool.InstantiateNewObject();
        newSpike.position = position;
        newSpike.GetComponent<FloorSpike>().StabUp();
    }
}
