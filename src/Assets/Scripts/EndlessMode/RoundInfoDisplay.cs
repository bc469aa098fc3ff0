/*
 * Shows the round number and, in endless mode, the difficulty label. It refreshes on game restart
 * and arena lift arrival, with listeners added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundInfoDisplay : MonoBehaviour
{
    public Text RoundNumberLabel;
    public Text DifficultyLabel;

    private Vector2 _endlessTextPosition;

    void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener("GameRestarted", refreshlabel);
        Singleton<GlobalEventManager>.Instance.AddEventListener("ArenaLiftArrived", refreshlabel);
        RoundNumberLabel.text = string.Empty;
        DifficultyLabel.text = string.Empty;
        // Saves the position set in the editor so endless mode can restore it after other modes
        // move the label to zero.
        _endlessTextPosition = RoundNumberLabel.rectTransform.anchoredPosition;
    }

    void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("GameRestarted", refreshlabel);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener("ArenaLiftArrived", refreshlabel);
    }
    
    void refreshlabel()
    {
        // Wins + 1 gives the number of the round now being played.
        RoundNumberLabel.text = (Singleton<LevelManager>.Instance.GetNumberOfLevelsWon() + 1).ToString();

        if (Singleton<GameFlowManager>.Instance.GetCurrentGameMode() == GameMode.Endless)
        {
            EndlessTierDescription description = Singleton<EndlessModeManager>.Instance.GetCurrentDifficultyDescription();
            DifficultyLabel.text = description.TierDescription;
            DifficultyLabel.color = description.TextColor;
            RoundNumberLabel.rectTransform.anchoredPosition = _endlessTextPosition;
        }
        else
        {
            DifficultyLabel.text = string.Empty;
            // With no difficulty text, the round number moves to its anchor's origin.
            RoundNumberLabel.rectTransform.anchoredPosition = Vector2.zero;
        }
    }
}
