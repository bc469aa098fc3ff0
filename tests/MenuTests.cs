/*
 * Drives the menus through TestGame commands and checks what each one changes. It covers volume
 * settings reaching sounds, the music source and the settings file, and the commentator volume
 * lasting across restarts. It also covers a data reset, the splash, the Esc menu pause and return
 * to the title, quitting, the update-server version panel, the error window and the
 * unreadable-save dialog. Each test uses a new TestGame that is disposed at its end.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SettingsVolumesApplyToTheSoundsThatPlay()
    {
        using (TestGame game = new TestGame())
        {
            game.Run("click GameUIRoot/TitleScreenUI OnOptionsButtonClicked", "wait 1");
            // Setting the slider value and calling its handler are separate commands. The
            // handler's test sound reports the new volume.
            string played = game.Run("set GameUIRoot/SettingsMenu/SoundVolume 0.25", "click GameUIRoot/SettingsMenu OnSoundVolumeChanged");
            Assert.Matches("sound SoundVolumeTest\\d volume 0.25", played);

            game.Run("set GameUIRoot/SettingsMenu/MusicVolume 0.5", "click GameUIRoot/SettingsMenu OnMusicVolumeChanged");
            game.Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "wait 13");
            // The sound volume also applies to a gameplay sound played after the story starts. The
            // music volume reaches the music source itself.
            Assert.Contains("sound ActivateClone volume 0.25", game.Run("click Player PlayCloneActivationAnimation"));
            Assert.Equal(0.5f, AudioManager.Instance.MusicSource.volume);
            // The value is also written to the settings file.
            Assert.Contains("\"SoundVolume\": 0.25", File.ReadAllText(Path.Combine(game.DataFolder, "SettingsData.json")));
        }
    }

    [Fact]
    public void TheCommentatorVolumeSurvivesTwoRestarts()
    {
        using (TestGame game = new TestGame())
        {
            game.Run("click GameUIRoot/TitleScreenUI OnOptionsButtonClicked", "wait 1",
                "set GameUIRoot/SettingsMenu/CommentatorsVolume 0.6", "click GameUIRoot/SettingsMenu OnCommentatorsVolumeChanged");
            // The value has to be there after two restarts in a row, not just one.
            game.Restart();
            game.Restart();
            // The sound matched here plays at the commentator volume 0.6 within 3 s of starting a
            // story.
            Assert.Matches("sound Name_\\w+ volume 0.6", game.Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "wait 3"));
        }
    }

    [Fact]
    public void ResettingTheGameDataFromTheTitleStartsAFreshStoryGame()
    {
        // A saved story at Story3 with a BowUnlock entry gives the reset something to discard.
        // Afterwards the game is back at Story1 in the start area.
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"BowUnlock\":1}", "Story3", "Story1", "Story2")))
        {
            game.Run("click GameUIRoot/TitleScreenUI OnOptionsButtonClicked", "wait 1");
            string printed = game.Run("click GameUIRoot/SettingsMenu OnResetGameDataClicked", "wait 3", "state");
            Assert.DoesNotContain("error", printed);
            Assert.Contains("mode: Story", printed);
            Assert.Contains("level: Story1", printed);
            Assert.Contains("lift: StartArea", printed);
        }
    }

    [Fact]
    public void TheSplashPlaysItsSoundsAndGoesOnToTheTitleScreen()
    {
        using (TestGame game = new TestGame())
        {
            string played = game.Run("load Splash", "anim AlladorSplash PlayWhooshSound", "anim AlladorSplash PlayBarkSound", "anim AlladorSplash PlayZapSound");
            // The three sounds must be printed in the order in which their animation events were
            // fired.
            Assert.Matches("sound Whoosh .*\\s+sound Bark .*\\s+sound Zap ", played);
            Assert.Contains("GameUIRoot/TitleScreenUI", game.Run("anim AlladorSplash GoToNextScene", "frames 1", "show"));
        }
    }

    [Fact]
    public void TheEscMenuPausesAndItsMainMenuButtonReloadsTheSceneToTheTitle()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            // Started just before Escape, so the slow-down runs out while the menu is open.
            TimeManager.Instance.SetTimeScaleForSeconds(0.7f, 0.3f); // a hit slows the game for a moment
            game.Run("key Escape");
            Assert.Contains("GameUIRoot/EscMenu", game.Run("show"));
            Assert.Contains("time scale: 0", game.State());
            Assert.Contains("time scale: 0", game.Run("wait 1", "state")); // the slow-down ended behind the menu

            // After the reload the title is shown with no mode and no player.
            game.Run("click GameUIRoot/EscMenu OnMainMenuClicked", "frames 2");
            string shown = game.Run("show", "state");
            Assert.Contains("GameUIRoot/TitleScreenUI", shown);
            Assert.Contains("mode: None", shown);
            Assert.Contains("player: none", shown);
        }
    }

    [Fact]
    public void ExitQuitsTheGame()
    {
        using (TestGame game = new TestGame())
        {
            Assert.Contains("quit", game.Run("click GameUIRoot/TitleScreenUI OnExitButtonClicked"));
            Assert.True(game.Session.HasQuit);
        }
    }

    [Fact]
    public void ANewerVersionOnTheUpdateServerIsShownWithADownloadLink()
    {
        // The constructor argument is the version the update server reports, here newer than the
        // local 0.9.2.
        using (TestGame game = new TestGame("0.10.0"))
        {
            string shown = game.Run("wait 1", "show");
            Assert.Contains("NewVersionPanel/RemoteVersionLabel: 0.10.0", shown);
            Assert.Contains("NewVersionPanel/LocalVersionLabel: 0.9.2", shown);
            // Only the scheme of the link is checked.
            Assert.Contains("url https://", game.Run("click GameUIRoot/TitleScreenUI/NewVersionPanel OnDownloadButtonClicked"));
        }
    }

    [Fact]
    public void TheSameVersionOnTheUpdateServerShowsNoPanel()
    {
        using (TestGame game = new TestGame("0.9.2"))
        {
            Assert.DoesNotContain("NewVersionPanel/", game.Run("wait 1", "show"));
        }
    }

    [Fact]
    public void AnUnhandledErrorShowsTheErrorWindowAndStopsTheGame()
    {
        using (TestGame game = new TestGame())
        {
            // The debug menu's button raises a NullReferenceException. The error window must show
            // the version, time must stop at scale 0, and ErrorManager must report a crash.
            string printed = game.Run("click GameUIRoot/DebugMenu OnThrowErrorClicked", "frames 1", "show", "state");
            Assert.Contains("exception: NullReferenceException", printed);
            Assert.Contains("GameUIRoot/ErrorWindow", printed);
            Assert.Contains("ErrorWindow/ContextInfoLabel: 0.9.2", printed);
            Assert.Contains("time scale: 0", printed);
            Assert.True(ErrorManager.Instance.HasCrashed());
        }
    }

    [Fact]
    public void SaveDataThatCannotBeReadIsReportedAtStart()
    {
        // prepareDataFolder gets the data folder before the game starts, so the broken file is in
        // place when save data is first read.
        using (TestGame game = new TestGame(prepareDataFolder: folder => File.WriteAllText(Path.Combine(folder, "StoryModeData.json"), "{ broken")))
        {
            string shown = game.Run("show");
            Assert.Contains("GameUIRoot/SaveDataResetDialog", shown);
            // The dialog lists the name of the data that could not be read.
            Assert.Contains(": StoryModeData", shown);
        }
    }
}
