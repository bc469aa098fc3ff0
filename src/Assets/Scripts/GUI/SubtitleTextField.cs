/*
 * Shows the current speech sentence as a subtitle in the speaker's colour, and clears it when a
 * sequence finishes or is cancelled. Global speech events drive every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubtitleTextField : MonoBehaviour 
{
	public Text TextField;

	void Start()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSentenceStarted", onSpeechSentenceStarted);
		Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSequenceFinished", onSpeechSequenceFinishedOrCancelled);
		Singleton<GlobalEventManager>.Instance.AddEventListener("SpeechSentenceCancelled", onSpeechSequenceFinishedOrCancelled);
		TextField.text = string.Empty;
	}

	/// <summary>
	/// Removes the same delegates that Start added, so a destroyed field gets no further events.
	/// </summary>
	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("SpeechSentenceStarted", onSpeechSentenceStarted);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("SpeechSequenceFinished", onSpeechSequenceFinishedOrCancelled);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("SpeechSentenceCancelled", onSpeechSequenceFinishedOrCancelled);
	}

	private void onSpeechSequenceFinishedOrCancelled()
	{
		TextField.text = string.Empty;
	}

	private void onSpeechSentenceStarted()
	{
		// With subtitles turned off, the started event is ignored.
		if(Singleton<SettingsManager>.Instance.ShouldShowSubtitles() == false)
		{
			return;
		}

		// SpeechAudioManager dispatches the started event before it advances its sentence index,
		// so this returns the sentence that just began.
		SpeechSentence sentence = Singleton<SpeechAudioManager>.Instance.GetCurrentSentence();
		if(sentence != null)
		{
			TextField.text = sentence.SpeechText;
			TextField.color = Singleton<SpeechAudioManager>.Instance.GetSubtitleColorForSpeaker(sentence.SpeakerName);

			// Scale down and back in smoothly to create more of a transition
			transform.localScale = Vector3.one * 0.5f;
			iTween.ScaleTo(gameObject, Vector3.one, 0.5f * Time.timeScale);
		}
	}

}
