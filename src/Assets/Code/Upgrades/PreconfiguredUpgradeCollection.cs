/*
 * Builds the upgrade levels from the public Upgrades array. If a type appears twice, the last
 * entry's level wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreconfiguredUpgradeCollection : UpgradeCollection 
{
	public UpgradeTypeAndLevel[] Upgrades;

	public override void InitializeUpgrades()
	{
		_upgradeLevels = new Dictionary<UpgradeType, int>();
		for (int i = 0; i < Upgrades.Length; i++)
		{
			_upgradeLevels[Upgrades[i].UpgradeType] = Upgrades[i].Level;
		}
	}
}
