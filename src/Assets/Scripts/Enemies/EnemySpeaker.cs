/*
 * Makes an enemy say an idle line at random intervals, or a named line on request, and reports
 * each line to EnemySpeechManager so an enemy only starts talking when no other enemy line or
 * speech sequence is running. The idle timer is re-armed when a line finishes or when a turn is
 * declined.
 */
using UnityEngine;

public class EnemySpeaker : MonoBehaviour 
{
	public string IdleSpeechName;
	public MinMaxRange WaitBetweenIdleSpeak;

	private float _nextTimeToSpeakIdle;
	private bool _isSpeaking;

	void Start()
	{
		_nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
	}

	void Update()
	{
		// While a line is playing the timer is not checked, so an idle line never interrupts the
		// enemy's own speech.
		if(!_isSpeaking && Time.time > _nextTimeToSpeakIdle)
		{
			if(Singleton<EnemySpeechManager>.Instance.IsGoodTimeToSpeak())
			{
				PlaySpeech(IdleSpeechName);
			}
			else
			{
				// A declined turn waits a fresh random interval instead of retrying every frame.
				_nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();
			}
		}
	}

	public void PlaySpeechIfGoodTime(string speechName)
	{
		if(!_isSpeaking && Singleton<EnemySpeechManager>.Instance.IsGoodTimeToSpeak())
		{
			PlaySpeech(speechName);
		}
	}

	public void PlaySpeech(string speechName)
	{
		if(_isSpeaking)
		{
			return;
		}

		// The flag and the manager's counter are raised once per line here and lowered once in
		// onSpeechDone, which keeps the counter paired.
		_isSpeaking = true;
		WorldAudioSource speechSource = Singleton<SpeechAudioManager>.Instance.PlayClipAtTransform(speechName, transform);
		speechSource.SetDoneCallback(onSpeechDone);

		Singleton<EnemySpeechManager>.Instance.OnSpeechStarted();
	}

	private void onSpeechDone()
	{
		_isSpeaking = false;
		_nextTimeToSpeakIdle = Time.time + WaitBetweenIdleSpeak.GetRandomValue();

		Singleton<EnemySpeechManager>.Instance.OnSpeechEnded();
	}

}
