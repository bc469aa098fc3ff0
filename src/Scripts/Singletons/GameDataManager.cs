/*
 * Keeps two separate save slots, one for story mode and one for endless mode, plus a list of
 * endless-mode high scores, all read through DataRepository when Initialize runs. Every public
 * accessor goes through getCurrentGameData, which picks the slot from GameFlowManager's current
 * game mode, so a mode must be chosen before any of them is called. Setters change the chosen slot
 * and flag it dirty, and Update writes any dirty slot back once per frame, so several changes in
 * one frame lead to a single save. High scores are not tracked with a dirty flag; they are saved
 * at once when a run is recorded.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Responible for loading, repairing and saving the game data, and providing accessors
/// to all its components.
/// </summary>
public class GameDataManager : Singleton<GameDataManager>
{
    /// <summary>
    /// Saved and loaded under the key "StoryModeData"; it is null until Initialize runs.
    /// </summary>
    private GameData _storyModeData;
    /// <summary>
    /// Saved and loaded under the key "EndlessModeData"; it is picked only when the game mode is
    /// Endless.
    /// </summary>
    private GameData _endlessModeData;
    /// <summary>
    /// Kept in the order set by HighScoreData.CompareByHighScoreDesc after each insertion, and
    /// saved under "EndlessHighScores".
    /// </summary>
    private List<HighScoreData> _endlessHighScores;

    /// <summary>
    /// Must run before any other member is used. GameFlowManager.Start calls it after
    /// HumanFactsManager.Initialize, which createNewGameData depends on for its random fact set.
    /// </summary>
    public void Initialize()
    {
        if (DataRepository.Instance.TryLoad<GameData>("StoryModeData", out _storyModeData))
        {
            // Loaded data goes through RepairAnyMissingFields before use; a failed load instead
            // builds a fresh default record.
            _storyModeData.RepairAnyMissingFields();
        } else {
            _storyModeData = createNewGameData();
        }

        if (DataRepository.Instance.TryLoad<GameData>("EndlessModeData", out _endlessModeData))
        {
            _endlessModeData.RepairAnyMissingFields();
        } else {
            _endlessModeData = createNewGameData();
        }
        
        // If there is no saved list, an empty one is used, so callers never get null back.
        if (!DataRepository.Instance.TryLoad<List<HighScoreData>>("EndlessHighScores", out _endlessHighScores))
        {
            _endlessHighScores = new List<HighScoreData>();
        }
    }

    /// <summary>
    /// Every counter starts at zero, upgrades come from UpgradeManager's defaults and a random
    /// human fact set is drawn. The record is marked dirty so the next Update saves it even though
    /// nothing has changed it yet.
    /// </summary>
    private GameData createNewGameData()
    {
        var gameData = new GameData();
        gameData.NumClones = 0;
        gameData.NumLevelsWon = 0;
        gameData.AvailableSkillPoints = 0;
        gameData.PlayerUpgrades = UpgradeManager.Instance.CreateDefaultPlayerUpgrades();
        gameData.HumanFacts = HumanFactsManager.Instance.GetRandomFactSet();
        gameData.LevelIDsBeatenThisPlaythrough = new List<string>();
        gameData.LevelPrefabsBeatenThisPlaythrough = new List<string>();
        gameData.SetDirty(true);

        return gameData;
    }

    /// <summary>
    /// The null checks cover frames that run before Initialize has filled the slots. Only the dirty
    /// flag decides whether a slot is written, so a setter that skips setDirty will not be saved.
    /// </summary>
    private void Update()
    {
        if (_storyModeData != null && _storyModeData.IsDirty())
        {
            DataRepository.Instance.Save(_storyModeData, "StoryModeData");
            _storyModeData.SetDirty(false);
        }
        if (_endlessModeData != null && _endlessModeData.IsDirty())
        {
            DataRepository.Instance.Save(_endlessModeData, "EndlessModeData");
            _endlessModeData.SetDirty(false);
        }
    }

    /// <summary>
    /// Calls GetCurrentGameMode and returns the matching slot. When the mode is None it logs an
    /// error and returns null, so every accessor here is only valid once a game mode is set.
    /// </summary>
    private GameData getCurrentGameData()
    {
        if (GameFlowManager.Instance.GetCurrentGameMode() == GameMode.Story)
        {
            return _storyModeData;
        } else if (GameFlowManager.Instance.GetCurrentGameMode() == GameMode.Endless) {
            return _endlessModeData;
        } else {
            Debug.LogError("getCurrentGameData - Game Mode not set!");
            return null;
        }
    }

    private void setDirty()
    {
        getCurrentGameData().SetDirty(true);
    }

    public void SetNumClones(int numClones)
    {
        getCurrentGameData().NumClones = numClones;
        setDirty();
    }

    public void IncreaseNumClones(int numToAdd)
    {
        getCurrentGameData().NumClones += numToAdd;
        setDirty();
    }

    public int GetNumClones()
    {
        return getCurrentGameData().NumClones;
    }

    /// <summary>
    /// Adds to both lists, so a level won twice appears twice. The prefab name comes from
    /// LevelManager's current level description, not from the saved data.
    /// </summary>
    public void MarkCurrentLevelAsWon()
    {
        var gameData = getCurrentGameData();
        gameData.LevelIDsBeatenThisPlaythrough.Add(gameData.CurentLevelID);
        gameData.LevelPrefabsBeatenThisPlaythrough.Add(LevelManager.Instance.GetCurrentLevelDescription().PrefabName);
        setDirty();
    }

    public void ClearLevelsWon()
    {
        var gameData = getCurrentGameData();
        gameData.LevelIDsBeatenThisPlaythrough = new List<string>();
        gameData.LevelPrefabsBeatenThisPlaythrough = new List<string>();
        setDirty();
    }

    /// <summary>
    /// Only checks whether the ID is present; use GetNumTimesPlayedLevel for a count.
    /// </summary>
    public bool HasPlayedLevel(string levelID)
    {
        return getCurrentGameData().LevelIDsBeatenThisPlaythrough.Contains(levelID);
    }

    public void SetCurrentLevelID(string levelID)
    {
        var gameData = getCurrentGameData();
        gameData.CurentLevelID = levelID;
        setDirty();
    }

    public string GetCurrentLevelID()
    {
        return getCurrentGameData().CurentLevelID;
    }

    /// <summary>
    /// Counts entries rather than distinct levels, so winning the same level twice counts as 2.
    /// </summary>
    public int GetNumberOfLevelsWon()
    {
        return getCurrentGameData().LevelIDsBeatenThisPlaythrough.Count;
    }

    /// <summary>
    /// Does a linear count of exact string matches. For example, the list ["A","B","A"] with "A"
    /// gives 2.
    /// </summary>
    public int GetNumTimesPlayedLevelPrefab(string prefabName)
    {
        var list = getCurrentGameData().LevelPrefabsBeatenThisPlaythrough;
        int result = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == prefabName)
            {
                result++;
            }
        }
        return result;
    }

    public int GetNumTimesPlayedLevel(string levelID)
    {
        int result = 0;
        var list = getCurrentGameData().LevelIDsBeatenThisPlaythrough;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == levelID)
            {
                result++;
            }
        }
        return result;
    }

    public void ResetPlayerUpgrades()
    {
        getCurrentGameData().PlayerUpgrades = UpgradeManager.Instance.CreateDefaultPlayerUpgrades();
        setDirty();
    }

    public void SetAvailableSkillPoints(int value)
    {
        var gameData = getCurrentGameData();
        gameData.AvailableSkillPoints = value;
        setDirty();
        // The event is dispatched after the value is stored, so listeners read the new value.
        GlobalEventManager.Instance.Dispatch(GlobalEvents.AvailableSkillPointsChanged);
    }

    public int GetAvailableSkillPoints()
    {
        return getCurrentGameData().AvailableSkillPoints;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy. Edits made through it are not marked dirty, so only
    /// SetUpgradeLevel flags such a change for saving.
    /// </summary>
    public Dictionary<UpgradeType, int> GetPlayerUpgradeDictionary()
    {
        return getCurrentGameData().PlayerUpgrades;
    }

    public void SetUpgradeLevel(UpgradeType upgradeType, int level)
    {
        var playerUpgrades = getCurrentGameData().PlayerUpgrades;
        playerUpgrades[upgradeType] = level;
        setDirty();
    }

    public void SetHumanFacts(HumanFactSet humanFacts)
    {
        var gameData = getCurrentGameData();
        gameData.HumanFacts = humanFacts;
        setDirty();
        GlobalEventManager.Instance.Dispatch(GlobalEvents.HumanFactsGenerated);
    }

    public HumanFactSet GetHumanFacts()
    {
        return getCurrentGameData().HumanFacts;
    }

    /// <summary>
    /// Always reads the endless slot, but the level count comes from GetNumberOfLevelsWon, which
    /// uses the current mode's slot. A run with 3 levels won is recorded as LevelReached 4. The
    /// fact set is copied so the record doesn't share an object with the live save data. The list
    /// is saved right away instead of waiting for Update.
    /// </summary>
    public HighScoreData SaveCurrentEndlessDataAsHighScore()
    {
        var bestScore = new HighScoreData();
        bestScore.HumanFacts = _endlessModeData.HumanFacts.Copy();
        bestScore.LevelReached = GetNumberOfLevelsWon() + 1;
        _endlessHighScores.Add(bestScore);
        _endlessHighScores.Sort(HighScoreData.CompareByHighScoreDesc);
        DataRepository.Instance.Save(_endlessHighScores, "EndlessHighScores");
        return bestScore;
    }

    /// <summary>
    /// Returns the stored list itself, not a copy.
    /// </summary>
    public List<HighScoreData> GetEndlessHighScores()
    {
        return _endlessHighScores;
    }
}
