/*
 * Switches jetpack effects on and off. SetVFXActive plays the one-shot activate or disengage sound
 * only when the state actually changes, and it keeps the looping sound's handle so that a later
 * switch-off can stop it. It toggles the listed objects and particle systems on every call. Start
 * forces the off state.
 */
using UnityEngine;

public class JetpackVFX : MonoBehaviour
{
	public ParticleSystem[] ParticleSystems;
	public GameObject[] EnabledGameObjects;

	bool _isActive;

	WorldAudioSource _jetpackSoundLoop;

	void Start()
	{
		SetVFXActive(false);
	}

	public void SetVFXActive(bool active)
	{
		bool wasActive = _isActive;
		_isActive = active;

		// playing/stopping sounds
		if (!wasActive && active)
		{
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JetpackActivate, transform, 0f, false);

			// This handle to the looping sound is stored so that the off transition can stop it.
			_jetpackSoundLoop = Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JetpackLoop, transform, 0f, true);
		}
		if (wasActive && !active)
		{
			Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.JetpackDisengage, transform, 0f, false);
			if (_jetpackSoundLoop != null)
			{
				_jetpackSoundLoop.StopPlaying();
				_jetpackSoundLoop = null;
			}
		}


		// turning on/off VFX components
		for (int i = 0; i < EnabledGameObjects.Length; i++)
		{
			EnabledGameObjects[i].SetActive(active);
		}

		for (int i = 0; i < ParticleSystems.Length; i++)
		{
			if (active)
			{
				ParticleSystems[i].Play(withChildren:true);
			}
			else
			{
				ParticleSystems[i].Stop(withChildren:true);
			}
		}
	}
}
