// Starts the game in the Gameplay scene and runs the commands of a script, or of standard input, one a line.
using System;
using System.IO;
using CloneDroneHost;

public static class Program
{
    public static int Main(string[] args)
    {
        HostSettings settings = new HostSettings();
        string scriptPath = null;
        for (int i = 0; i < args.Length; i++)
        {
            // A flag given last, with no value after it, falls through to the "--" branch and
            // exits with the usage message and code 2.
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                settings.DataFolder = args[++i];
            }
            else if (args[i] == "--update-url" && i + 1 < args.Length)
            {
                settings.UpdateUrl = args[++i];
            }
            else if (args[i].StartsWith("--"))
            {
                Console.Error.WriteLine("usage: dotnet run --project host -- [--data DIR] [--update-url URL] [SCRIPT]");
                return 2;
            }
            else
            {
                // Only the last plain argument is used as the script; earlier ones are
                // overwritten.
                scriptPath = args[i];
            }
        }

        // Without an address of its own the version check asks a stand-in server here, which knows this version.
        Stubs.UpdateServer updateServer = null;
        if (settings.UpdateUrl == null)
        {
            updateServer = new Stubs.UpdateServer(VersionNumberManager.LoadVersionStringFromFile());
            settings.UpdateUrl = updateServer.Url;
        }

        using TextReader script = scriptPath == null ? Console.In : new StreamReader(scriptPath);
        using (GameSession session = new GameSession(settings, Console.Out))
        {
            session.Start();
            string line;
            // HasQuit is tested before each read, so no line is read after the session quits.
            while (!session.HasQuit && (line = script.ReadLine()) != null)
            {
                try
                {
                    session.Execute(line);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException)
                {
                    Console.WriteLine("? " + e.Message);
                }
            }
        }
        if (updateServer != null)
        {
            updateServer.Dispose();
        }
        return 0;
    }
}
