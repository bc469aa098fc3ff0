/// <summary>
/// The three places the arena lift can stand, at start, upgrade room or arena.
/// </summary>
public enum ArenaLiftPosition
{
    StartArea,
    UpgradeRoom,
    Arena
}
