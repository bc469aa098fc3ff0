using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes copies of a prefab (in the level's world, where its user may move them) and takes them back for reuse: a copy
/// that is destroyed through its pool is only deactivated, and handed out again by the next InstantiateNewObject.
/// </summary>
[System.Serializable]
public class PooledPrefab
{
    public Transform Prefab;

    private List<Transform> _objects = new List<Transform>();

    public Transform InstantiateNewObject()
    {
        _objects.RemoveAll(pooledObject => pooledObject == null);
        Transform newObject = _objects.Find(pooledObject => !pooledObject.gameObject.activeSelf);
        if (newObject == null)
        {
            newObject = Object.Instantiate(Prefab);
            newObject.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
            PooledPrefabReference reference = newObject.gameObject.AddComponent<PooledPrefabReference>();
            reference.OwnerPool = this;
            _objects.Add(newObject);
        }
        newObject.gameObject.SetActive(true);
        return newObject;
    }

    public void DestroyObject(GameObject pooledObject, bool returnToPool)
    {
        if (returnToPool)
        {
            pooledObject.SetActive(false);
        }
        else
        {
            _objects.Remove(pooledObject.transform);
            Object.Destroy(pooledObject);
        }
    }

    public void DestroyAllObjects()
    {
        for (int i = 0; i < _objects.Count; i++)
        {
            if (_objects[i] != null)
            {
                DestroyObject(_objects[i].gameObject, true);
            }
        }
    }

    public int GetNumActiveObjects()
    {
        return _objects.FindAll(pooledObject => pooledObject != null && pooledObject.gameObject.activeSelf).Count;
    }
}
