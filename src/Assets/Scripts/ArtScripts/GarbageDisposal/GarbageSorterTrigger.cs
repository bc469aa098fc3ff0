/*
 * Relays each trigger entry to all listed sorters; each sorter decides on its own whether to take
 * the item.
 */
using UnityEngine;

public class GarbageSorterTrigger : MonoBehaviour
{
    public GarbageSorter[] SortersToNotify;

    private void OnTriggerEnter(Collider otherCollider)
    {
        for (int i = 0; i < SortersToNotify.Length; i++)
        {
            SortersToNotify[i].OnSomethingEnteredTrigger(otherCollider);
        }
    }
}
