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
    public readonly GameSession Session;

    public TestGame(string latestVersion = "0.9.2", Action<string> prepareDataFolder = null)
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "clonedrone-test-" + Guid.NewGuid());
        Directory.CreateDirectory(DataFolder);
        if (prepareDataFolder != null)
        {
            prepareDataFolder(DataFolder);
        }
        _updateServer = new UpdateServer(latestVersion);
        Session = new GameSession(new HostSettings { DataFolder = DataFolder, UpdateUrl = _updateServer.Url }, _output);
        Session.Start();
    }

    // Runs the commands and returns what the game printed meanwhile.
    public string Run(params string[] commands)
    {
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
        Run("click GameUIRoot/TitleScreenUI OnPlayStoryButtonClicked", "wait 13", "trigger ArenaLiftManager/Lift Player", "wait 7");
        Run("click GameUIRoot/TutorialOverlay OnOKClicked");
    }

    public string[] EnemyPaths()
    {
        return CharacterTracker.Instance.GetEnemyCharacters().Select(enemy => "LevelSpecificWorldRoot/" + enemy.name).Distinct().ToArray();
    }

    // Kills every enemy of the round (as the debug menu's button does, one by one).
    public void KillEnemies()
    {
        foreach (Character enemy in CharacterTracker.Instance.GetEnemyCharacters().ToArray())
        {
            enemy.Kill();
        }
        Run("frames 1");
    }

    public void Dispose()
    {
        Session.Dispose();
        _updateServer.Dispose();
        if (Directory.Exists(DataFolder))
        {
            Directory.Delete(DataFolder, true);
        }
    }
}
