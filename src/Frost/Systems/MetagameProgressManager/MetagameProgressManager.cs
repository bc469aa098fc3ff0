/// <summary>
/// Persists cross-run story progress in a MetagameData record saved under "MetagameData" after each
/// change: a progress stage, a count of escaped humans and a first-win flag. Initialize must run
/// before any getter or setter, because _data stays null until it loads or creates that record.
/// Initialize also subscribes to LevelDefeated through the once variant, and that handler sets the
/// first-win flag.
/// </summary>
public class MetagameProgressManager : Singleton<MetagameProgressManager>
{
    public class MetagameData
    {
        public MetagameProgress CurrentProgress;

        public int NumHumansEscaped;

        public bool HasBeatenFirstLevelOnce;
    }

    public int NumEscapedHumansForFinalBattle;

    private MetagameData _data;

    public void Initialize()
    {
        if (!Singleton<DataRepository>.Instance.TryLoad<MetagameData>("MetagameData", out _data))
        {
            _data = new MetagameData();
            _data.CurrentProgress = MetagameProgress.P0_None;
            _data.NumHumansEscaped = 0;
            saveData();
        }
        Singleton<GlobalEventManager>.Instance.AddEventListenerOnce("LevelDefeated", onLevelDefeated);
    }

    private void saveData()
    {
        Singleton<DataRepository>.Instance.Save(_data, "MetagameData");
    }

    private void onLevelDefeated()
    {
        _data.HasBeatenFirstLevelOnce = true;
        saveData();
    }

    public void SetProgress(MetagameProgress progress)
    {
        _data.CurrentProgress = progress;
        saveData();
    }

    public void IncreaseNumHumansEscaped()
    {
        _data.NumHumansEscaped++;
        saveData();
        // Each escape also swaps the first level's intro speech through CutSceneManager.
        Singleton<CutSceneManager>.Instance.SetFirstLevelIntroSpeechOverride("LevelIntroAfterEscape");
    }

    public int GetNumHumansEscaped()
    {
        return _data.NumHumansEscaped;
    }

    public void ResetProgress()
    {
        // Resets only the stage; the escape count and the first-win flag are kept.
        SetProgress(MetagameProgress.P0_None);
        Singleton<GlobalEventManager>.Instance.Dispatch("MetagameDataReset");
    }

    public MetagameProgress GetProgress()
    {
        return _data.CurrentProgress;
    }

    public bool HasReached(MetagameProgress progress)
    {
        // Compares enum values, so stages count as reached in declaration order. Once at
        // P1_EmperorArrived, HasReached(P0_None) is also true.
        return _data.CurrentProgress >= progress;
    }

    public bool HasBeatenFirstLevelOnce()
    {
        return _data.HasBeatenFirstLevelOnce;
    }

    public string GetLevelIntroOverrideForCurrentLevel()
    {
        LevelDescription level = Singleton<LevelManager>.Instance.GetCurrentLevelDescription();
        // The emperor intro is returned only for a level triggering P1_EmperorArrived before that
        // stage is reached. After SetProgress records the stage, this returns null.
        if (level.ProgressTrigger == MetagameProgress.P1_EmperorArrived && !HasReached(MetagameProgress.P1_EmperorArrived))
        {
            return "EmperorArrivesLevelIntro";
        }
        return null;
    }
}
