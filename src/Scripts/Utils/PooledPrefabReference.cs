using UnityEngine;

// Put on each copy a PooledPrefab makes: the pool it goes back to.
public class PooledPrefabReference : MonoBehaviour
{
    public PooledPrefab OwnerPool;
}
