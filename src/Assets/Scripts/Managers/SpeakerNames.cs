/// <summary>
/// Seven speaker identities; Commentator is the default zero value.
/// </summary>
public enum SpeakerNames
{
    Commentator,
    Commentatron,
    AnalysisBot,
    NameAnnouncer,
    Emperor,
    Ghost,
    Robot
}
