/*
 * Destroys its GameObject WaitTime seconds after its Start runs.
 */
using UnityEngine;

public class DestroyAfterWait : MonoBehaviour
{
    public float WaitTime;

    void Start()
    {
        Destroy(gameObject, WaitTime);
    }
}
