// None: not garbage (a character still alive).
public enum GarbageState
{
    None,
    ReadyToCollect,
    BeingCollected,
    BeingSorted,
    Sorted,
    InGarbageShute
}
