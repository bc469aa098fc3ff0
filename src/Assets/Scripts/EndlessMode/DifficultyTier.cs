/// <summary>
/// Endless-mode tiers Bronze to Diamond, with None as the default zero value.
/// </summary>
public enum DifficultyTier
{
    None,
    Bronze,
    Silver,
    Gold,
    Diamond
}
