/*
 * Returns its object to its owning pool once the seconds given to StartCountdown have passed.
 */
using UnityEngine;

public class DestroyPooledAfterWait : MonoBehaviour
{
    private float _timeToDestroy = -1f;

    public void StartCountdown(float seconds)
    {
        _timeToDestroy = Time.time + seconds;
    }

    void Update()
    {
        if (_timeToDestroy >= 0f && Time.time >= _timeToDestroy)
        {
            // Reset first, so that a reused object waits for a new countdown.
            _timeToDestroy = -1f;
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject, true);
        }
    }
}
