/*
 * Each sound effect gets its own WorldAudioSource, made from the prefab and kept under this
 * manager, while music plays on the one MusicSource. Initialize applies the current volumes and
 * subscribes to the three volume events, and OnDestroy unsubscribes from them. The array overloads
 * choose one clip through pickRandom and then hand it to the single-clip methods.
 */
using UnityEngine;

/// <summary>
/// Plays the sound effects and music of AudioLibrary, at the volumes of SettingsManager.
/// Given an array of clips, it plays one of them at random.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public WorldAudioSource WorldAudioSourcePrefab;
    public AudioSource MusicSource;

    public void Initialize()
    {
        // The volumes are applied once here, because the listeners below react only to later
        // changes.
        applyVolumes();
        Singleton<GlobalEventManager>.Instance.AddEventListener("SoundVolumeChanged", applyVolumes);
        Singleton<GlobalEventManager>.Instance.AddEventListener("MusicVolumeChanged", applyVolumes);
        Singleton<GlobalEventManager>.Instance.AddEventListener("CommentatorVolumeChanged", applyVolumes);
    }

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("SoundVolumeChanged", applyVolumes);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("MusicVolumeChanged", applyVolumes);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("CommentatorVolumeChanged", applyVolumes);
    }

    private void applyVolumes()
    {
        MusicSource.volume = Singleton<SettingsManager>.Instance.GetMusicVolume();
        SpeakerDefinition[] speakers = Singleton<SpeechAudioManager>.Instance.SpeakerDefinitions;
        for (int i = 0; i < speakers.Length; i++)
        {
            // Every speaker's source gets the commentator volume, so an empty SpeakerDefinitions
            // array leaves only the music and the effects to update.
            speakers[i].AudioSource.volume = Singleton<SettingsManager>.Instance.GetCommentatorVolume();
        }
        // This reaches only the sounds that are still children of this manager, which is why play
        // parents each new instance here.
        WorldAudioSource[] playingSounds = GetComponentsInChildren<WorldAudioSource>();
        for (int i = 0; i < playingSounds.Length; i++)
        {
            playingSounds[i].GetComponent<AudioSource>().volume = Singleton<SettingsManager>.Instance.GetSoundVolume();
        }
    }

    public void PlayClipGlobal(AudioClipDefinition clipDefinition, float delay = 0f)
    {
        // A global sound is placed at this manager's own transform and never loops.
        PlayClipAtTransform(clipDefinition, transform, delay, false);
    }

    public void PlayClipGlobal(AudioClipDefinition[] clipDefinitions, float delay = 0f)
    {
        PlayClipGlobal(pickRandom(clipDefinitions), delay);
    }

    public WorldAudioSource PlayClipAtTransform(AudioClipDefinition clipDefinition, Transform target, float delay = 0f, bool loop = false)
    {
        return play(clipDefinition, target, target.position, delay, loop);
    }

    public WorldAudioSource PlayClipAtTransform(AudioClipDefinition[] clipDefinitions, Transform target, float delay = 0f, bool loop = false)
    {
        return PlayClipAtTransform(pickRandom(clipDefinitions), target, delay, loop);
    }

    public WorldAudioSource PlayClipAtPosition(AudioClipDefinition[] clipDefinitions, Vector3 position, float delay = 0f, bool loop = false)
    {
        // With no target, the sound stays at the given position.
        return play(pickRandom(clipDefinitions), null, position, delay, loop);
    }

    public void PlayMusicClip(AudioClipDefinition clipDefinition)
    {
        MusicSource.clip = clipDefinition.Clip;
        MusicSource.outputAudioMixerGroup = clipDefinition.MixerGroup;
        MusicSource.loop = true;
        // The music volume is set here as well, because applyVolumes runs only when a volume event
        // fires.
        MusicSource.volume = Singleton<SettingsManager>.Instance.GetMusicVolume();
        MusicSource.Play();
    }

    public void PlayMusicClip(AudioClipDefinition[] clipDefinitions)
    {
        PlayMusicClip(pickRandom(clipDefinitions));
    }

    public void StopMusic()
    {
        MusicSource.Stop();
    }

    private WorldAudioSource play(AudioClipDefinition clipDefinition, Transform target, Vector3 position, float delay, bool loop)
    {
        WorldAudioSource worldAudioSource = Instantiate(WorldAudioSourcePrefab);
        // Passing true keeps the instance's world position while it is reparented under this
        // manager.
        worldAudioSource.transform.SetParent(transform, true);
        worldAudioSource.Play(clipDefinition, target, position, delay, loop, Singleton<SettingsManager>.Instance.GetSoundVolume());
        return worldAudioSource;
    }

    private static AudioClipDefinition pickRandom(AudioClipDefinition[] clipDefinitions)
    {
        // With int bounds, Random.Range excludes the maximum, so three clips give index 0, 1 or 2,
        // and the array must hold at least one clip.
        return clipDefinitions[Random.Range(0, clipDefinitions.Length)];
    }
}
