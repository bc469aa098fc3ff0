/*
 * Plays an endless run from the title screen. The run starts in a Bronze tier level and the lift
 * ride shows the difficulty. Killing the player then shows the result screen and writes the
 * reached level to the endless high-score file.
 */
using System.IO;
using Xunit;

public class EndlessTests
{
    [Fact]
    public void AnEndlessRunStartsInTheFirstTierAndItsDeathRecordsAHighScore()
    {
        using (TestGame game = new TestGame())
        {
            game.Run("click GameUIRoot/TitleScreenUI OnPlayEndlessButtonClicked", "wait 13");
            Assert.Matches("level: EndlessBronze\\d", game.State());
            string arrived = game.Run("trigger ArenaLiftManager/Lift Player", "wait 7", "show");
            Assert.Contains("GameUIRoot/DifficultyShiftUI", arrived);
            Assert.Contains("RoundInfoDisplay/DifficultyLabel: Bronze", arrived);

            // The tutorial overlay is dismissed before the player is killed, and 4 s are allowed
            // for the result screen.
            string over = game.Run("click GameUIRoot/TutorialOverlay OnOKClicked", "click Player Kill", "wait 4", "show");
            Assert.Contains("EndlessResultScreen/LevelReachedLabel: 1", over);
            Assert.Matches("HighScoresContainer/EndlessHighScoreDisplay\\(Clone\\)/HumanNameLabel: 1\\. \\w+ \\w+", over);
            Assert.Contains("\"LevelReached\": 1", File.ReadAllText(Path.Combine(game.DataFolder, "EndlessHighScores.json")));
        }
    }
}
