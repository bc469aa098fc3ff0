/*
 * Shows the crosshair image only while the tracked player holds a bow. It rechecks at start and on
 * each PlayerWeaponChanged event, and stays hidden when there is no player.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairsUI : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener("PlayerWeaponChanged", refreshVisibility);
		refreshVisibility();
	}

	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("PlayerWeaponChanged", refreshVisibility);
	}

	void refreshVisibility()
	{
		FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
		if (player != null)
		{
			GetComponent<Image>().enabled = (player.GetEquippedWeaponType() == WeaponType.Bow);
		}
		else
		{
			GetComponent<Image>().enabled = false;
		}
	}
}
