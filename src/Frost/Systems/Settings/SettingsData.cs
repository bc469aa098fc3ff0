/// <summary>
/// Player settings and one-time flags saved as one record by SettingsManager. HasMigratedFrom04
/// marks records whose commentator volume has already been reset once.
/// </summary>
public class SettingsData
{
    public float MouseSensitivity;

    public bool InvertMouse;

    public string QualityName;

    public int ScreenResolutionWidth;

    public int ScreenResolutionHeight;

    public float SoundVolume;

    public float MusicVolume;

    public float CommentatorVolume;

    public bool ShowSubtitles;

    public bool HasSentFeedback;

    public bool HasSeenTutorialOverlay;

    public bool HasSeenTutorialOverlayBow;

    public bool HasSeenTutorialOverlayJetpack;

    public bool HasMigratedFrom04;
}
