/// <summary>
/// Singleton whose transform holds spawned levels until LevelManager clears them.
/// </summary>
public class LevelSpecificWorldRoot : Singleton<LevelSpecificWorldRoot>
{
}
