/*
 * Plays a spoken comment the first time in each level that an environment blade fails to cut. The
 * flag is reset on each LevelSpawned event.
 */
using UnityEngine;

public class DynamicCommentaryManager : Singleton<DynamicCommentaryManager> 
{
	private bool _hasCommentedOnSpidertronBeingImmuneToSawBlades;

	void Start()
	{
		Singleton<GlobalEventManager>.Instance.AddEventListener("EnvironmentBladeFailedToCut", onEnvironmentFailedToCut);
		Singleton<GlobalEventManager>.Instance.AddEventListener("LevelSpawned", onLevelSpawned);
	}

	void OnDestroy()
	{
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("EnvironmentBladeFailedToCut", onEnvironmentFailedToCut);
		Singleton<GlobalEventManager>.Instance.RemoveEventListener("LevelSpawned", onLevelSpawned);
	}

	private void onLevelSpawned()
	{
		_hasCommentedOnSpidertronBeingImmuneToSawBlades = false;
	}

	private void onEnvironmentFailedToCut()
	{
		// If speech is already running, the comment is skipped rather than queued. The flag then
		// stays false, so a later failure can still trigger it.
		if(!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking() && !_hasCommentedOnSpidertronBeingImmuneToSawBlades)
		{
			_hasCommentedOnSpidertronBeingImmuneToSawBlades = true;
			Singleton<SpeechAudioManager>.Instance.PlaySequence("SpidertronIsImmuneToSawblades");
		}
	}
}
