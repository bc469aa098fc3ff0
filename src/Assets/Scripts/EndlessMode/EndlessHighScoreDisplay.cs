/*
 * Shows one row of the high score list. Populate fills in the rank, name and level reached, and
 * colours the level by the tier for LevelReached - 1 wins. PlayPlayerIntro hides both labels. Once
 * WaitBeforeShowingPlayerName has passed, Update shows them again and plays the Animator's Intro
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlessHighScoreDisplay : MonoBehaviour
{
    public Text LevelReachedLabel;
    public Text HumanNameLabel;
    public float WaitBeforeShowingPlayerName;

    private float _timeToAnimateIn;

    public void Populate(int rank, HighScoreData highScoreData)
    {
        // A value of -1 means no intro is pending, so calling Populate also cancels an earlier
        // intro.
        _timeToAnimateIn = -1f;
        LevelReachedLabel.text = highScoreData.LevelReached.ToString();
        // Reaching level N means N - 1 levels were won, and this method takes a count of wins.
        EndlessTierDescription tierDescription = Singleton<EndlessModeManager>.Instance.GetNextLevelDifficultyTierDescription(highScoreData.LevelReached - 1);
        if (tierDescription != null)
        {
            LevelReachedLabel.color = tierDescription.TextColor;
        }
        HumanNameLabel.text = rank + ". " + highScoreData.HumanFacts.GetFullName();
    }

    public void PlayPlayerIntro()
    {
        LevelReachedLabel.gameObject.SetActive(false);
        HumanNameLabel.gameObject.SetActive(false);
        _timeToAnimateIn = Time.time + WaitBeforeShowingPlayerName;
    }

    void Update()
    {
        if (_timeToAnimateIn > 0f && Time.time > _timeToAnimateIn)
        {
            _timeToAnimateIn = -1f;
            LevelReachedLabel.gameObject.SetActive(true);
            HumanNameLabel.gameObject.SetActive(true);
            GetComponent<Animator>().Play("Intro", 0, 0f);
        }
    }
}
