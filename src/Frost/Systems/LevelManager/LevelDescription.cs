/*
 * Holds one level as parsed from a tab-separated level table by LevelManager.
 */
using System.Collections.Generic;

public class LevelDescription
{
    public string LevelID;

    public string PrefabName;

    public List<EnemyCount> EnemyCounts;

    public MetagameProgress ProgressTrigger;

    public List<LevelTags> LevelTags;

    public DifficultyTier DifficultyTier;
}
