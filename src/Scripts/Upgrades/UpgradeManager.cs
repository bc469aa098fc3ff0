/*
 * Keeps the upgrade rules and the skill-point accounting, while the player's levels and points are
 * read from and written to the GameDataManager singleton. UI icons ask CanUnlock and IsUnlocked. A
 * click runs TryUpgradeAbility, which checks those rules, writes the new level, spends one point,
 * plays a sound, may schedule the UI to close, and dispatches "UpgradeCompleted".
 * UpgradeDescriptions is the editor-filled catalogue that GetUpgrade and
 * GetVisibleUpgradesWithRequirement search in order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//! Knows which types of upgrades are unlocked and the player's ship's upgrades
public class UpgradeManager : Singleton<UpgradeManager> {
	
	//---
	// Editor Properties
	//---
	public List<UpgradeDescription> UpgradeDescriptions;
	public int SkillPointsPerLevel = 1;
	public List<UpgradeTypeAndLevel> PlayerStartUpgrades;
	public float CloseUIDelay;


	//---
	// Member Properties
	//---
	private bool _areUpgradeButtonsDisabled;


	//---
	// Member Methods
	//---
	public Dictionary<UpgradeType, int> GetPlayerUpgradeDictionary() {
		return Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();
	}


	public void SetUpgradeButtonsDisabled(bool disabled) {
		_areUpgradeButtonsDisabled = disabled;
	}


	public void ResetPlayerUpgrades() {
		SetAvailableSkillPoints(0);
		Singleton<GameDataManager>.Instance.ResetPlayerUpgrades();
	}	


	public Dictionary<UpgradeType, int> CreateDefaultPlayerUpgrades() {
		Dictionary<UpgradeType, int> upgradeDictionary = new Dictionary<UpgradeType, int>();
		for (int i = 0; i < PlayerStartUpgrades.Count; ++i) {
			// If a type appears twice, the later entry overwrites the earlier one instead of
			// adding to it.
			upgradeDictionary[PlayerStartUpgrades[i].UpgradeType] = PlayerStartUpgrades[i].Level;
		}
		return upgradeDictionary;
	}


	public void IncreaseSkillPoints() {
		SetAvailableSkillPoints(GetAvailableSkillPoints() + SkillPointsPerLevel);
	}


	public void DeductSkillPoints(int numSkillPoints) {
		SetAvailableSkillPoints(GetAvailableSkillPoints() - numSkillPoints);
	}

	
	public void SetAvailableSkillPoints(int value) {
		Singleton<GameDataManager>.Instance.SetAvailableSkillPoints(value);
	}


	public int GetAvailableSkillPoints() {
		return Singleton<GameDataManager>.Instance.GetAvailableSkillPoints();
	}


	public bool TryUpgradeAbility(UpgradeDescription upgradeDescription) {
		// This flag is set while the UI waits to close, so clicks during CloseUIDelay are ignored.
		if (_areUpgradeButtonsDisabled) {
			return false;
		}

		if (GetAvailableSkillPoints() > 0 && CanUnlock(upgradeDescription)) {
			if (!upgradeDescription.IsRepeatable) {
				// A one-shot upgrade jumps straight to its own Level. A repeatable one adds one to
				// the current level, so level 2 becomes 3.
				Singleton<GameDataManager>.Instance.SetUpgradeLevel(upgradeDescription.UpgradeType, upgradeDescription.Level);
			}
			else {
				int currentLevel = GetPlayerUpgradeLevel(upgradeDescription.UpgradeType);
				Singleton<GameDataManager>.Instance.SetUpgradeLevel(upgradeDescription.UpgradeType, currentLevel + 1);
			}

			// Each successful upgrade costs exactly one point, whatever SkillPointsPerLevel grants
			// per level.
			SetAvailableSkillPoints(GetAvailableSkillPoints() - 1);
			upgradeDescription.OnUpgradeCredited();
			
			Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.UpgradeButtonClicked, 0.0f);

			// Close the upgrade UI
			if (GetAvailableSkillPoints() == 0 || upgradeDescription.UpgradeType == UpgradeType.Clone) {
				// Spending the last point, or buying Clone, blocks further clicks and schedules
				// hideUI after CloseUIDelay; hideUI then hides the UI and unblocks the clicks.
				Singleton<UpgradeManager>.Instance.SetUpgradeButtonsDisabled(true);
				Singleton<DelegateScheduler>.Instance.Schedule(hideUI, CloseUIDelay);
			}

			Singleton<GlobalEventManager>.Instance.Dispatch("UpgradeCompleted", upgradeDescription);

			return true;
		}

		return false;
	}


	private void hideUI() {
		Singleton<GameUIRoot>.Instance.UpgradeUI.Hide();
		Singleton<UpgradeManager>.Instance.SetUpgradeButtonsDisabled(false);
	}

	
	public UpgradeDescription GetUpgrade(UpgradeType upgradeType, int level = 1) {
		for (int i = 0; i < UpgradeDescriptions.Count; ++i) {
			// Returns the first description that matches both type and level, or null when none
			// does.
			if (UpgradeDescriptions[i].UpgradeType == upgradeType && UpgradeDescriptions[i].Level == level) {
				return UpgradeDescriptions[i];
			}
		}
		return null;
	}


	public int GetPlayerUpgradeLevel(UpgradeType upgradeType) {
		Dictionary<UpgradeType, int> playerUpgradeDictionary = Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();
		if (playerUpgradeDictionary.ContainsKey(upgradeType)) {
			return playerUpgradeDictionary[upgradeType];
		}

		return 0;
	}
	
	
	public bool IsUnlocked(UpgradeDescription upgradeDescription) {
		Dictionary<UpgradeType, int> playerUpgradeDictionary = Singleton<GameDataManager>.Instance.GetPlayerUpgradeDictionary();
		
		if (playerUpgradeDictionary.ContainsKey(upgradeDescription.UpgradeType)) {
			// A level counts as unlocked once the player's stored level reaches it, so owning
			// level 3 unlocks the descriptions for levels 1 to 3.
			return upgradeDescription.Level <= playerUpgradeDictionary[upgradeDescription.UpgradeType];
		}

		return false;
	}

	
	public bool CanUnlock(UpgradeDescription upgradeDescription) {
		if (GetAvailableSkillPoints() == 0) {
			return false;
		}
		
		if (IsUnlocked(upgradeDescription)) {
			// A description that is already unlocked can only be bought again when it is
			// repeatable and the stored level is below MaxRepetitions, for example 2 of 3.
			if (!upgradeDescription.IsRepeatable || 
				GetPlayerUpgradeLevel(upgradeDescription.UpgradeType) >= upgradeDescription.MaxRepetitions) {
				return false;
			}
		}

		// Otherwise the description needs either no requirement or a requirement that is already
		// unlocked.
		return upgradeDescription.Requirement == null || IsUnlocked(upgradeDescription.Requirement);
	}


	public List<UpgradeDescription> GetVisibleUpgradesWithRequirement(UpgradeDescription req) {
		List<UpgradeDescription> upgrades = new List<UpgradeDescription>();

		for (int i = 0; i < UpgradeDescriptions.Count; ++i) {
			if (UpgradeDescriptions[i].Requirement == req && UpgradeDescriptions[i].IsUpgradeVisible) {
				upgrades.Add(UpgradeDescriptions[i]);
			}
		}


		// Sorted in descending order of SortOrder, so larger values come first.
		upgrades.Sort(UpgradeDescription.CompareSortOrder);
		return upgrades;
	}
}
