/*
 * Repeats a spoken prompt to return to the elevator while announce mode is on.
 * StartReturnSpeechTimer sets a first delay and resets the count. Each time the delay runs out,
 * Update plays a one-off clip unless someone is already speaking, then waits the repeat interval.
 * After NumAnnouncementsToStartNagging expiries it schedules a longer sequence and starts counting
 * again. StopReturnSpeech ends the cycle.
 */
using UnityEngine;

public class ReturnToElevatorManager : Singleton<ReturnToElevatorManager>
{
    public float StartBetweenElevatorReturnAudio;
    public float WaitBetweenElevatorReturnAudio;
    public int NumAnnouncementsToStartNagging;
    private float _timeToPlayReturnAudio;
    private int _elevatorAnnouncementsMade;
    private bool _isInAnnounceMode;

    public override void Awake()
    {
        base.Awake();
    }

    public void StartReturnSpeechTimer()
    {
        _timeToPlayReturnAudio = Time.time + StartBetweenElevatorReturnAudio;
        _elevatorAnnouncementsMade = 0;
        _isInAnnounceMode = true;
    }

    public void StopReturnSpeech()
    {
        _isInAnnounceMode = false;
    }

    private void Update()
    {
        if (!_isInAnnounceMode)
        {
            return;
        }
        if (Time.time > _timeToPlayReturnAudio)
        {
            if (!Singleton<SpeechAudioManager>.Instance.IsAnyoneSpeaking())
            {
                Singleton<SpeechAudioManager>.Instance.PlayOneOffAudioClip("HelpReturnToElevator");
            }
            // The timer and count advance even when the clip was skipped because someone was
            // speaking, so skipped prompts still count toward the nagging sequence.
            _timeToPlayReturnAudio = Time.time + WaitBetweenElevatorReturnAudio;
            _elevatorAnnouncementsMade++;
            if (_elevatorAnnouncementsMade >= NumAnnouncementsToStartNagging)
            {
                // The lift target is checked only when the scheduled delegate runs, so if the lift
                // has left the arena by then, the sequence is not played.
                Singleton<DelegateScheduler>.Instance.Schedule(delegate()
                {
                    if (Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.Arena)
                    {
                        Singleton<SpeechAudioManager>.Instance.PlaySequence("ReturnToElevator");
                    }
                }, 3);

              
                _elevatorAnnouncementsMade = 0;
            }
        }
    }
}
