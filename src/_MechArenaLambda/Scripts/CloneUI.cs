/*
 * Shows one icon per clone. It rebuilds every icon from CloneManager's count when a clone is
 * created or destroyed, when the player is killed, and when the panel is shown. Listeners are
 * added in OnPostStart and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;


public class CloneUI : MonoBehaviour
{
    public CloneUIIcon IconPrefab;

    public void Show()
    {
        gameObject.SetActive(true);
        recreateCloneIcons();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnPostStart()
    {
        recreateCloneIcons();
        Singleton<GlobalEventManager>.Instance.AddEventListener("CloneCreated", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.AddEventListener("CloneDestroyed", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerKilled", recreateCloneIcons);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("CloneCreated", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("CloneDestroyed", recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerKilled", recreateCloneIcons);
    }

    private void recreateCloneIcons()
    {
        // Every child is destroyed first, so this panel's transform must hold nothing but icons.
        TransformUtils.DestroyAllChildren(transform);

        int numClones = Singleton<CloneManager>.Instance.GetNumClones();
        for (int i = 0; i < numClones; i++)
        {
            CloneUIIcon icon = GameObject.Instantiate(IconPrefab);
            // Passing false for worldPositionStays keeps the prefab's local layout under the panel
            // instead of its world pose.
            icon.transform.SetParent(transform, false);
        }
    }
}
