/// <summary>
/// Three block reactions, from None, the default zero value, to KnockAsideHard.
/// </summary>
public enum BlockReaction
{
    None,
    KnockAside,
    KnockAsideHard
}
