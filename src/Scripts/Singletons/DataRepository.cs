using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Saves and loads the game's data as JSON files under Application.persistentDataPath.
/// Each save also leaves a last good copy; a file that can't be read is recovered from it,
/// or, when there is none, reported by GetLoadedDataCorruptWithNoRecovery.
/// </summary>
public class DataRepository : Singleton<DataRepository>
{
    private const string BACKUP_EXTENSION = ".bak";

    private List<string> _loadedDataCorruptWithNoRecovery = new List<string>();

    public bool TryLoad<T>(string dataName, out T data)
    {
        string path = getPath(dataName);
        if (tryRead(path, out data))
        {
            return true;
        }
        if (tryRead(path + BACKUP_EXTENSION, out data))
        {
            Debug.LogWarning("Recovered " + dataName + " from its last good copy");
            File.Copy(path + BACKUP_EXTENSION, path, true);
            return true;
        }
        if (File.Exists(path) && !_loadedDataCorruptWithNoRecovery.Contains(dataName))
        {
            _loadedDataCorruptWithNoRecovery.Add(dataName);
        }
        return false;
    }

    public void Save(object data, string dataName)
    {
        string path = getPath(dataName);
        string json = JsonConvert.SerializeObject(data, Formatting.Indented);
        Directory.CreateDirectory(Application.persistentDataPath);
        // The data file first, then its copy: whichever write is cut short, the other one holds good data.
        File.WriteAllText(path, json);
        File.WriteAllText(path + BACKUP_EXTENSION, json);
    }

    public List<string> GetLoadedDataCorruptWithNoRecovery()
    {
        return _loadedDataCorruptWithNoRecovery;
    }

    private static string getPath(string dataName)
    {
        return Path.Combine(Application.persistentDataPath, dataName + ".json");
    }

    private static bool tryRead<T>(string path, out T data)
    {
        data = default(T);
        if (!File.Exists(path))
        {
            return false;
        }
        try
        {
            data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
        catch (JsonException)
        {
            return false;
        }
        return data != null;
    }
}
