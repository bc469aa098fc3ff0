/*
 * Keeps the clone count in GameDataManager and drives the CloneArea that holds the physical
 * clones. Each change to the count happens at once, while spawning or activating a clone is
 * delayed through DelegateScheduler. Creation and destruction are announced with the CloneCreated
 * and CloneDestroyed events that CloneUI listens to.
 */
using UnityEngine;

public class CloneManager : Singleton<CloneManager>
{
	public CloneArea CloneArea;

	public void ResetData()
	{
		Singleton<GameDataManager>.Instance.SetNumClones(0);
		CloneArea.RemoveAllClones();
	}

	public int GetNumClones()
	{
		return Singleton<GameDataManager>.Instance.GetNumClones();
	}

	public void CreateClone()
	{
		Singleton<GameDataManager>.Instance.IncreaseNumClones(1);
		// The count rises now, but the clone appears only 0.8 seconds after the upgrade UI's close
		// delay, so the count and the arena differ for that span.
		Singleton<DelegateScheduler>.Instance.Schedule(createPhysicalClone, Singleton<UpgradeManager>.Instance.CloseUIDelay + 0.8f);
	}

	private void createPhysicalClone()
	{
		CloneArea.CreateNewClone();

		Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("AnnounceCloneCreated", 0f);
		Singleton<SpeechAudioManager>.Instance.PlaySequence("PlayerCreatedClone", true, 2f);

		Singleton<GlobalEventManager>.Instance.Dispatch("CloneCreated");
	}

	public void OnPlayerKilledClone()
	{
		Singleton<GameDataManager>.Instance.IncreaseNumClones(-1);

		Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.RoundDefeat, 0f);

		// The reaction line plays only when no speech is already playing.
		if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking())
		{
			Singleton<SpeechAudioManager>.Instance.PlaySequence("PlayerKilledClone", true, 1f);
		}

		CloneArea.onPlayerKilledClone();

		Singleton<GlobalEventManager>.Instance.Dispatch("CloneDestroyed");
	}

	public void ActivateNextCloneAfterWait(float delay)
	{
		// The count drops at once, and the next clone is activated only after delay.
		Singleton<GameDataManager>.Instance.IncreaseNumClones(-1);
		Singleton<DelegateScheduler>.Instance.Schedule(CloneArea.ActivateNextClone, delay);
	}
}
