using UnityEngine;

/// <summary>
/// Relays the emperor section's animation events to EmperorArrivalManager.
/// </summary>
public class EmperorSectionAnimationCallbacks : MonoBehaviour
{
    public void OnEmperorLanded()
    {
        Singleton<EmperorArrivalManager>.Instance.OnEmperorLanded();
    }

    public void OnEmperorStartedFalling()
    {
        Singleton<EmperorArrivalManager>.Instance.OnEmperorStartedFalling();
    }
}
