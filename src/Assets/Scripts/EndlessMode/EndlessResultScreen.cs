/*
 * Runs the end-of-run screen for endless mode. Show activates and animates the screen, disables
 * the escape menu and fills it from the stored endless high scores. Up to NumHighScoresToDisplay
 * rows are rebuilt from a prefab. The run's own entry plays an intro, either in its row or in
 * NotTopDisplay when it ranks below the rows shown. Both buttons hide the screen, re-enable the
 * escape menu and reset the game: one spawns a new human, the other goes back to the title screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EndlessResultScreen : MonoBehaviour
{
    public EndlessHighScoreDisplay HighScoreDisplayPrefab;
    public EndlessHighScoreDisplay NotTopDisplay;
    public RectTransform HighScoresContainer;
    public Text HumanNameLabel;
    public Text LevelReachedLabel;
    public Text DifficultyLabel;
    public int NumHighScoresToDisplay;

    public void Show(HighScoreData ourHighScore)
    {
        gameObject.SetActive(true);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
        GetComponent<Animator>().Play("Intro", 0, 0f);
        populateData(ourHighScore);

        Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        Singleton<GameUIRoot>.Instance.RefreshCursorEnabled();
    }

    void populateData(HighScoreData ourHighScore)
    {
        List<HighScoreData> highScores = Singleton<GameDataManager>.Instance.GetEndlessHighScores();

        // Clears the rows from an earlier showing so they don't pile up.
        TransformUtils.DestroyAllChildren(HighScoresContainer);

        for (int i = 0; i < highScores.Count && i < NumHighScoresToDisplay; i++)
        {
            EndlessHighScoreDisplay display = Instantiate<EndlessHighScoreDisplay>(HighScoreDisplayPrefab);
            display.transform.SetParent(HighScoresContainer, false);
            display.Populate(i + 1, highScores[i]);
            // HighScoreData has no equality override, so this is a reference match against the
            // run's own record.
            if ( highScores[i] == ourHighScore)
            {
                display.PlayPlayerIntro();
            }
        }

        int indexInHighScore = highScores.IndexOf(ourHighScore);

        // With 5 rows shown and an index of 7, NotTopDisplay shows the run as rank 8. An index of
        // -1, meaning the run is not in the list, hides it.
        if (indexInHighScore >= NumHighScoresToDisplay)
        {
            NotTopDisplay.gameObject.SetActive(true);
            NotTopDisplay.Populate(indexInHighScore + 1, ourHighScore);
            NotTopDisplay.PlayPlayerIntro();
        }
        else
        {
            NotTopDisplay.gameObject.SetActive(false);
        }

        HumanNameLabel.text = ourHighScore.HumanFacts.GetFullName();
        LevelReachedLabel.text = ourHighScore.LevelReached.ToString();

        // LevelReached - 1 converts the level reached into a count of wins for the tier lookup.
        EndlessTierDescription tierDescription = Singleton<EndlessModeManager>.Instance.GetNextLevelDifficultyTierDescription(ourHighScore.LevelReached - 1);

		DifficultyLabel.text = tierDescription.TierDescription;
		DifficultyLabel.color = tierDescription.TextColor;
    }

    public void OnNextHumanClicked()
    {
        Hide();
        Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(false);
        Singleton<GameFlowManager>.Instance.ResetGameAndSpawnHuman();
    }

    public void OnMainMenuClicked()
    {
        Hide();
        Singleton<GameUIRoot>.Instance.SetEscMenuDisabled(false);
        Singleton<GameFlowManager>.Instance.ResetGameToStart();
        Singleton<GameFlowManager>.Instance.ShowTitleScreen();
    }
}
