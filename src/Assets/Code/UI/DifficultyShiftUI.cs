/*
 * Plays a banner, a horn and a voice line when the endless difficulty tier changes, then hides
 * when the animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyShiftUI : MonoBehaviour
{
	public Image DifficultyImage;
	public Image BgGlow;
	public float SoundDelay;

	DifficultyTier _lastTierShown;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void Reset()
	{
		_lastTierShown = DifficultyTier.None;
		Hide();
	}

	public void ShowDifficultyShift()
	{
		EndlessTierDescription description = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyDescription();
		// Repeated calls for the same tier do nothing until Reset sets the last tier back to None.
		if (_lastTierShown == description.Tier)
		{
			return;
		}
		_lastTierShown = description.Tier;

		gameObject.SetActive(true);
		GetComponent<Animator>().Play("Intro", 0, 0.0f);

		DifficultyImage.sprite = description.LabelSprite;
		BgGlow.color = description.TextColor;

		Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.DifficultyShiftHorn, SoundDelay);
		// The sequence name is "Difficulty" plus the tier name, and it starts a second after the
		// horn. For example, a SoundDelay of 0.5 gives 0.5 for the horn and 1.5 for the voice.
		Singleton<SpeechAudioManager>.Instance.PlaySequence("Difficulty" + description.Tier.ToString(), true, SoundDelay + 1.0f);
	}

	public void OnAnimationFinished()
	{
		Hide();
	}
}
