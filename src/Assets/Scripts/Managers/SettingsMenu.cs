/*
 * Fills the settings panel from SettingsManager and QualitySettings when it is shown, and pushes
 * each control change back to SettingsManager. The populated flag stops the invert-mouse and
 * sensitivity handlers from writing while populateSettings assigns values. A shared timestamp
 * throttles the audible volume test clips, and Hide asks GameUIRoot to refresh the cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SettingsMenu : MonoBehaviour 
{
	public Toggle InvertMouseToggle;
	public Slider MouseSensitivitySlider;
	public Dropdown ScreenResolutionDropDown;
	public Dropdown QualityDropDown;
	public Slider SoundVolume;
	public Slider MusicVolume;
	public Slider CommentatorsVolume;
	public Toggle SubtitlesToggle;

	public float MinWaitBetweenSoundTests;
	/// <summary>
	/// The sound and commentator volume handlers share this value, so moving either slider also
	/// delays the other slider's test clip.
	/// </summary>
	private float _lastSoundVolumeTime;

	private bool _hasPopulatedSettings;

	public void Show()
	{
		gameObject.SetActive(true);
		populateSettings();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
	}

	private void populateSettings()
	{
		_hasPopulatedSettings = false; // Note: reentrancy bug -- using Dropdown to populate Dropdown options will dispatch value changed events

		InvertMouseToggle.isOn = Singleton<SettingsManager>.Instance.GetInvertMouse();

		MouseSensitivitySlider.minValue = Singleton<SettingsManager>.Instance.MinMouseSensitivity;
		MouseSensitivitySlider.maxValue = Singleton<SettingsManager>.Instance.MaxMouseSensitivity;
		MouseSensitivitySlider.value = Singleton<SettingsManager>.Instance.GetMouseSensitivity();

		// Setup resolutions
		string[] resolutionStrings = Singleton<SettingsManager>.Instance.GetScreenResolutionStrings();
		List<Dropdown.OptionData> resolutionOptionStrings = new List<Dropdown.OptionData>();
		for(int i = 0; i < resolutionStrings.Length; i++)
		{
			resolutionOptionStrings.Add(new Dropdown.OptionData(resolutionStrings[i]));
		}

		ScreenResolutionDropDown.options = resolutionOptionStrings;
		// OnScreenResolutionChanged maps the selected index straight into Screen.resolutions, so
		// these strings are expected in that same order.
		ScreenResolutionDropDown.value = Singleton<SettingsManager>.Instance.GetCurrentScreenResolutionIndex();

		// Setup qualities
		string[] qualityStrings = QualitySettings.names;
		List<Dropdown.OptionData> qualityOptionStrings = new List<Dropdown.OptionData>();
		for(int i = 0; i < qualityStrings.Length; i++)
		{
			qualityOptionStrings.Add(new Dropdown.OptionData(qualityStrings[i]));
		}
		
		QualityDropDown.options = qualityOptionStrings;
		// Option i is QualitySettings.names[i], so the dropdown value is the quality level index
		// that gets passed to SetQuality.
		QualityDropDown.value = QualitySettings.GetQualityLevel();

		// Set to now so that the slider assignments below, which fire change events, play no test
		// clip while less than MinWaitBetweenSoundTests has passed.
		_lastSoundVolumeTime = Time.realtimeSinceStartup;
		SoundVolume.value = Singleton<SettingsManager>.Instance.GetSoundVolume();
		MusicVolume.value = Singleton<SettingsManager>.Instance.GetMusicVolume();
		CommentatorsVolume.value = Singleton<SettingsManager>.Instance.GetCommentatorVolume();

		SubtitlesToggle.isOn = Singleton<SettingsManager>.Instance.ShouldShowSubtitles();

		_hasPopulatedSettings = true;
	}

	public void OnReturnToGameClicked()
	{
		Hide();
	}

	public void OnResetGameDataClicked()
	{
		Singleton<GameFlowManager>.Instance.ResetMetagameProgress();
		Hide();
	}

	public void OnInvertMouseValueChanged()
	{
		if(_hasPopulatedSettings)
		{
			Singleton<SettingsManager>.Instance.SetInvertMouse(InvertMouseToggle.isOn);
		}
	}

	public void OnMouseSensitivityValueChanged()
	{
		if(_hasPopulatedSettings)
		{
			Singleton<SettingsManager>.Instance.SetMouseSensitivity(MouseSensitivitySlider.value);
		}
	}

	public void OnScreenResolutionChanged()
	{
		// Stops an index past the end of Screen.resolutions from being used, which would happen if
		// the options list had more entries than Screen.resolutions.
		if(ScreenResolutionDropDown.value >= Screen.resolutions.Length)
		{
			return;
		}

		Resolution newRes = Screen.resolutions[ScreenResolutionDropDown.value];
		Singleton<SettingsManager>.Instance.SetResolution(newRes.width, newRes.height);
	}

	public void OnQualityValueChanged()
	{
		Singleton<SettingsManager>.Instance.SetQuality(QualityDropDown.value);
	}

	public void OnSoundVolumeChanged()
	{
		Singleton<SettingsManager>.Instance.SetSoundVolume(SoundVolume.value);

		// Example: with MinWaitBetweenSoundTests at 0.5 and the last test at 10.0, a change at
		// 10.3 only sets the volume. A change at 10.6 also plays a test clip and moves the
		// timestamp to 10.6.
		if(Time.realtimeSinceStartup > (_lastSoundVolumeTime + MinWaitBetweenSoundTests))
		{
			_lastSoundVolumeTime = Time.realtimeSinceStartup;
			Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.SoundVolumeTest);
		}
	}
		
	public void OnMusicVolumeChanged()
	{
		Singleton<SettingsManager>.Instance.SetMusicVolume(MusicVolume.value);
	}

	public void OnCommentatorsVolumeChanged()
	{
		Singleton<SettingsManager>.Instance.SetCommentatorVolume(CommentatorsVolume.value);

		if(Time.realtimeSinceStartup > (_lastSoundVolumeTime + MinWaitBetweenSoundTests))
		{
			// Uses the sequence-name overload, so the clip is the first sentence of
			// "VolumeRobotHello" or of a least-played variant whose name starts with it, and that
			// sequence's play count goes up.
			Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("VolumeRobotHello");
			_lastSoundVolumeTime = Time.realtimeSinceStartup;
		}
	}

	public void OnSubtitleValueChanged()
	{
		Singleton<SettingsManager>.Instance.SetShouldShowSubtitles(SubtitlesToggle.isOn);
	}

}
