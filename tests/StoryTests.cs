/*
 * Plays the opening of a story game. The tests cover building a human and spawning Story1, winning
 * a round for a skill point and riding the lift to Story2, and losing the game. They also cover
 * garbage robots collecting a dead robot and its dropped sword, and the commentators raising their
 * heads toward a player placed above their booth.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests
{
    [Fact]
    public void AStoryGameBuildsAHumanAndSpawnsTheFirstLevel()
    {
        using (TestGame game = new TestGame())
        {
            game.Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "wait 15");
            string state = game.State();
            Assert.Contains("mode: Story", state);
            Assert.Contains("level: Story1", state);
            // Story1 gives an exact player spawn position and one enemy.
            Assert.Contains("player: position (-60.5, -20.0, -30.0), alive", state);
            Assert.Contains("enemies alive: 1", state);
            string shown = game.Run("show");
            Assert.Matches("HumanFactsUI/NameLabel: \\w+ \\w+", shown);
            Assert.Matches("HumanFactsUI/OccupationLabel: \\w+", shown);
            Assert.Contains("GameUIRoot/Subtitles/SubtitleText: ", shown);
            Assert.DoesNotContain("GameUIRoot/TitleScreenUI", shown);
        }
    }

    [Fact]
    public void WinningARoundGivesASkillPointAndTheLiftTakesThePlayerToTheNextLevel()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            Assert.Contains("lift: Arena", game.State());
            game.KillEnemies();
            // After 3 s the skill point has been given and the victory has been announced.
            string afterVictory = game.Run("wait 3", "state");
            Assert.Contains("skill points: 1", afterVictory);
            Assert.Contains("sound AnnounceVictory", afterVictory);

            // Riding the lift leads to the upgrade room with Story2 loaded and its two enemies
            // spawned. The one skill point shows as one available upgrade.
            string back = game.Run("trigger ArenaLiftManager/Lift Player", "wait 8", "state", "show");
            Assert.Contains("lift: UpgradeRoom", back);
            Assert.Contains("level: Story2", back);
            Assert.Contains("enemies alive: 2", back);
            Assert.Contains("UpgradeAvailableText/Label: Upgrades: 1", back);
            Assert.Contains("HumanFactsUI/NextHumanLabel: Current Human:", back);
        }
    }

    [Fact]
    public void ThePlayerDyingWithNoClonesLosesTheGameBackToTheFirstLevel()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            game.KillEnemies();
            // The first command wins Story1 and rides to the upgrade room.
            game.Run("wait 3", "trigger ArenaLiftManager/Lift Player", "wait 8");
            // This ride goes into the Story2 arena, where the player is killed.
            game.Run("trigger ArenaLiftManager/Lift Player", "wait 7", "click Player Kill", "wait 3");
            string lost = game.Run("show", "state");
            Assert.Contains("GameUIRoot/WinLoseDialog", lost);
            Assert.Contains("dead", lost);
            // Losing takes away the skill point earned in Story1.
            Assert.Contains("skill points: 0", lost);
        }
    }

    [Fact]
    public void AfterAWonRoundGarbageRobotsCarryTheDeadRobotAndItsWeaponsIntoTheShute()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            // The enemy is taken before KillEnemies so the same character can be checked after it
            // is dead.
            Character enemy = CharacterTracker.Instance.GetEnemyCharacters()[0];
            game.KillEnemies();
            // Right after the kill the body is only marked ready. Robots appear within 5 s, and
            // the body is in the shute 10 s later, by which time no enemy counts as alive.
            Assert.Equal(GarbageState.ReadyToCollect, enemy.GetComponent<GarbageTarget>().State);
            game.Run("wait 5");
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<GarbageRobot>());
            game.Run("wait 10");
            Assert.Equal(GarbageState.InGarbageShute, enemy.GetComponent<GarbageTarget>().State);
            Assert.Contains("enemies alive: 0", game.State());
        }
    }

    [Fact]
    public void ADeadSwordsmansSwordAndNoBowIsCarriedByAGarbageRobotAndSorted()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            game.KillEnemies();
            // Single requires exactly one dropped weapon, the sword, so no bow was dropped.
            GarbageTarget sword = UnityEngine.Object.FindObjectsOfType<GarbageTarget>().Single(target => target.name == "DroppedWeapon");
            Assert.Equal(WeaponType.Sword, sword.SortingWeaponType);
            Assert.Contains("sound SwordHitGround", game.Run("wait 2"));

            Assert.Contains("sound GarbageHelicopterLoop", game.Run("wait 15"));
            Assert.Equal(GarbageState.InGarbageShute, sword.State);
            // The sorter trigger is fired for the sword directly.
            game.Run("trigger GarbageManager/GarbageRoom/GarbageSorterTrigger " + game.Session.PathOf(sword.transform), "wait 5");
            Assert.Equal(GarbageState.Sorted, sword.State);
        }
    }

    [Fact]
    public void TheCommentatorsLookUpAtAPlayerAboveThem()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story2", "Story1")))
        {
            game.Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked");
            // Waits frame by frame, up to 1800 frames, until no one is speaking, so the head check
            // is not made during speech.
            for (int frame = 0; frame < 1800 && SpeechAudioManager.Instance.IsAnyoneSpeaking(); frame++)
            {
                game.Run("frames 1");
            }
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            // Made kinematic so that physics does not move the player away from the placed height
            // during the 2 s wait.
            player.GetComponent<Rigidbody>().isKinematic = true;
            player.transform.position = new Vector3(0f, 20f, 0f); // above the booth (12 m up)
            game.Run("wait 2");
            CommentatorAnimator[] commentators = Object.FindObjectsOfType<CommentatorAnimator>();
            Assert.NotEmpty(commentators);
            // Every commentator's head must point upward, with a y component of its forward vector
            // above 0.1.
            Assert.All(commentators, commentator => Assert.True(commentator.HeadTransform.forward.y > 0.1f));
        }
    }
}
