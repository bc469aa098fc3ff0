/// <summary>
/// Five garbage states in declared order; ReadyToCollect is the default zero value.
/// </summary>
public enum GarbageState
{
    ReadyToCollect,
    BeingCollected,
    BeingSorted,
    Sorted,
    InGarbageShute
}
