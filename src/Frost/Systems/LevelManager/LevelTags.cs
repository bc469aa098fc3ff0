/// <summary>
/// Tags that a level can carry, with GarbageEscape as the single value.
/// </summary>
public enum LevelTags
{
    GarbageEscape
}
