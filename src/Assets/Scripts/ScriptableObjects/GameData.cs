/*
 * Holds the saved progression and playthrough state. RepairAnyMissingFields replaces null
 * collections with empty ones, such as after loading data that lacked them, so later code can use
 * them directly. The dirty flag is only set and read by callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameData
{
    // Player Progression
    public int NumClones = 0;
    public int NumLevelsWon = 0;
    public Dictionary<UpgradeType, int> PlayerUpgrades;
    public int AvailableSkillPoints = 0;

    // Novelty
    public HumanFactSet HumanFacts;
    public string CurentLevelID;

    public List<string> LevelIDsBeatenThisPlaythrough; 
    public List<string> LevelPrefabsBeatenThisPlaythrough;

    /// <summary>
    /// Set and cleared only through SetDirty, which marks that the data has unsaved changes.
    /// </summary>
    private bool _isDirty = false;

    public void RepairAnyMissingFields()
    {
        if (PlayerUpgrades == null)
        {
            PlayerUpgrades = new Dictionary<UpgradeType, int>();
        }
        if (LevelIDsBeatenThisPlaythrough == null)
        {
            LevelIDsBeatenThisPlaythrough = new List<string>();
        }
        if (LevelPrefabsBeatenThisPlaythrough == null)
        {
            LevelPrefabsBeatenThisPlaythrough = new List<string>();
        }
    }

    public void SetDirty(bool value)
    {
        _isDirty = value;
    }

    public bool IsDirty()
    {
        return _isDirty;
    }
}
