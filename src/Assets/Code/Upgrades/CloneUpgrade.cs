/*
 * Crediting this upgrade creates a clone through the clone manager.
 */
using UnityEngine;

public class CloneUpgrade : UpgradeDescription 
{
	public override void OnUpgradeCredited()
	{
		Singleton<CloneManager>.Instance.CreateClone();
	}
}
