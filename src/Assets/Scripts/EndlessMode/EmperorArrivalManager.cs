/*
 * Stages the emperor's arrival. When a level spawns with the emperor trigger before that progress
 * is recorded, it shows the emperor section and overrides the music. After 0.2 s it hides the
 * current enemies, and it waits for the arena lift before starting the reveal. Calls to
 * OnEmperorStartedFalling and OnEmperorLanded play poses, start the speech, record the progress
 * and queue the enemy drop for the last sentence. The hidden enemies are turned back on with their
 * AI off, tweened from the battle cruiser hangar through a waypoint to their original spots, and
 * then get landing effects and their AI back. Initialize registers the listeners and OnDestroy
 * removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmperorArrivalManager : Singleton<EmperorArrivalManager>
{
    public GameObject EmperorSectionGO;
    public Animator EmperorSectionAnimator;
    public CharacterModel EmperorCharacterModel;

    public Transform BattleCruiserHangarSpawnPoint;

    public GameObject BattleCruiserGO;

    /// <summary>
    /// Filled by hideEnemies and then read by the drop, landing effect and reactivation steps.
    /// </summary>
    List<Character> _hiddenEnemyCharacters;

    public ITweenHash SpiderMoveHash;
    public Transform SpiderMoveWayPoint;

    public Transform SmallLandingVFXPrefab;
    public Transform BigLandingVFXPrefab;

    public void Initialize()
    {
        refreshEmperorVisibilty();
        Singleton<GlobalEventManager>.Instance.AddEventListener<MetagameProgress>("LevelSpawnedWithProgressTrigger", onLevelSpawnedWithProgressTrigger);
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshEmperorVisibilty);
        Singleton<GlobalEventManager>.Instance.AddEventListener("MetagameDataReset", refreshEmperorVisibilty);
    }

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener<MetagameProgress>("LevelSpawnedWithProgressTrigger", onLevelSpawnedWithProgressTrigger);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("MetagameDataReset", refreshEmperorVisibilty);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshEmperorVisibilty);
    }

    void refreshEmperorVisibilty()
    {
        // The section is shown once the progress is reached, and always in endless mode. Playing
        // "Revealed" from time 0 on layer 0 jumps straight to that state.
        if (Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P1_EmperorArrived) || Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless)
        {
            EmperorSectionGO.SetActive(true);

            EmperorSectionAnimator.Play("Revealed", 0, 0);
        }
        else
        {
            EmperorSectionGO.SetActive(false);
        }
    }

    public void SetBattleCruiserVisible(bool visible)
    {
        BattleCruiserGO.SetActive(visible);
    }

    void onLevelSpawnedWithProgressTrigger(MetagameProgress progressTrigger)
    {
        // The second check stops the sequence from running again after OnEmperorLanded stores the
        // progress.
        if (progressTrigger == MetagameProgress.P1_EmperorArrived && !Singleton<MetagameProgressManager>.Instance.HasReached(MetagameProgress.P1_EmperorArrived))
        {

            Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("ArenaLiftArrivedAtArena", startEmperorArrivalSequence);

            EmperorSectionGO.SetActive(true);

            Singleton<CutSceneManager>.Instance.SetLevelMusicOverride(Singleton<AudioLibrary>.Instance.EmperorSpeechMusic);

            // Invoke finds the method by name, so this string has to match hideEnemies.
            Invoke("hideEnemies", 0.2f);
        }
    }

    void hideEnemies()
    {
        _hiddenEnemyCharacters = Singleton<CharacterTracker>.Instance.GetEnemyCharacters();
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            _hiddenEnemyCharacters[i].gameObject.SetActive(false);
        }
    }

    void startEmperorArrivalSequence()
    {
        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();

        Singleton<SpeechAudioManager>.Instance.PlaySequence("EmperorArrives", true, 0f);

        EmperorSectionAnimator.Play("Reveal", 0, 0);

        // The emperor's speech animator stays off during the reveal and is turned back on in
        // OnEmperorLanded.
        Singleton<SpeechAudioManager>.Instance.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator.enabled = false;
    }

    public void OnEmperorStartedFalling()
    {
        EmperorCharacterModel.PlayUpper("Falling");
        EmperorCharacterModel.PlayLegs("Falling");
    }

    public void OnEmperorLanded()
    {
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.EmperorLand, 0f);
        EmperorCharacterModel.PlayUpper("Land");
        EmperorCharacterModel.PlayLegs("Land");
        Singleton<CameraShaker>.Instance.ShakeCamera(0.1f, 1f);

        // These are once-listeners, so each handler runs a single time for this landing.
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("LastSpeechSentenceInSequenceStarted", makeEnemiesFlyDownFromSpaceship);

        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onEmperorSpeechFinished);

        Singleton<SpeechAudioManager>.Instance.GetSpeakerDefinition(SpeakerNames.Emperor).SpeechAnimator.enabled = true;
        Singleton<SpeechAudioManager>.Instance.PlaySequence("EmperorSpeech1", true, 2f);

        Singleton<MetagameProgressManager>.Instance.SetProgress(MetagameProgress.P1_EmperorArrived);
    }

    void makeEnemiesFlyDownFromSpaceship()
    {
        // The enemies' centroid is used to move the whole group to the hangar while keeping its
        // formation. Enemies at (0,0,0) and (4,0,0) have a centroid of (2,0,0), so a hangar at
        // (2,10,0) gives an offset of (0,10,0).
        Vector3 average = Vector3.zero;

        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            average += _hiddenEnemyCharacters[i].transform.position;
        }

        average /= (float)_hiddenEnemyCharacters.Count;

        Vector3 offset = BattleCruiserHangarSpawnPoint.position - average;

        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            _hiddenEnemyCharacters[i].gameObject.SetActive(true);
            // Disabling the AI and making the body kinematic lets the tween move each enemy
            // without AI or physics acting on it.
            _hiddenEnemyCharacters[i].GetComponent<AIController>().enabled = false;
            _hiddenEnemyCharacters[i].GetComponent<Rigidbody>().isKinematic = true;

            // The waypoint plus each enemy's offset from the centroid keeps the formation at the
            // middle point of the path.
            Vector3 wayPointOffset = SpiderMoveWayPoint.position + _hiddenEnemyCharacters[i].transform.position - average;

            // The target is captured before the shift, so each path ends at the enemy's original
            // position.
            Vector3 targetPos = _hiddenEnemyCharacters[i].transform.position;
            _hiddenEnemyCharacters[i].transform.position += offset;

            ITweenMover mover = _hiddenEnemyCharacters[i].gameObject.AddComponent<ITweenMover>();
            mover.MoveTo(new Vector3[]{ _hiddenEnemyCharacters[i].transform.position, wayPointOffset, targetPos}, SpiderMoveHash, null);
        }

        // The AI comes back 0.3 s after the travel time, and the landing effects play right at it.
        Singleton<DelegateScheduler>.Instance.Schedule(
            activateEnemiesAgain, SpiderMoveHash.TimeToTravel + 0.3f );

        Singleton<DelegateScheduler>.Instance.Schedule(
            showLandingVFX, SpiderMoveHash.TimeToTravel);

        // The riser starts early enough to end at landing, so a 3 s travel time with a 2 s clip
        // starts it after 1 s.
        Singleton<AudioManager>.Instance.PlayClipGlobal(
            Singleton<AudioLibrary>.Instance.EmperorSpeechEndRiser,
            SpiderMoveHash.TimeToTravel - Singleton<AudioLibrary>.Instance.EmperorSpeechEndRiser.Clip.length);
    }

    void showLandingVFX()
    {
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.SpiderLand, 0f);
        Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.CombatMusic);

        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            // MortarWalker enemies get the big landing effect, and the other enemies get the small
            // one.
            Transform vfxPrefab = _hiddenEnemyCharacters[i] is MortarWalker ? BigLandingVFXPrefab : SmallLandingVFXPrefab;

            Transform vfx = Instantiate<Transform>(vfxPrefab);
            Vector3 position = _hiddenEnemyCharacters[i].transform.position;
            // The effect is placed at y = 0 below each enemy.
            position.y = 0;
            vfx.position = position;
        }

        Singleton<CameraShaker>.Instance.ShakeCamera(0.1f, 0.5f);
    }

    void activateEnemiesAgain()
    {
        for (int i = 0; i < _hiddenEnemyCharacters.Count; i++)
        {
            _hiddenEnemyCharacters[i].GetComponent<AIController>().enabled = true;
            _hiddenEnemyCharacters[i].GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    void onEmperorSpeechFinished()
    {
        EmperorSectionAnimator.Play("ThroneEnter", 0, 0);
        EmperorCharacterModel.PlayUpper("SitDown");
        EmperorCharacterModel.PlayLegs("SitDown");
    }
}
