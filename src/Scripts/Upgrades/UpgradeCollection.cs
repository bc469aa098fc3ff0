/*
 * Holds a map from upgrade type to level and answers lookups against it, resolving a held level to
 * its description through the UpgradeManager singleton. A type that is not held reads as level 0,
 * as null, or as the caller's default value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//! For use on ships or pickups
public class UpgradeCollection : MonoBehaviour {

	//---
	// Member Properties
	//---
	protected Dictionary<UpgradeType, int> _upgradeLevels;


	//---
	// Member Methods
	//---
	public UpgradeCollection() {
	}


	//! Call this from Start()
	public virtual void InitializeUpgrades() {
		throw new NotImplementedException("Override in subclasses!");
	}


	public bool HasUpgrade(UpgradeType upgradeType) {
		return _upgradeLevels.ContainsKey(upgradeType);
	}


	public int GetUpgradeLevel(UpgradeType upgradeType) {
		if (_upgradeLevels.ContainsKey(upgradeType)) {
			return _upgradeLevels[upgradeType];
		}

		return 0;
	}


	public T GetUpgrade<T>(UpgradeType upgradeType) where T : UpgradeDescription {
		if (_upgradeLevels.ContainsKey(upgradeType)) {
			// Looks up the description for the held level; the 'as T' cast gives null when no
			// description matches that type and level, or when the match is not of type T.
			return Singleton<UpgradeManager>.Instance.GetUpgrade(upgradeType, _upgradeLevels[upgradeType]) as T;
		}

		return null;
	}


	public float GetUpgradedInt(UpgradeType upgradeType, float defaultValue) {
		SingleValueUpgrade upgrade = GetUpgrade<SingleValueUpgrade>(upgradeType);
		if (upgrade != null) {
			return upgrade.Value;
		}

		return defaultValue;
	}

	public float GetUpgradedFloat(UpgradeType upgradeType, float defaultValue) {
		SingleValueFloatUpgrade upgrade = GetUpgrade<SingleValueFloatUpgrade>(upgradeType);
		if (upgrade != null) {
			return upgrade.Value;
		}

		return defaultValue;
	}
}
