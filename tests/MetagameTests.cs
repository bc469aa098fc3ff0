/*
 * Checks two story metagame events reached from saves at Story4 and Story5. In the first, the
 * emperor arrives, his robots become active and CurrentProgress in MetagameData.json advances. In
 * the second, the ghost lowers the garbage forcefield so a human escapes; the test also tracks
 * where the ghost's face moves during that cutscene.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MetagameTests
{
    [Fact]
    public void TheEmperorArrivesAtTheLevelThatTriggersItAndHisRobotsFlyIn()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story4", "Story1", "Story2", "Story3")))
        {
            game.RideIntoTheArena();
            // Two enemies exist, but none is active until the emperor has landed.
            Assert.Contains("enemies alive: 2", game.State());
            Assert.Empty(CharacterTracker.Instance.GetEnemyCharacters().FindAll(enemy => enemy.gameObject.activeSelf));

            // The landing animation event is fired directly, then 20 s covers the speech and the
            // robots' arrival.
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
            // No skill point is counted for this win, unlike the Story1 win, which gives one.
            Assert.Contains("skill points: 0", ghost);

            // Fires the shute-entry trigger and the escape-cutscene trigger for the player instead
            // of walking there.
            game.Run("trigger GarbageManager/GarbageShute/GarbageShuteEnterTrigger Player", "trigger CutSceneManager/CityEscapeArea/GarbageEscapeCutsceneTrigger Player");
            string escaped = game.Run("anim CutSceneManager/CityEscapeArea/GarbageEscapeCutscene ShowGhostWinScene", "wait 20", "show");
            Assert.Contains("GameUIRoot/GhostWinUI/ContinuePanel/Title: The humans escaped!", escaped);
            Assert.Contains("\"NumHumansEscaped\": 1", File.ReadAllText(Path.Combine(game.DataFolder, "MetagameData.json")));
        }
    }

    [Fact]
    public void TheGhostsFaceGoesToTheForcefieldAndBackBeforeTheLookAtIsCleared()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story5", "Story1", "Story2", "Story3", "Story4")))
        {
            game.RideIntoTheArena();
            game.KillEnemies();
            GhostLowerForcefieldCutscene ghost = Object.FindObjectOfType<GhostLowerForcefieldCutscene>();
            Transform face = ghost.GhostFaceMover.transform;
            Vector3 forcefield = GarbageManager.Instance.GarbageForceField.transform.position;
            float startDistance = (face.position - forcefield).magnitude;
            game.Run("wait 10");
            // After 10 s the face must be more than 5 m closer to the forcefield than at the
            // start.
            Assert.True((face.position - forcefield).magnitude < startDistance - 5f);

            // The ghost's speech ending clears the look-at and destroys the ghost.
            Vector3 lastPosition = face.position;
            // Polls every half second until Unity reports the destroyed ghost as null.
            // lastPosition keeps the face position from the last poll where the ghost still
            // existed.
            while (ghost != null)
            {
                lastPosition = face.position;
                game.Run("wait 0.5");
            }
            // Unity's Vector3 == allows a tiny tolerance, so this asserts that the face was back
            // at about the world origin.
            Assert.True(lastPosition == Vector3.zero);
            // Time runs at normal speed again after the cutscene.
            Assert.Contains("time scale: 1", game.State());
        }
    }
}
