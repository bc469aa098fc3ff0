/*
 * Owns the persisted SettingsData. Initialize either loads it, applying the saved quality and
 * resolution, or builds a new record from the inspector defaults. Each setter writes one field and
 * saves the whole record, and some also apply the value to Unity or dispatch a change event.
 * Getters read _data directly, so Initialize must run first. Update watches the monitor resolution
 * and, when it changes, adopts it as the game resolution.
 */
using UnityEngine;

public class SettingsManager : Singleton<SettingsManager>
{
    public float MinMouseSensitivity;

    public float MaxMouseSensitivity;

    public float DefaultMouseSensitivity;

    public bool DefaultInvertMouse;

    public bool DefaultSubtitles;

    public float DefaultSoundVolume;

    public float DefaultMusicVolume;

    public float DefaultCommentatorVolume;

    private SettingsData _data;

    /// <summary>
    /// The monitor resolution seen on the previous check, which Update compares against each frame.
    /// </summary>
    private int _screenWidthLastFrame;

    private int _screenHeightLastFrame;

    public override void Awake()
    {
        base.Awake();
        // Seeding here means Update sees no change until the resolution really changes, so it does
        // not reach SetResolution while _data is still null.
        _screenWidthLastFrame = Screen.currentResolution.width;
        _screenHeightLastFrame = Screen.currentResolution.height;
    }

    public void Initialize()
    {
        if (Singleton<DataRepository>.Instance.TryLoad<SettingsData>("SettingsData", out _data))
        {
            // The saved quality is matched by name, so a level that has been renamed or removed
            // falls back to the last entry.
            QualitySettings.SetQualityLevel(GetSavedQualityIndex());
            Screen.SetResolution(_data.ScreenResolutionWidth, _data.ScreenResolutionHeight, Screen.fullScreen);
            // A loaded record without the flag gets its commentator volume reset to the default
            // once. The flag is then saved, so later loads keep the player's value.
            if (!_data.HasMigratedFrom04)
            {
                _data.CommentatorVolume = DefaultCommentatorVolume;
                _data.HasMigratedFrom04 = true;
                saveData();
            }
        }
        else
        {
            _data = new SettingsData();
            _data.MouseSensitivity = DefaultMouseSensitivity;
            _data.InvertMouse = DefaultInvertMouse;
            // A new record captures the current quality name and window size rather than inspector
            // defaults.
            _data.QualityName = QualitySettings.names[QualitySettings.GetQualityLevel()];
            _data.ScreenResolutionWidth = Screen.width;
            _data.ScreenResolutionHeight = Screen.height;
            _data.ShowSubtitles = DefaultSubtitles;
            _data.SoundVolume = DefaultSoundVolume;
            _data.MusicVolume = DefaultMusicVolume;
            _data.CommentatorVolume = DefaultCommentatorVolume;
            _data.HasMigratedFrom04 = true;
            saveData();
        }
        // Re-read after the saved resolution is applied, so Update treats the current value as its
        // baseline.
        _screenWidthLastFrame = Screen.currentResolution.width;
        _screenHeightLastFrame = Screen.currentResolution.height;
    }

    /// <summary>
    /// Clears only the three tutorial flags, leaves every other setting alone, and does nothing
    /// before Initialize.
    /// </summary>
    public void ResetData()
    {
        if (_data != null)
        {
            _data.HasSeenTutorialOverlay = false;
            _data.HasSeenTutorialOverlayBow = false;
            _data.HasSeenTutorialOverlayJetpack = false;
            saveData();
        }
    }

    private void saveData()
    {
        Singleton<DataRepository>.Instance.Save(_data, "SettingsData");
    }

    public void SetMouseSensitivity(float value)
    {
        _data.MouseSensitivity = value;
        saveData();
    }

    public void SetInvertMouse(bool value)
    {
        _data.InvertMouse = value;
        saveData();
    }

    public float GetMouseSensitivity()
    {
        return _data.MouseSensitivity;
    }

    public bool GetInvertMouse()
    {
        return _data.InvertMouse;
    }

