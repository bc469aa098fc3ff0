/*
 * Checks that DataRepository saves GameData as JSON files under Application.persistentDataPath and
 * reads them back. It also checks that a corrupt file falls back to its last good copy, and that
 * names whose files could not be recovered are listed. Each test instance gets its own temp
 * folder, set before the component is created and deleted afterwards.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataRepositoryTests : System.IDisposable
{
    /// <summary>
    /// A new GUID per test instance keeps tests from reading each other's save files.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "clonedrone-data-" + System.Guid.NewGuid());
    private readonly DataRepository _repository;

    public DataRepositoryTests()
    {
        // The engine loop is reset and the data path is pointed at the temp folder before the
        // repository component is created.
        EngineLoop.Reset();
        Application.persistentDataPath = _folder;
        _repository = new GameObject("DataRepository").AddComponent<DataRepository>();
    }

    public void Dispose()
    {
        // Directory.Delete throws when the folder does not exist, so the check comes first.
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Only the bow level varies, so the recovery test can tell the saved copy (level 3) apart.
    /// </summary>
    private static GameData gameData(int bowLevel)
    {
        GameData data = new GameData();
        data.NumClones = 2;
        data.PlayerUpgrades = new Dictionary<UpgradeType, int> { { UpgradeType.BowUnlock, bowLevel }, { UpgradeType.Jetpack, 1 } };
        data.LevelIDsBeatenThisPlaythrough = new List<string> { "Story1" };
        return data;
    }

    [Fact]
    public void GameDataComesBackWithItsUpgrades()
    {
        _repository.Save(gameData(2), "StoryModeData");

        GameData loaded;
        Assert.True(_repository.TryLoad("StoryModeData", out loaded));
        Assert.Equal(2, loaded.NumClones);
        Assert.Equal(2, loaded.PlayerUpgrades[UpgradeType.BowUnlock]);
        Assert.Equal(1, loaded.PlayerUpgrades[UpgradeType.Jetpack]);
        Assert.Equal(new[] { "Story1" }, loaded.LevelIDsBeatenThisPlaythrough);
    }

    [Fact]
    public void ACorruptFileIsRecoveredFromItsLastGoodCopy()
    {
        _repository.Save(gameData(3), "StoryModeData");
        // Overwrites the freshly saved file with truncated JSON. The load must then come from the
        // copy kept by Save, which still has BowUnlock 3.
        File.WriteAllText(Path.Combine(_folder, "StoryModeData.json"), "{\"NumClones\": 2, \"PlayerUpg");

        GameData loaded;
        Assert.True(_repository.TryLoad("StoryModeData", out loaded));
        Assert.Equal(3, loaded.PlayerUpgrades[UpgradeType.BowUnlock]);
        // A file that was recovered is not listed as corrupt.
        Assert.Empty(_repository.GetLoadedDataCorruptWithNoRecovery());
    }

    [Fact]
    public void ACorruptFileWithNoGoodCopyIsReported()
    {
        Directory.CreateDirectory(_folder);
        File.WriteAllText(Path.Combine(_folder, "SettingsData.json"), "not json at all");

        SettingsData loaded;
        // MetagameData has no file at all. TryLoad fails for it but does not list it, so only the
        // unreadable SettingsData appears.
        Assert.False(_repository.TryLoad("SettingsData", out loaded));
        Assert.False(_repository.TryLoad("MetagameData", out loaded));
        Assert.Equal(new[] { "SettingsData" }, _repository.GetLoadedDataCorruptWithNoRecovery());
    }
}
