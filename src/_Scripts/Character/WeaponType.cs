/// <summary>
/// Kind of weapon a WeaponModel carries, copied onto its dropped garbage for sorting.
/// </summary>
public enum WeaponType
{
    None,
    Sword,
    Bow
}