    public string[] GetScreenResolutionStrings()
    {
        // Entries line up index by index with Screen.resolutions. The monitor's current mode gets
        // a suffix, for example "1920 x 1080 (native)".
        string[] resolutionStrings = new string[Screen.resolutions.Length];
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Resolution resolution = Screen.resolutions[i];
            resolutionStrings[i] = resolution.width + " x " + resolution.height;
            if (Screen.currentResolution.width == resolution.width && Screen.currentResolution.height == resolution.height)
            {
                resolutionStrings[i] += " (native)";
            }
        }
        return resolutionStrings;
    }

    /// <summary>
    /// Matches against the window size, not the monitor. If several entries share that size, the
    /// first index is returned, and -1 means no listed mode matches.
    /// </summary>
    public int GetCurrentScreenResolutionIndex()
    {
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Resolution resolution = Screen.resolutions[i];
            if (Screen.width == resolution.width && Screen.height == resolution.height)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The index must be within QualitySettings.names, otherwise the lookup throws before anything
    /// is saved or applied.
    /// </summary>
    public void SetQuality(int qualityIndex)
    {
        _data.QualityName = QualitySettings.names[qualityIndex];
        saveData();
        QualitySettings.SetQualityLevel(qualityIndex, applyExpensiveChanges: true);
    }

    public int GetSavedQualityIndex()
    {
        for (int i = 0; i < QualitySettings.names.Length; i++)
        {
            if (QualitySettings.names[i] == _data.QualityName)
            {
                return i;
            }
        }
        // An unmatched name returns the last index; with six levels that is 5.
        return QualitySettings.names.Length - 1;
    }

    public void SetResolution(int width, int height)
    {
        _data.ScreenResolutionWidth = width;
        _data.ScreenResolutionHeight = height;
        saveData();
        // The current full-screen state is kept, and only the size changes.
        Screen.SetResolution(width, height, Screen.fullScreen);
    }

    public bool ShouldShowSubtitles()
    {
        return _data.ShowSubtitles;
    }

    public void SetShouldShowSubtitles(bool value)
    {
        _data.ShowSubtitles = value;
        saveData();
    }

    public float GetSoundVolume()
    {
        return _data.SoundVolume;
    }

    public float GetMusicVolume()
    {
        return _data.MusicVolume;
    }

    public float GetCommentatorVolume()
    {
        return _data.CommentatorVolume;
    }

    public void SetSoundVolume(float value)
    {
        _data.SoundVolume = value;
        saveData();
        Singleton<GlobalEventManager>.Instance.Dispatch("SoundVolumeChanged");
    }

    public void SetMusicVolume(float value)
    {
        _data.MusicVolume = value;
        saveData();
        Singleton<GlobalEventManager>.Instance.Dispatch("MusicVolumeChanged");
    }

    public void SetCommentatorVolume(float value)
    {
        _data.CommentatorVolume = value;
        saveData();
        Singleton<GlobalEventManager>.Instance.Dispatch("CommentatorVolumeChanged");
    }

    public bool HasSentFeedback()
    {
        return _data.HasSentFeedback;
    }

    public void SetHasSentFeedback()
    {
        _data.HasSentFeedback = true;
        saveData();
    }

    public bool HasSeenTutorialOverlay()
    {
        return _data.HasSeenTutorialOverlay;
    }

    public void MarkTutorialOverlaySeen()
    {
        _data.HasSeenTutorialOverlay = true;
        saveData();
    }

    public bool HasSeenTutorialOverlayBow()
    {
        return _data.HasSeenTutorialOverlayBow;
    }

    public void MarkTutorialOverlayBowSeen()
    {
        _data.HasSeenTutorialOverlayBow = true;
        saveData();
    }

    public bool HasSeenJetpackTutorial()
    {
        return _data.HasSeenTutorialOverlayJetpack;
    }

    public void MarkTutorialOverlayJetpackSeen()
    {
        _data.HasSeenTutorialOverlayJetpack = true;
        saveData();
    }

    private void Update()
    {
        // When the monitor resolution changes, it is saved and applied as the game resolution, and
        // then becomes the new baseline.
        if (Screen.currentResolution.width != _screenWidthLastFrame || Screen.currentResolution.height != _screenHeightLastFrame)
        {
            SetResolution(Screen.currentResolution.width, Screen.currentResolution.height);
            _screenWidthLastFrame = Screen.currentResolution.width;
            _screenHeightLastFrame = Screen.currentResolution.height;
        }
    }
}
