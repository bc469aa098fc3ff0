/// <summary>
/// Fourteen enemy kinds; the values follow declaration order, so Swordsman1 is 0 and
/// HappyGarbageRobot is 13.
/// </summary>
public enum EnemyType
{
    Swordsman1,
    Swordsman2,
    Swordsman3,
    Sprinter1,
    Sprinter2,
    Bowman1,
    Bowman2,
    Bowman3,
    Bowman2_Stationary,
    SprinterBowman,
    SummonWalker,
    Spidertron5000,
    Spidertron6000,
    HappyGarbageRobot
}
