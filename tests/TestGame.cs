using System;
using System.IO;
using System.Linq;
using CloneDroneHost;
using Stubs;
using UnityEngine;

// The game as host/ runs it: the Gameplay scene in a data folder of its own, with a local update server.
public sealed class TestGame : IDisposable
{
    private readonly StringWriter _output = new StringWriter();
    private readonly UpdateServer _updateServer;
    public readonly string DataFolder;
    public GameSession Session { get; private set; }

    public TestGame(string latestVersion = "0.9.2", Action<string> prepareDataFolder = null)
    {
        // A fresh folder per game, so no two tests share save or settings files.
        DataFolder = Path.Combine(Path.GetTempPath(), "clonedrone-test-" + Guid.NewGuid());
        Directory.CreateDirectory(DataFolder);
        if (prepareDataFolder != null)
        {
            // Runs before the game starts, so the prepared files are what it loads.
            prepareDataFolder(DataFolder);
        }
        // Created before start, because the session is given its URL.
        _updateServer = new UpdateServer(latestVersion);
        start();
    }

    private void start()
    {
        Session = new GameSession(new HostSettings { DataFolder = DataFolder, UpdateUrl = _updateServer.Url }, _output);
        Session.Start();
    }

    // Quits and starts the game again with the same data folder.
    public void Restart()
    {
        // The update server and data folder stay, so the restarted game reads what the first one
        // saved.
        Session.Dispose();
        start();
    }

    // Prepares a data folder with a story playthrough saved at `levelID`, the levels before it won, and the
    // player's upgrades as JSON (e.g. {"BowUnlock":1}).
    public static Action<string> SavedStory(string upgrades, string levelID, params string[] levelsWon)
    {
        // For example, ("{}", "Story3", "Story1", "Story2") saves the current level Story3 with
        // ["Story1","Story2"] beaten. The human is always the same.
        return folder => File.WriteAllText(Path.Combine(folder, "StoryModeData.json"),
            "{\"PlayerUpgrades\":" + upgrades + ",\"CurentLevelID\":\"" + levelID + "\",\"LevelIDsBeatenThisPlaythrough\":["
            + string.Join(",", levelsWon.Select(level => "\"" + level + "\"")) + "],\"LevelPrefabsBeatenThisPlaythrough\":[],"
            + "\"HumanFacts\":{\"FirstName\":\"Ada\",\"LastName\":\"Byron\",\"Occupation\":\"Pilot\",\"Age\":36,\"FavouriteColorIndex\":1}}");
    }

    // Runs the commands and returns what the game printed meanwhile.
    public string Run(params string[] commands)
    {
        // Cleared first, so the result holds only what these commands printed.
        _output.GetStringBuilder().Clear();
        foreach (string command in commands)
        {
            Session.Execute(command);
        }
        return _output.ToString();
    }

    public string State()
    {
        return Run("state");
    }

    // From the title screen into the arena of the first level: the human is built, rides the lift, the round starts.
    public void StartStoryRound()
    {
        // The first level waits 13 s against 3 s in RideIntoTheArena, to give time for the human
        // to be built first.
        Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "wait 13", "trigger ArenaLiftManager/Lift Player", "wait 7");
        Run("click GameUIRoot/TutorialOverlay OnOKClicked");
    }

    // A saved game past the first level starts in the upgrade room: straight onto the lift and into the arena.
    public void RideIntoTheArena()
    {
        Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "wait 3", "trigger ArenaLiftManager/Lift Player", "wait 7");
        Run("click GameUIRoot/TutorialOverlay OnOKClicked");
    }

    // Kills every enemy of the round (as the debug menu's button does, one by one).
    public void KillEnemies()
    {
        // Copied first, so the kills can't change the list being walked.
        foreach (Character enemy in CharacterTracker.Instance.GetEnemyCharacters().ToArray())
        {
            enemy.Kill();
        }
        // One frame lets the game react to the deaths before the caller looks.
        Run("frames 1");
    }

    public void Dispose()
    {
        // The game is shut down before its data folder is deleted.
        Session.Dispose();
        _updateServer.Dispose();
        if (Directory.Exists(DataFolder))
        {
            Directory.Delete(DataFolder, true);
        }
    }
}
