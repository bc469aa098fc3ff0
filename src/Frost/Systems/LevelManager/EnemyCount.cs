/// <summary>
/// Pairs an enemy type with how many of it a level spawns.
/// </summary>
public class EnemyCount
{
    public EnemyType EnemyType;

    public int Count;
}
