using UnityEngine;

//! Used in the Editor for defining properties of an upgrade (amount, Sprite, description, etc)
public class UpgradeDescription : MonoBehaviour {

	//---
	// Static Methods
	//---
	public static int CompareSortOrder(UpgradeDescription upgrade1, UpgradeDescription upgrade2) {
		// Sorts in descending order, so a larger SortOrder comes earlier in sorted lists.
		if (upgrade1.SortOrder > upgrade2.SortOrder) {
			return -1;
		}

		if (upgrade1.SortOrder < upgrade2.SortOrder) {
			return 1;
		}

		return 0;
	}


	//---
	// Member Properties
	//---
	public UpgradeType UpgradeType;
	public int Level = 1;
	//! This is what is needed (in the player's ship) before this upgrade can be attained
	public UpgradeDescription Requirement;

	public Sprite Icon;
	public string UpgradeName;
	public string Description;

	// Larger sort order => higher up
	public int SortOrder;
	public bool IsUpgradeVisible = true;

	// The upgrade is repeatable until maxed out
	public bool IsRepeatable; 
	/// <summary>
	/// Compared with the player's stored level in CanUnlock. When above 0, the icon shows a
	/// "level/max" counter.
	/// </summary>
	public int MaxRepetitions;


	//---
	// Member Methods
	//---
	public virtual void OnUpgradeCredited() {
	}
}
