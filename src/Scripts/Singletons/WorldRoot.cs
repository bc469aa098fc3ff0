// The root of the game world's objects that stay from level to level (the player among them).
public class WorldRoot : Singleton<WorldRoot>
{
}
