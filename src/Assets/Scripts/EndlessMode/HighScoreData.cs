/// <summary>
/// Stores a run's level reached and its human. CompareByHighScoreDesc orders higher LevelReached
/// first, returning 1 when h2 is higher.
/// </summary>
public class HighScoreData
{
    public int LevelReached;
    public HumanFactSet HumanFacts;

    public static int CompareByHighScoreDesc(HighScoreData h1, HighScoreData h2)
    {
        if (h2.LevelReached > h1.LevelReached)
        {
            return 1;
        }
        else if (h2.LevelReached < h1.LevelReached)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }
}
