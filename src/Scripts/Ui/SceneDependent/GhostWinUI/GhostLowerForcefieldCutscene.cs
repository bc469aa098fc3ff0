/*
 * Attaches a ghost face to the player and slows time almost to a stop while the ghost speaks. It
 * then turns the face toward the garbage forcefield and back. When the speech ends it restores
 * time, control and colours, opens the forcefield and destroys itself. The scheduled steps chain
 * through DelegateScheduler. The ending is triggered by the next SpeechSequenceFinished event.
 */
using UnityEngine;

public class GhostLowerForcefieldCutscene : MonoBehaviour
{
    public ISpeechAnimator GhostFaceAnimator;
    public ITweenMover GhostFaceMover;
    public ITweenHash GhostFaceMoveToForcefieldHash;
    public ITweenHash GhostFaceMoveBackHash;
    /// <summary>
    /// Used as the time scale and also scales the delays and camera look speed below. At 0.01, a 7
    /// s delay becomes 0.07, which equals 7 real seconds only if the scheduler counts scaled time.
    /// </summary>
    public float SlowedTimeScale = 0.01f;
    
    public void Initialize()
    {
        Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
        transform.SetParent(playerTransform, true);
        // The local pose is zeroed after parenting so the cutscene sits exactly at the player's
        // origin and facing.
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;

        Singleton<SpeechAudioManager>.Instance.SetSpeechAnimator(SpeakerNames.Ghost, this.GhostFaceAnimator);
        // The speech start delay is scaled by SlowedTimeScale in the same way as the scheduled
        // steps.
        Singleton<SpeechAudioManager>.Instance.PlaySequence("GhostLowerForcefield", false, 1f * SlowedTimeScale);

        Singleton<AudioManager>.Instance.PlayMusicClip(Singleton<AudioLibrary>.Instance.GhostSpeechMusic);

        //TimeScale 
        Singleton<TimeManager>.Instance.SetTimeScaleForSeconds(SlowedTimeScale, 10000f);

        //Color swap
        AmplifyColorSwapper awesomeColorSwapper = Camera.main.GetComponent<AmplifyColorSwapper>();

        if (awesomeColorSwapper != null)
        {
            awesomeColorSwapper.SwapColorToGhostBlue();
        }

        playerTransform.GetComponent<PlayerInputController>().enabled = false;

        // Listens once, so the ending runs on the first SpeechSequenceFinished after this point.
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onGhostFinihsedTalking);
        
        Singleton<DelegateScheduler>.Instance.Schedule(rotateToForceField, 7f * SlowedTimeScale);
    }

    private void rotateToForceField()
    {
        Vector3 ghostToForceField = Singleton<GarbageManager>.Instance.GarbageForceField.transform.position - transform.position;
        float rotationY = WorldQueries.GetRotationYFromDirection(ghostToForceField);
        transform.eulerAngles = new Vector3(0f, rotationY, 0f);

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        player.SetCameraLookAtTarget(Singleton<GarbageManager>.Instance.GarbageForceField.transform);
        // Multiplying by 1/0.01 = 100 offsets the slowed time scale for the camera turn.
        player.SetCameraLookAtSpeedMultiplier(1f / SlowedTimeScale);

        // The target is 10 units short of the forcefield and 5 units up. With the forcefield 30
        // units away, the face moves 20 along that direction plus 5 on y.
        GhostFaceMover.MoveTo(GhostFaceMover.transform.position + (ghostToForceField.magnitude - 10f) * ghostToForceField.normalized + new Vector3(0f, 5f, 0f), GhostFaceMoveToForcefieldHash);

        Singleton<DelegateScheduler>.Instance.Schedule(moveHeadBack, 5f * SlowedTimeScale);
    }

    private void moveHeadBack()
    {
        GhostFaceMover.MoveTo(Vector3.zero, GhostFaceMoveBackHash);
    }

    private void onGhostFinihsedTalking()
    {
        // Undoes the slowed time scale set in Initialize before the rest of the game resumes.
        Singleton<TimeManager>.Instance.RestoreTimeScale();

        FirstPersonMover player = Singleton<CharacterTracker>.Instance.GetPlayer();
        player.ClearCameraLookAtTarget();
        player.SetCameraLookAtSpeedMultiplier(1f);

        Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
        playerTransform.GetComponent<PlayerInputController>().enabled = true;

        Singleton<GarbageManager>.Instance.StartGarbageCollection();

        AmplifyColorSwapper awesomeColorSwapper = Camera.main.GetComponent<AmplifyColorSwapper>();

        if (awesomeColorSwapper != null)
        {
            awesomeColorSwapper.SwapColorToArena();
        }

        Singleton<GarbageManager>.Instance.DisableGarbageForcefield();
        Singleton<GarbageManager>.Instance.SetGarbageConveyorBeltSpeedMultiplier(3f);
        Singleton<SpeechAudioManager>.Instance.PlaySequence("GhostLowerForcefieldReaction", true, 8f);

        Destroy(gameObject);
    }
}
