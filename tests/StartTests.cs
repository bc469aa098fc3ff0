/*
 * Starts a fresh game and checks that within two frames the title screen shows version 0.9.2 and
 * no exception has been printed.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void TheGameStartsAtTheTitleScreenShowingItsVersion()
    {
        using (TestGame game = new TestGame())
        {
            string shown = game.Run("frames 2", "show");
            Assert.Contains("GameUIRoot/TitleScreenUI", shown);
            Assert.Contains("Version: 0.9.2", shown);
            Assert.DoesNotContain("exception:", shown);
        }
    }
}
