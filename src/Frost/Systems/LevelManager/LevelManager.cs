/*
 * Loads two tab-separated level tables, story and endless, from Resources at Awake. It then looks
 * up, picks and spawns levels from whichever table the current game mode selects. The chosen level
 * ID and the win count are stored in GameDataManager; this class keeps only the parsed tables, the
 * last spawned ID and the spawned level transform. Story mode walks its table in row order, while
 * endless mode asks EndlessModeManager for a difficulty tier and picks randomly among the
 * least-played levels in it. SpawnCurrentLevel instantiates the prefab under
 * LevelSpecificWorldRoot, places enemies on matching spawn points and dispatches events;
 * CleanUpLevel destroys everything under that root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : Singleton<LevelManager>
{
    public string PathUnderAssets;

    public string EndlessPathUnderAssets;

    private List<LevelDescription> _storyModeLevels;

    private List<LevelDescription> _endlessLevels;

    private Transform _currentLevelTransform;

    /// <summary>
    /// Set only when a level is spawned, so tag queries keep describing the level on screen even
    /// after PickNextLevel has moved the stored current ID on.
    /// </summary>
    private string _lastSpawnedLevelID;

    public override void Awake()
    {
        base.Awake();
        // Both tables must load here. If a resource is not a TextAsset, the as-cast yields null
        // and reading its text throws during Awake.
        parseLevelSpreadSheets();
    }

    public bool HasPassedFirstLevel()
    {
        return Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon() > 0;
    }

    public int GetNumberOfLevelsWon()
    {
        return Singleton<GameDataManager>.Instance.GetNumberOfLevelsWon();
    }

    public string GetLastSpawnedLevelID()
    {
        return _lastSpawnedLevelID;
    }

    /// <summary>
    /// Only Story and Endless have tables, and any other mode throws. Every lookup, pick and spawn
    /// goes through this method, so all of them share that rule.
    /// </summary>
    private List<LevelDescription> getLevelDescriptions()
    {
        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story)
        {
            return _storyModeLevels;
        }
        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless)
        {
            return _endlessLevels;
        }
        throw new NotImplementedException("getLevelDescriptions does not support game mode " + Singleton<GameFlowManager>.Instance.GetCurrentGameMode());
    }

    public LevelDescription GetCurrentLevelDescription()
    {
        return getLevelWithID(Singleton<GameDataManager>.Instance.GetCurrentLevelID());
    }

    public LevelDescription GetLastSpawnedLevelDescription()
    {
        return getLevelWithID(_lastSpawnedLevelID);
    }

    /// <summary>
    /// The current ID is cleared first so story mode restarts at row 0. For endless mode,
    /// PickNextLevel then chooses a tier with a win count of zero, as at the start of a run.
    /// </summary>
    public void ResetCurrentLevelToStart()
    {
        Singleton<GameDataManager>.Instance.ClearLevelsWon();
        Singleton<GameDataManager>.Instance.SetCurrentLevelID(null);
        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story)
        {
            Singleton<GameDataManager>.Instance.SetCurrentLevelID(getLevelDescriptions()[0].LevelID);
        }
        else
        {
            PickNextLevel();
        }
    }

    public void MarkCurrentLevelAsWon()
    {
        Singleton<GameDataManager>.Instance.MarkCurrentLevelAsWon();
    }

    /// <summary>
    /// newLevelID stays null when story mode is on its last row or its current ID is unknown, or
    /// when the endless tier has no rows. In those cases the stored ID is left unchanged rather
    /// than cleared.
    /// </summary>
    public void PickNextLevel()
    {
        string newLevelID = null;
        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Story)
        {
            newLevelID = getLevelIDAfterCurrentLevel();
        }
        else if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless)
        {
            DifficultyTier nextLevelDifficultyTier = Singleton<EndlessModeManager>.Instance.GetNextLevelDifficultyTier(GetNumberOfLevelsWon());
            newLevelID = getRandomLeastPlayedLevelIDInTier(nextLevelDifficultyTier);
        }
        if (newLevelID != null)
        {
            Singleton<GameDataManager>.Instance.SetCurrentLevelID(newLevelID);
        }
    }

    /// <summary>
    /// Example: with rows A, B and C and current B, index 1 yields C. With current C, index 2 plus
    /// 1 is not below 3, so the method returns null. A null current ID starts at row 0.
    /// </summary>
    private string getLevelIDAfterCurrentLevel()
    {
        string currentLevelID = Singleton<GameDataManager>.Instance.GetCurrentLevelID();
        if (currentLevelID == null)
        {
            return getLevelDescriptions()[0].LevelID;
        }
        LevelDescription currentLevelDescription = getLevelWithID(currentLevelID);
        if (currentLevelDescription != null)
        {
            List<LevelDescription> levelDescriptions = getLevelDescriptions();
            int currentLevelIndex = levelDescriptions.IndexOf(currentLevelDescription);
            if (currentLevelIndex + 1 < levelDescriptions.Count)
            {
                return levelDescriptions[currentLevelIndex + 1].LevelID;
            }
        }
        return null;
    }

    private string getRandomLeastPlayedLevelIDInTier(DifficultyTier difficultyTier)
    {
        List<LevelDescription> levelDescriptions = getLevelDescriptions();
        List<LevelDescription> leastPlayedLevels = new List<LevelDescription>();
        // A value of -1 means no level in the tier has been scored yet, so the first match always
        // becomes the starting minimum.
        int lowestPlayCount = -1;
        for (int i = 0; i < levelDescriptions.Count; i++)
        {
            if (levelDescriptions[i].DifficultyTier == difficultyTier)
            {
                // A level's own plays weigh 100 times its prefab's plays, so the level count
                // usually dominates. Example: a never-played level whose prefab has 5 plays scores
                // 5, while a level played once with a prefab count of 1 scores 101, so the first
                // level wins.
                int totalPlayCount = Singleton<GameDataManager>.Instance.GetNumTimesPlayedLevel(levelDescriptions[i].LevelID) * 100 + Singleton<GameDataManager>.Instance.GetNumTimesPlayedLevelPrefab(levelDescriptions[i].PrefabName);
                // A strictly lower score restarts the candidate list, and an equal score joins it.
                // Every level tied at the minimum can therefore be drawn.
                if (lowestPlayCount == -1 || totalPlayCount < lowestPlayCount)
                {
                    lowestPlayCount = totalPlayCount;
                    leastPlayedLevels.Clear();
                    leastPlayedLevels.Add(levelDescriptions[i]);
                }
                else if (totalPlayCount == lowestPlayCount)
                {
                    leastPlayedLevels.Add(levelDescriptions[i]);
                }
            }
        }
        if (leastPlayedLevels.Count > 0)
        {
            // Unity's integer Random.Range excludes its upper bound, so any index from 0 to Count
            // minus 1 can be chosen.
            return leastPlayedLevels[UnityEngine.Random.Range(0, leastPlayedLevels.Count)].LevelID;
        }
        Debug.LogError("Not enough levels set up for Difficulty Tier: " + difficultyTier);
        return null;
    }

    /// <summary>
    /// Levels tagged GarbageEscape skip the elevator return, and the check uses the last spawned
    /// level rather than the current one.
    /// </summary>
    public bool ShouldReturnToElevatorAfterVictory()
    {
        return !LastSpawnedLevelHasTag(LevelTags.GarbageEscape);
    }

    public bool LastSpawnedLevelHasTag(LevelTags tag)
    {
        // Returns false when nothing has been spawned yet or the spawned ID is not in the active
        // mode's table.
        LevelDescription lastSpawnedLevelDescription = GetLastSpawnedLevelDescription();
        if (lastSpawnedLevelDescription != null)
        {
            for (int i = 0; i < lastSpawnedLevelDescription.LevelTags.Count; i++)
            {
                if (lastSpawnedLevelDescription.LevelTags[i] == tag)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SpawnCurrentLevel()
    {
        LevelDescription currentLevelDescription = GetCurrentLevelDescription();
        // Picks a level when the stored ID is empty or unknown in this mode. If picking also
        // fails, the second lookup returns null and reading its LevelID throws.
        if (string.IsNullOrEmpty(Singleton<GameDataManager>.Instance.GetCurrentLevelID()) || currentLevelDescription == null)
        {
            PickNextLevel();
        }
        currentLevelDescription = GetCurrentLevelDescription();
        _lastSpawnedLevelID = currentLevelDescription.LevelID;
        Transform levelPrefab = Resources.Load<Transform>("Prefabs/Levels/" + currentLevelDescription.PrefabName);
        _currentLevelTransform = Instantiate(levelPrefab);
        // With worldPositionStays false, the prefab keeps its authored local layout under the
        // root. Parenting it there is also what lets CleanUpLevel remove it.
        _currentLevelTransform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
        // Collected once, before any point is used or deactivated. Filtering by activeSelf later
        // is what stops an earlier enemy row from reusing a point.
        SpawnPoint[] allSpawnPoints = FindObjectsOfType<SpawnPoint>();
        Singleton<CharacterTracker>.Instance.ResetEnemySpawnedCount();
        for (int i = 0; i < currentLevelDescription.EnemyCounts.Count; i++)
        {
            EnemyCount enemyCount = currentLevelDescription.EnemyCounts[i];
            List<SpawnPoint> activeSpawnPoints = getActiveSpawnPointsOfType(allSpawnPoints, enemyCount.EnemyType);
            // Each enemy takes a random unused point, which is removed and deactivated. When the
            // points run out, the rest of that count is not spawned. Example: rows Swordsman1×2
            // and Swordsman2×3 with four swordsman points spawn 2 and then only 2.
            for (int j = 0; j < enemyCount.Count && activeSpawnPoints.Count > 0; j++)
            {
                int randomIndex = UnityEngine.Random.Range(0, activeSpawnPoints.Count);
                SpawnPoint selectedSpawnPoint = activeSpawnPoints[randomIndex];
                activeSpawnPoints.RemoveAt(randomIndex);
                selectedSpawnPoint.gameObject.SetActive(false);
                Transform enemyCharacter = Singleton<EnemyFactory>.Instance.SpawnEnemy(enemyCount.EnemyType, selectedSpawnPoint.transform.position, Singleton<ArenaLiftManager>.Instance.Lift.transform.position);
                Singleton<AIManager>.Instance.OnEnemySpawnedFromSpawnPoint(enemyCharacter);
            }
        }
        // Every spawn point, used or not, is hidden once spawning ends.
        for (int k = 0; k < allSpawnPoints.Length; k++)
        {
            allSpawnPoints[k].gameObject.SetActive(false);
        }
        Singleton<GlobalEventManager>.Instance.Dispatch("LevelSpawned");
        // A blank trigger column leaves the enum at its zero default, and that default sends no
        // progress event.
        if (currentLevelDescription.ProgressTrigger != 0)
        {
            Singleton<GlobalEventManager>.Instance.Dispatch("LevelSpawnedWithProgressTrigger", currentLevelDescription.ProgressTrigger);
        }
    }

    /// <summary>
    /// Variant enemy types share their base type's spawn points. For example, Sprinter2 draws from
    /// Swordsman1 points, Bowman2_Stationary from Bowman1, and Spidertron6000 from SummonWalker.
    /// Any other type matches only points of its own type.
    /// </summary>
    private List<SpawnPoint> getActiveSpawnPointsOfType(SpawnPoint[] allSpawnPoints, EnemyType enemyType)
    {
        if (enemyType == EnemyType.Swordsman2 || enemyType == EnemyType.Swordsman3 || enemyType == EnemyType.Sprinter1 || enemyType == EnemyType.Sprinter2)
        {
            enemyType = EnemyType.Swordsman1;
        }
        if (enemyType == EnemyType.Bowman2 || enemyType == EnemyType.Bowman3 || enemyType == EnemyType.SprinterBowman || enemyType == EnemyType.Bowman2_Stationary)
        {
            enemyType = EnemyType.Bowman1;
        }
        if (enemyType == EnemyType.Spidertron5000 || enemyType == EnemyType.Spidertron6000)
        {
            enemyType = EnemyType.SummonWalker;
        }
        List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
        for (int i = 0; i < allSpawnPoints.Length; i++)
        {
            if (allSpawnPoints[i].EnemyType == enemyType && allSpawnPoints[i].gameObject.activeSelf)
            {
                spawnPoints.Add(allSpawnPoints[i]);
            }
        }
        return spawnPoints;
    }

    /// <summary>
    /// Unity defers Destroy until the end of the frame, so childCount stays the same during the
    /// loop and every child is visited once.
    /// </summary>
    public void CleanUpLevel()
    {
        Transform worldRoot = Singleton<LevelSpecificWorldRoot>.Instance.transform;
        for (int i = 0; i < worldRoot.childCount; i++)
        {
            Destroy(worldRoot.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Linear search by exact string match in the active mode's table. A null or unknown ID returns
    /// null.
    /// </summary>
    private LevelDescription getLevelWithID(string levelID)
    {
        List<LevelDescription> levelDescriptions = getLevelDescriptions();
        for (int i = 0; i < levelDescriptions.Count; i++)
        {
            if (levelDescriptions[i].LevelID == levelID)
            {
                return levelDescriptions[i];
            }
        }
        return null;
    }

    private void parseLevelSpreadSheets()
    {
        _storyModeLevels = parseLevelSpreadSheet(PathUnderAssets);
        _endlessLevels = parseLevelSpreadSheet(EndlessPathUnderAssets);
    }

    private List<LevelDescription> parseLevelSpreadSheet(string levelResourceName)
    {
        string text = (Resources.Load(levelResourceName) as TextAsset).text;
        // Splitting on each character of the newline sequence can leave empty entries between "\r"
        // and "\n"; the blank-line check below drops them. The first line is treated as a header
        // and skipped.
        string[] lines = text.Split(Environment.NewLine.ToCharArray());
        List<LevelDescription> levelDescriptions = new List<LevelDescription>();
        LevelDescription currentLevelDescription = null;
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Trim().Length == 0)
            {
                continue;
            }
            string[] columns = lines[i].Split("\t".ToCharArray());
            // A non-blank first column starts a new level. Rows with a blank first column add to
            // the level above, for example extra enemy rows, and rows before any level are
            // ignored.
            if (!string.IsNullOrEmpty(columns[0].Trim()))
            {
                currentLevelDescription = new LevelDescription();
                currentLevelDescription.EnemyCounts = new List<EnemyCount>();
                currentLevelDescription.LevelTags = new List<LevelTags>();
                levelDescriptions.Add(currentLevelDescription);
                currentLevelDescription.LevelID = columns[0].Trim();
            }
            if (currentLevelDescription == null)
            {
                continue;
            }
            // Every non-blank row reads columns 1 to 6, so it needs at least seven tab-separated
            // cells. Enum cells must hold a valid member name, and a count cell is required
            // whenever an enemy type is given.
            if (!string.IsNullOrEmpty(columns[1].Trim()))
            {
                // Tier, prefab and trigger are overwritten by any later non-blank cell for the
                // same level, while enemies and tags accumulate across its rows.
                currentLevelDescription.DifficultyTier = (DifficultyTier)Enum.Parse(typeof(DifficultyTier), columns[1].Trim());
            }
            if (!string.IsNullOrEmpty(columns[2].Trim()))
            {
                currentLevelDescription.PrefabName = columns[2].Trim();
            }
            if (!string.IsNullOrEmpty(columns[3].Trim()))
            {
                EnemyCount enemyCount = new EnemyCount();
                currentLevelDescription.EnemyCounts.Add(enemyCount);
                enemyCount.EnemyType = (EnemyType)Enum.Parse(typeof(EnemyType), columns[3].Trim());
                enemyCount.Count = int.Parse(columns[4].Trim());
            }
            if (!string.IsNullOrEmpty(columns[5].Trim()))
            {
                currentLevelDescription.ProgressTrigger = (MetagameProgress)Enum.Parse(typeof(MetagameProgress), columns[5].Trim());
            }
            if (!string.IsNullOrEmpty(columns[6].Trim()))
            {
                // One cell can hold several comma-separated tags, and each one is parsed as a
                // LevelTags name.
                string[] levelTagStrings = columns[6].Trim().Split(',');
                for (int j = 0; j < levelTagStrings.Length; j++)
                {
                    currentLevelDescription.LevelTags.Add((LevelTags)Enum.Parse(typeof(LevelTags), levelTagStrings[j]));
                }
            }
        }
        return levelDescriptions;
    }
}
