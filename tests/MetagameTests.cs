using System.IO;
using Xunit;

public class MetagameTests
{
    [Fact]
    public void TheEmperorArrivesAtTheLevelThatTriggersItAndHisRobotsFlyIn()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story4", "Story1", "Story2", "Story3")))
        {
            game.RideIntoTheArena();
            Assert.Contains("enemies alive: 2", game.State());
            Assert.Empty(CharacterTracker.Instance.GetEnemyCharacters().FindAll(enemy => enemy.gameObject.activeSelf));

            string arrival = game.Run("anim EmperorArrivalManager/EmperorSection OnEmperorLanded", "wait 20");
            Assert.Contains("sound EmperorSpeech1", arrival);
            Assert.Equal(2, CharacterTracker.Instance.GetEnemyCharacters().FindAll(enemy => enemy.gameObject.activeSelf).Count);
            Assert.Contains("\"CurrentProgress\": 1", File.ReadAllText(Path.Combine(game.DataFolder, "MetagameData.json")));
        }
    }

    [Fact]
    public void AtTheGarbageEscapeLevelTheGhostLowersTheForcefieldAndTheHumanEscapes()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story5", "Story1", "Story2", "Story3", "Story4")))
        {
            game.RideIntoTheArena();
            game.KillEnemies();
            string ghost = game.Run("wait 25", "show", "state");
            Assert.Contains("sound GhostLowerForcefield0", ghost);
            Assert.Contains("sound ForcefieldOverload", ghost);
            Assert.Contains("skill points: 0", ghost);

            game.Run("trigger GarbageManager/GarbageShute/GarbageShuteEnterTrigger Player", "trigger CutSceneManager/CityEscapeArea/GarbageEscapeCutsceneTrigger Player");
            string escaped = game.Run("anim CutSceneManager/CityEscapeArea/GarbageEscapeCutscene ShowGhostWinScene", "wait 20", "show");
            Assert.Contains("GameUIRoot/GhostWinUI/ContinuePanel/Title: The humans escaped!", escaped);
            Assert.Contains("\"NumHumansEscaped\": 1", File.ReadAllText(Path.Combine(game.DataFolder, "MetagameData.json")));
        }
    }
}
