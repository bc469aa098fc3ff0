/*
 * Takes its upgrade levels from the player dictionary that UpgradeManager returns.
 */
using UnityEngine;

public class PlayerUpgradeCollection : UpgradeCollection 
{
	public override void InitializeUpgrades()
	{
		_upgradeLevels = Singleton<UpgradeManager>.Instance.GetPlayerUpgradeDictionary();
	}
}
