/// <summary>
/// Stages of metagame progress, from none up to the emperor's arrival.
/// </summary>
public enum MetagameProgress
{
    P0_None,
    P1_EmperorArrived
}
