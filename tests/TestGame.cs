using System;
using System.IO;
using CloneDroneHost;
using Stubs;

// The game as host/ runs it: the Gameplay scene in a data folder of its own, with a local update server.
public sealed class TestGame : IDisposable
{
    private readonly StringWriter _output = new StringWriter();
    private readonly UpdateServer _updateServer;
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "clonedrone-test-" + Guid.NewGuid());
    public readonly GameSession Session;

    public TestGame(string latestVersion = "0.9.2")
    {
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
