/// <summary>
/// Mode of play, where None, the first member, is the enum's default value.
/// </summary>
public enum GameMode
{
    None,
    Story,
    Endless
}
