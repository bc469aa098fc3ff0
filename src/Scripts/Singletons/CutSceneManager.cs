/*
 * Singleton that starts and tears down the game's cutscenes. It also holds one-shot overrides for
 * the next level music and the first level intro speech. StartConstructionSequence hands the
 * player to a timed coroutine that pushes it away and gives control back after ten seconds of
 * scaled time. HideCutsceneGameObjects returns every cutscene object to its idle state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CutSceneManager : Singleton<CutSceneManager>
{
    public GameObject CityEscapeArea;
    public GhostWin1Cutscene GhostWinCutscene;
    public GarbageEscapeCutscene GarbageEscapeCutScene;
    public GhostLowerForcefieldCutscene GhostLowerForcefieldPrefab;

    public ParticleSystem ConstructionPushVFX;

    private string _firstLevelIntroSpeechOverride;
    private IEnumerator _constructionRoutine;
    private AudioClipDefinition _musicOverride;

    public void SetLevelMusicOverride(AudioClipDefinition musicClip)
    {
        _musicOverride = musicClip;
    }

    /// <summary>
    /// One-shot: the override is returned once and then cleared, so later calls return null until
    /// it is set again.
    /// </summary>
    public AudioClipDefinition GetAndClearMusicOverride()
    {
        AudioClipDefinition retVal = _musicOverride;
        _musicOverride = null;
        return retVal;
    }

    public void ShowCityEscapeArea()
    {
        CityEscapeArea.SetActive(true);
    }

    public void ShowGhostLowerForcefield()
    {
        GhostLowerForcefieldCutscene ghostCutscene = Instantiate(GhostLowerForcefieldPrefab);
        ghostCutscene.Initialize();
        Singleton<ArenaArrowManager>.Instance.GarbageEscapeArrows.SetActive(true);
    }

    /// <summary>
    /// Resets every cutscene piece: hides the escape area and win scene, cleans up the escape
    /// cutscene, and turns off the push VFX and arrows. It also drops speech animator overrides.
    /// </summary>
    public void HideCutsceneGameObjects()
    {
        CityEscapeArea.SetActive(false);
        GhostWinCutscene.gameObject.SetActive(false);
        GarbageEscapeCutScene.CleanUpCutscene();
        ConstructionPushVFX.enableEmission = false;
        Singleton<ArenaArrowManager>.Instance.GarbageEscapeArrows.SetActive(false);
        Singleton<SpeechAudioManager>.Instance.ClearSpeechAnimatorOverrides();
    }

    public void StartConstructionSequence(FirstPersonMover player)
    {
        // Stops an earlier sequence so two coroutines don't drive the VFX and the player at the
        // same time.
        if (_constructionRoutine != null)
        {
            StopCoroutine(_constructionRoutine);
        }

        ConstructionProps constructionProps = player.GetCharacterModel().ConstructionProps;

        constructionProps.OverrideAnimationControllers(player);

        player.CameraHolderAnimator.Play("ConstructionSequence", 0, 0);

        player.GetComponent<PlayerInputController>().enabled = false;

        _constructionRoutine = playConstructionSequence(player);
        StartCoroutine(_constructionRoutine);

        HumanFactSet currentFactSet = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();

        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.ActivateClone);
        // The last name is queued in the first name's completion callback, so it plays only after
        // the first name finishes.
        Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip(SpeechAudioManager.NAME_PREFIX + currentFactSet.FirstName, SpeakerNames.NameAnnouncer, 1f, () =>
        {
            Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip(SpeechAudioManager.NAME_PREFIX + currentFactSet.LastName, SpeakerNames.NameAnnouncer, 0f);
        }, -0.3f);
        
    }

    /// <summary>
    /// Timeline in scaled time: the VFX and push sound start at 5.75 s, the launch happens at 6.0 s
    /// and the intro speech at 7.0 s. At 10.0 s the VFX stops, the legs are restored, input
    /// returns, the upper animator is restored and the props are removed.
    /// </summary>
    private IEnumerator playConstructionSequence(FirstPersonMover player)
    {
        ConstructionPushVFX.enableEmission = false;
        yield return new WaitForSeconds(2f);

        yield return new WaitForSeconds(1f + 2.75f);

        ConstructionPushVFX.enableEmission = true;
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.PushEnergy);

        yield return new WaitForSeconds(0.25f);

        // Sets the velocity directly, replacing whatever the player had, toward world -X with a
        // small upward lift.
        player.GetComponent<Rigidbody>().velocity = new Vector3(-30f, 5f, 0f);

        yield return new WaitForSeconds(1f);

        playFirstLevelintroSpeech();
        yield return new WaitForSeconds(3f);

        ConstructionPushVFX.enableEmission = false;

        player.GetCharacterModel().ConstructionProps.RestoreLegsAnimator();
        player.GetComponent<PlayerInputController>().enabled = true;

        player.GetCharacterModel().ConstructionProps.RestoreUpperAnimator();
        player.GetCharacterModel().DestroyConstructionProps();

        // Cleared so a later StartConstructionSequence has no finished routine to stop.
        _constructionRoutine = null;
    }

    private void playFirstLevelintroSpeech()
    {
        // A set override replaces the level's own intro once and is then cleared.
        if (_firstLevelIntroSpeechOverride != null)
        {
            Singleton<SpeechAudioManager>.Instance.PlaySequence(_firstLevelIntroSpeechOverride, true, 0f);
            _firstLevelIntroSpeechOverride = null;
        }
        else
        {
            Singleton<GameFlowManager>.Instance.PlayCurrentLevelIntroSpeech();
        }
    }


    public void SetFirstLevelIntroSpeechOverride(string speechOverride)
    {
        _firstLevelIntroSpeechOverride = speechOverride;
    }
}
