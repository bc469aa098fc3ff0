/// <summary>
/// Keys for the upgrades a robot can own, in the form GetUpgrade takes them.
/// </summary>
public enum UpgradeType
{
    BowUnlock,
    KickUnlock,
    Jetpack,
    Clone,
    EnergyCapacity,
    EnergyRecharge,
    ArrowWidth,
    KickPower,
    GetUp,
    BlockSwords,
    UnbalanceOpponent,
    GoodForm,
    BlockProjectiles
}
