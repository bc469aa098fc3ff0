/*
 * Covers saw blades and floor spikes in story levels started from prepared save data. The
 * saw-blade tests enter the Story6 arena with enemy AI off and hold a body part under a blade
 * through meet. They then check the printed sounds and the part's voxels: a robot's leg gets cut,
 * while the spidertron's leg is untouched and the commentators remark on it. Two more tests check
 * a blade's speed from a mid-run start, and that a slow spike wave still raises spikes.
 */
using System.Linq;
using PicaVoxel;
using UnityEngine;
using Xunit;

public class HazardTests
{
    // The spidertron's level has saw blades running along its sides.
    static TestGame sawBladeLevel()
    {
        TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story6", "Story1", "Story2", "Story3", "Story4", "Story5"));
        game.RideIntoTheArena();
        foreach (AIController enemy in Object.FindObjectsOfType<AIController>())
        {
            enemy.enabled = false; // no mortar fire that knocks the robots out of the arena
        }
        game.Run("wait 8");
        return game;
    }

    static MechBodyPart leftLeg(Character character)
    {
        // First throws if the character has no left-leg part.
        return character.GetComponentsInChildren<MechBodyPart>().First(part => part.PartType == MechBodyPartType.LeftLeg);
    }

    // Keeps the character's body part where a saw blade's disc runs and reports their meeting every frame for a while;
    // returns what the game printed meanwhile.
    static string meet(TestGame game, Character character, MechBodyPart part)
    {
        SawBlade sawBlade = Object.FindObjectOfType<SawBlade>();
        string cutArea = game.Session.PathOf(sawBlade.CutAreas[0].transform);
        // The chunk path is wrapped in quotes so the trigger command reads it as one argument.
        string chunk = "\"" + game.Session.PathOf(part.GetComponentInChildren<Chunk>().transform) + "\"";
        string output = "";
        for (int frame = 0; frame < 10; frame++)
        {
            // Only x and z are matched, so the character keeps its height. The offset is taken
            // again every frame because the blade keeps moving.
            Vector3 offset = sawBlade.transform.position - part.transform.position;
            character.transform.position += new Vector3(offset.x, 0f, offset.z);
            output += game.Run("trigger " + cutArea + " " + chunk, "frames 1");
        }
        return output;
    }

    [Fact]
    public void ASawBladeThatMeetsARobotCutsItsVoxels()
    {
        using (TestGame game = sawBladeLevel())
        {
            Character robot = CharacterTracker.Instance.GetEnemyCharacters().First(enemy => enemy is FirstPersonMover);
            MechBodyPart leg = leftLeg(robot);
            Assert.Contains("sound SwordImpacts", meet(game, robot, leg));
            // A voxel with Value 1 or one that is inactive counts as cut. The spidertron test
            // asserts the opposite on the same condition.
            Assert.Contains(leg.GetComponent<Volume>().GetCurrentFrame().Voxels, voxel => voxel.Value == 1 || !voxel.Active);
        }
    }

    [Fact]
    public void ASawBladeThatMeetsTheSpidertronFailsToCutAndTheCommentatorsSaySo()
    {
        using (TestGame game = sawBladeLevel())
        {
            MortarWalker spidertron = Object.FindObjectOfType<MortarWalker>();
            MechBodyPart leg = leftLeg(spidertron);
            // "show" is appended so the commentators' subtitle text is in the output too.
            string met = meet(game, spidertron, leg) + game.Run("show");
            Assert.Contains("sound SpidertronIsImmuneToSawblades0", met);
            Assert.Contains("Spidertron armor is immune to saw blades.", met);
            Assert.DoesNotContain(leg.GetComponent<Volume>().GetCurrentFrame().Voxels, voxel => voxel.Value == 1 || !voxel.Active);
        }
    }

    [Fact]
    public void ASawBladeStartingHalfwayAlongItsRunMovesAtItsFullSpeed()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story6", "Story1", "Story2", "Story3", "Story4", "Story5")))
        {
            game.Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "frames 2");
            SawBlade sawBlade = Object.FindObjectsOfType<SawBlade>().First(blade => blade.transform.localPosition.x > 0f); // its spawner's offset is 0.5
            Vector3 start = sawBlade.transform.position;
            game.Run("wait 1");
            // Checked to one decimal place. 14 m in 4 s is 3.5 m/s, so after one second the blade
            // has moved 3.5 m, the same rate as a blade that starts at the beginning of its run.
            Assert.Equal(3.5f, (sawBlade.transform.position - start).magnitude, 1); // 14 m in 4 s
        }
    }

    [Fact]
    public void ASlowWaveOfFloorSpikesStillRaisesSpikes()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story3", "Story1", "Story2")))
        {
            // A wave that crosses the floor in 4 s passes fewer than one row a frame.
            Resources.Load<Transform>("Prefabs/Levels/SpikeArena").GetComponentInChildren<FloorSpikePlane>(true).TimeToTraverseArena = 4f;
            string states = game.Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked");
            // State is sampled every second for 12 s, because a single snapshot could miss the
            // moment the spikes are up.
            for (int second = 0; second < 12; second++)
            {
                states += game.Run("wait 1", "state");
            }
            Assert.Contains("floor spikes up: ", states);
        }
    }
}
