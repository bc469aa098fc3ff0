/*
 * Replaces this placeholder at Start with an instance of Prefab, keeping its parent, world
 * position and rotation, then destroys the placeholder.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour {

    public Transform Prefab;

	// Use this for initialization
	void Start () {
		Transform newPrefab = Instantiate(Prefab);
	    newPrefab.SetParent(transform.parent,true);
        newPrefab.position = transform.position;
	    newPrefab.eulerAngles = transform.eulerAngles;
        Destroy(gameObject);
	}
	
}
