/*
 * Shows the count of unspent upgrade points outside combat. It refreshes when points change or the
 * arena lift arrives and hides when the lift starts, and its listeners are removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeAvailableText : MonoBehaviour
{
	public Text Label;

	// Use this for initialization
	void Start ()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener("AvailableSkillPointsChanged", RefreshDisplay);
		Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftStartedUp", Hide);
		Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", RefreshDisplay);
		RefreshDisplay();
	}

	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("AvailableSkillPointsChanged", RefreshDisplay);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftStartedUp", Hide);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", RefreshDisplay);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void RefreshDisplay()
	{
		int availableSkillPoints = Singleton<UpgradeManager>.Instance.GetAvailableSkillPoints();

		// Hidden when there are zero points or during combat. With 3 points out of combat it shows
		// "Upgrades: 3".
		if (availableSkillPoints == 0 || Singleton<GameFlowManager>.Instance.IsInCombat())
		{
			Hide();
		}
		else
		{
			Show();
			Label.text = "Upgrades: " + availableSkillPoints;
		}
	}
}
