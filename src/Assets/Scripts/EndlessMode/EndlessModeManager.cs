/*
 * Maps a count of levels won to a difficulty tier. It walks TierDescriptions in order as
 * back-to-back bands of NumRounds each, and a NumRounds of -1 marks a tier with no end. The other
 * methods build on this lookup to tell whether the current level starts a new tier and to fetch
 * the current tier's description.
 */
using UnityEngine;

public class EndlessModeManager : Singleton<EndlessModeManager>
{
    public EndlessTierDescription[] TierDescriptions;

    public EndlessTierDescription GetNextLevelDifficultyTierDescription(int numLevelsWon)
    {
        int roundsAtCurrentTier = 0;

        for (int i = 0; i < TierDescriptions.Length; i++)
        {
            roundsAtCurrentTier += TierDescriptions[i].NumRounds;
            // With NumRounds of 3, 5 and -1, wins 0-2 map to the first tier, 3-7 to the second
            // (the running total reaches 8), and 8 or more to the third.
            if (numLevelsWon < roundsAtCurrentTier || TierDescriptions[i].NumRounds == -1)
            {
                return TierDescriptions[i];
            }
        }

        // Returns null if every band is finite and the wins go past all of them.
        // GetNextLevelDifficultyTier turns null into DifficultyTier.None.
        Debug.LogError("Could not find a difficulty tier for levels won: " + numLevelsWon);
        return null;
    }

    public DifficultyTier GetNextLevelDifficultyTier(int numLevelsWon)
    {
        EndlessTierDescription tierDescription = GetNextLevelDifficultyTierDescription(numLevelsWon);
        if (tierDescription != null)
        {
            return tierDescription.Tier;
        }
        return DifficultyTier.None;
    }

    public bool IsCurrentLevelFirstInDifficultyTier()
    {
        // Zero wins always counts as the start of a tier, which also keeps the lookup below from
        // being called with -1.
        if (Singleton<LevelManager>.Instance.GetNumberOfLevelsWon() == 0)
        {
            return true;
        }

        DifficultyTier newTier = GetNextLevelDifficultyTier(Singleton<LevelManager>.Instance.GetNumberOfLevelsWon());
        DifficultyTier oldTier = GetNextLevelDifficultyTier(Singleton<LevelManager>.Instance.GetNumberOfLevelsWon()-1);

        return newTier != oldTier;
    }

    public EndlessTierDescription GetCurrentDifficultyDescription()
    {
        // The description is matched by tier value rather than by band index, so the first entry
        // with that tier wins.
        DifficultyTier currentTier = GetNextLevelDifficultyTier(Singleton<LevelManager>.Instance.GetNumberOfLevelsWon());

        for (int i = 0; i < TierDescriptions.Length; i++)
        {
            if (TierDescriptions[i].Tier == currentTier)
            {
                return TierDescriptions[i];
            }
        }

        return null;
    }
}
