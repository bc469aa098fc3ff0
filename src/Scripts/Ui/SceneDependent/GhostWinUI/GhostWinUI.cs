/*
 * Win screen panels. ShowSubtitles shows the root with the continue panel hidden. ShowContinue
 * later reveals it with its animation, a sound and the feedback panel. The buttons hide everything
 * before resetting the game.
 */
using UnityEngine;

public class GhostWinUI : MonoBehaviour
{
    public GameObject ContinuePanel;
    public GameObject FeedbackPanel;

    public void Hide()
    {
        gameObject.SetActive(false);
        FeedbackPanel.SetActive(false);
    }

    public void ShowSubtitles()
    {
        gameObject.SetActive(true);
        ContinuePanel.SetActive(false);
    }

    public void ShowContinue()
    {
        ContinuePanel.SetActive(true);
        // Restarts Show from its first frame on layer 0 each time.
        ContinuePanel.GetComponent<Animator>().Play("Show", 0, 0);
        Singleton<AudioManager>.Instance.PlayClipGlobal(Singleton<AudioLibrary>.Instance.GhostWin1HumansEscapedSound);
        FeedbackPanel.SetActive(true);
    }

    public void OnMainMenuClicked()
    {
        Hide();
        Singleton<GameFlowManager>.Instance.ResetGameToStart();
        Singleton<GameFlowManager>.Instance.ShowTitleScreen();
    }

    public void OnContinueButtonClicked()
    {
        Hide();
        // Continue also clears the cutscene objects before a new human spawns. The main menu path
        // does not.
        Singleton<CutSceneManager>.Instance.HideCutsceneGameObjects();
        Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
    }

    public void OnFeedbackButtonClicked()
    {
        FeedbackOverlay.LaunchFeedbackForm();
    }
}
