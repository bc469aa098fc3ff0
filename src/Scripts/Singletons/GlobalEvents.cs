/// <summary>
/// Holds the event names passed to GlobalEventManager for dispatching and listening. Each
/// constant's value is the same as its name, so the sender and the listeners agree on one string
/// instead of each typing a literal. In this code, GameFlowManager listens for CharacterKilled and
/// dispatches PlayerKilled, LevelDefeated and GameRestarted, while GameDataManager dispatches
/// AvailableSkillPointsChanged and HumanFactsGenerated. Because these are const fields, their
/// values are built into each caller when it is compiled. Renaming a value therefore changes the
/// event key for every user that is rebuilt.
/// </summary>
public class GlobalEvents
{
    public const string RemoteVersionLoaded = "RemoteVersionLoaded";
    public const string CharacterAdded = "CharacterAdded";

    public const string InsufficientEnergyAttempt = "InsufficientEnergyAttempt";
    public const string CharacterKilled = "CharacterKilled";
    public const string PlayerKilled = "PlayerKilled";
    public const string AvailableSkillPointsChanged = "AvailableSkillPointsChanged";

    public const string ArenaLiftStartedUp = "ArenaLiftStartedUp";
    public const string ArenaLiftStartedDown = "ArenaLiftStartedDown";
    public const string ArenaLiftStarted = "ArenaLiftStarted";
    public const string ArenaLiftArrived = "ArenaLiftArrived";
    public const string ArenaLiftArrivedAtArena = "ArenaLiftArrivedAtArena";

    public const string PlayerExitedLift = "PlayerExitedLift";

    public const string ArenaLiftPositionSet = "ArenaLiftPositionSet";

    public const string CursorDisabled = "CursorDisabled";

    public const string UpgradeCompleted = "UpgradeCompleted";

    public const string UpgradeUIClosed = "UpgradeUIClosed";

    public const string MaxEnergyChanged = "MaxEnergyChanged";

    public const string PlayerWeaponChanged = "PlayerWeaponChanged";

    public const string LevelSpawnedWithProgressTrigger = "LevelSpawnedWithProgressTrigger";

    public const string LevelSpawned = "LevelSpawned";

    public const string SpeechSentenceStarted = "SpeechSentenceStarted";
    public const string SpeechSequenceFinished = "SpeechSequenceFinished";
    public const string SpeechSentenceCancelled = "SpeechSentenceCancelled";
    public const string LastSpeechSentenceInSequenceStarted = "LastSpeechSentenceInSequenceStarted";

    public const string CloneCreated = "CloneCreated";
    public const string CloneDestroyed = "CloneDestroyed";

    public const string HumanFactsGenerated = "HumanFactsGenerated";

    public const string GameRestarted = "GameRestarted";

    public const string MetagameDataReset = "MetagameDataReset";

    public const string AllGarbageDestroyed = "AllGarbageDestroyed";

    public const string SoundVolumeChanged = "SoundVolumeChanged";
    public const string MusicVolumeChanged = "MusicVolumeChanged";
    public const string CommentatorVolumeChanged = "CommentatorVolumeChanged";

    public const string LevelDefeated = "LevelDefeated";

    public const string PlayerJetpackEngaged = "PlayerJetpackEngaged";
    public const string PlayerJetpackDisengaged = "PlayerJetpackDisengaged";

    public const string EnvironmentBladeFailedToCut = "EnvironmentBladeFailedToCut";
}
