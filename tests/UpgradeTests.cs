/*
 * Checks the upgrade room by driving a TestGame through text commands. Each test starts with no
 * save, wins the first story round and opens the upgrade robot's menu with openUpgradeMenu, then
 * buys one upgrade. iconPath finds an icon by the upgrade it describes, so the tests don't depend
 * on the order of the icons. Results are read from what the show and state commands print, and
 * sometimes from the live UI objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UpgradeTests
{
    // After the first won round: back in the upgrade room, grabbed by the upgrade robot, its menu open.
    private static void openUpgradeMenu(TestGame game)
    {
        // With no save this round is the first level; killing its enemies wins it, and the lift is
        // then ridden back to the upgrade room.
        game.StartStoryRound();
        game.KillEnemies();
        game.Run("wait 3", "trigger ArenaLiftManager/Lift Player", "wait 8");
        // Holding S walks the player toward the station before E interacts; the robot's animation
        // event is fired through the anim command.
        game.Run("hold S", "wait 0.5", "release S", "frames 1", "key E", "wait 2", "anim UpgradeStation/Robot ReparentPlayerCamera", "wait 2");
    }

    private static string iconPath(UpgradeType upgradeType)
    {
        UpgradeUIIcon[] icons = GameUIRoot.Instance.UpgradeUI.IconContainer.GetComponentsInChildren<UpgradeUIIcon>();
        // FindIndex yields -1 when no icon has that type, which would build a path ending in [-1].
        int index = System.Array.FindIndex(icons, icon => icon.GetDescription().UpgradeType == upgradeType);
        return "GameUIRoot/UpgradeUI/IconContainer/UpgradeUIIcon(Clone)[" + index + "]";
    }

    [Fact]
    public void ASkillPointBuysTheBowAndThePlayerCanSwitchToIt()
    {
        using (TestGame game = new TestGame())
        {
            openUpgradeMenu(game);
            Assert.Contains("GameUIRoot/UpgradeUI/AvailableBox/AvailableUpgradesLabel: 1", game.Run("show"));
            game.Run("click " + iconPath(UpgradeType.BowUnlock) + " OnButtonClicked");
            // Winning the first round gives one skill point, as the label checked above shows, and
            // buying the bow spends it.
            Assert.Contains("skill points: 0", game.State());

            game.Run("click GameUIRoot/UpgradeUI OnConfirmButtonClicked", "wait 1", "anim UpgradeStation/Robot ReleasePlayerAfterUpgrade", "wait 2");
            Assert.Contains("GameUIRoot/TutorialOverlayBow", game.Run("show"));
            game.Run("click GameUIRoot/TutorialOverlayBow OnOKClicked", "wait 1", "key Alpha2");
            Assert.Contains("weapon Bow", game.State());
        }
    }

    [Fact]
    public void ThePlayerReleasedAfterAnUpgradeLandsOnTheUpgradeRoomFloor()
    {
        using (TestGame game = new TestGame())
        {
            openUpgradeMenu(game);
            game.Run("click " + iconPath(UpgradeType.KickUnlock) + " OnButtonClicked", "click GameUIRoot/UpgradeUI OnConfirmButtonClicked", "wait 1");
            game.Run("anim UpgradeStation/Robot ReleasePlayerAfterUpgrade", "wait 3");
            // The pattern fixes the height at -20.0 and accepts any x and z.
            Assert.Matches("player: position \\([-0-9.]+, -20\\.0, [-0-9.]+\\), alive", game.State());
        }
    }

    [Fact]
    public void ABoughtCloneWaitsInTheUpgradeRoomAndTakesOverWhenThePlayerDies()
    {
        using (TestGame game = new TestGame())
        {
            openUpgradeMenu(game);
            game.Run("click " + iconPath(UpgradeType.Clone) + " OnButtonClicked", "wait 3");
            Assert.Contains("clones: 1", game.State());
            Assert.Equal(1, GameUIRoot.Instance.CloneUI.transform.childCount);

            game.Run("anim UpgradeStation/Robot ReleasePlayerAfterClone", "wait 2");
            game.Run("trigger ArenaLiftManager/Lift Player", "wait 7", "click Player Kill", "wait 4");
            string state = game.State();
            Assert.Contains("clones: 0", state);
            Assert.Contains("lift: UpgradeRoom", state);
            Assert.Matches("player: position \\([-0-9.]+, -20\\.0, [-0-9.]+\\), alive", state);
            // When the clone takes over, both the clone count and the clone icons drop back to
            // zero.
            Assert.Equal(0, GameUIRoot.Instance.CloneUI.transform.childCount);
        }
    }
}
