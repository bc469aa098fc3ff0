/*
 * Counts enemy lines in progress, and allows a new one only when that count is zero and no speech
 * sequence is active.
 */
using UnityEngine;

public class EnemySpeechManager : Singleton<EnemySpeechManager> 
{
	private int _speakerCount;

	public void OnSpeechStarted()
	{
		_speakerCount++;
	}

	public void OnSpeechEnded()
	{
		_speakerCount--;
	}

	public bool IsGoodTimeToSpeak()
	{
		return (_speakerCount == 0 
		        && !Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking());
	}
}
