/*
 * Activates the ghost victory scene, then plays its speech after DelayBeforeSpeech and its
 * Cutscene animation with subtitles. When the next speech sequence finishes, it plays the ShowUI
 * state and reveals the continue panel.
 */
using UnityEngine;

public class GhostWin1Cutscene : MonoBehaviour
{
    public float DelayBeforeSpeech;

    public void StartCutscene()
    {
        gameObject.SetActive(true);
        Singleton<SpeechAudioManager>.Instance.StopCurrentSequence();
        Singleton<SpeechAudioManager>.Instance.PlaySequence("GhostVictory1", true, DelayBeforeSpeech);
        GetComponent<Animator>().Play("Cutscene");

        Singleton<GameUIRoot>.Instance.GhostWinUI.ShowSubtitles();
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("SpeechSequenceFinished", onSpeechSequenceFinished);
    }

    private void onSpeechSequenceFinished()
    {
        GetComponent<Animator>().Play("ShowUI");
        Singleton<GameUIRoot>.Instance.GhostWinUI.ShowContinue();
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }
}
