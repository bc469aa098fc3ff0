/*
 * Runs the game's session and round flow. Start initializes the other managers in a fixed order
 * and shows the title screen. StartStoryModeGame or StartEndlessModeGame then sets the mode that
 * GameDataManager uses to choose its save slot, spawns the level and spawns the player. A round is
 * tracked with three flags. Lift events (OnPlayerEnteredLift, OnLiftArrived) move the player
 * between the upgrade room and the arena and start each round. The CharacterKilled listener
 * decides between moving to the next clone, a defeat, or a victory, and a victory later leads to
 * setUpNextLevel when the lift comes back.
 */
using UnityEngine;

public class GameFlowManager : Singleton<GameFlowManager>
{
    public FirstPersonMover PlayerPrefab;
    public Transform StartRoomSpawnPoint;
    public Transform UpgradeRoomSpawnPoint;
    public Transform ArenaPlayerRestorePosition;
    public float CommentatorDelayAfterRoundEnd;
    public float AnnouncerDelayAfterRoundEnd;
    public float VictoryMusicDelayAfterRoundEnd;

    /// <summary>
    /// Set when the lift reaches the arena and AI is enabled. It is cleared when a clone takes over
    /// after a death, in setUpNextLevel, and in CleanUpLevelObjects.
    /// </summary>
    private bool _hasRoundStarted;
    /// <summary>
    /// Set once every enemy is dead. It stops the victory branch from running twice and tells the
    /// lift handlers that the trip back to the upgrade room follows a win.
    /// </summary>
    private bool _hasWonRound;
    /// <summary>
    /// Set when the player dies with clones left, so the next lift ride to the arena skips the
    /// garbage cleanup. It is cleared on victory and on cleanup.
    /// </summary>
    private bool _hasPlayerDied;
    /// <summary>
    /// Stays None until a Start*Game method or ResetMetagameProgress sets it. GameDataManager
    /// cannot pick a save slot while it is None.
    /// </summary>
    private GameMode _gameMode;

    public bool IsInCombat()
    {
        return _hasRoundStarted;
    }

    /// <summary>
    /// The listener is added before anything can spawn characters. HumanFactsManager is initialized
    /// before GameDataManager because a missing save makes GameDataManager draw a random fact set
    /// from the parsed spreadsheet.
    /// </summary>
    void Start()
    {
        GlobalEventManager.Instance.AddEventListener<Character>(GlobalEvents.CharacterKilled, onCharacterKilled);
        _gameMode = GameMode.None;

        HumanFactsManager.Instance.Initialize();
        GameDataManager.Instance.Initialize();
        MetagameProgressManager.Instance.Initialize();
        EmperorArrivalManager.Instance.Initialize();
        CutSceneManager.Instance.HideCutsceneGameObjects();
        SettingsManager.Instance.Initialize();
        AudioManager.Instance.Initialize();
        SpeechAudioManager.Instance.Initialize();

        // Any data that DataRepository reports as corrupt and unrecoverable is shown in a dialog,
        // over the title screen that opens next.
        var loadedDataCorruptWithNoRecovery = DataRepository.Instance.GetLoadedDataCorruptWithNoRecovery();
        if (loadedDataCorruptWithNoRecovery.Count > 0)
        {
            GameUIRoot.Instance.SaveDataResetDialog.Show(loadedDataCorruptWithNoRecovery);
        }

        ShowTitleScreen();
    }

    public void ShowTitleScreen()
    {
        SpeechAudioManager.Instance.StopCurrentSequence();
        ArenaCameraManager.Instance.ShowTitleScreenCamera();
        GameUIRoot.Instance.EnergyUI.Hide();
        GameUIRoot.Instance.CloneUI.Hide();
        GameUIRoot.Instance.TitleScreenUI.Show();
        GameUIRoot.Instance.FeedbackOverlay.Hide();
        GameUIRoot.Instance.RefreshCursorEnabled();
        GameUIRoot.Instance.WinLoseDialog.Hide();
        EmperorArrivalManager.Instance.SetBattleCruiserVisible(false);
    }

    public void HideTitleScreen()
    {
        ArenaCameraManager.Instance.HideTitleScreenCamera();
        GameUIRoot.Instance.EnergyUI.Show();
        GameUIRoot.Instance.CloneUI.Show();
        GameUIRoot.Instance.TitleScreenUI.Hide();
        GameUIRoot.Instance.FeedbackOverlay.Hide();
        GameUIRoot.Instance.RefreshCursorEnabled();
        GameUIRoot.Instance.DifficultyShiftUI.Reset();
        EmperorArrivalManager.Instance.SetBattleCruiserVisible(true);
    }

    /// <summary>
    /// The mode must be set before startGameFromTitleScreen, because spawning the player reads the
    /// human facts from the matching save slot.
    /// </summary>
    public void StartStoryModeGame()
    {
        _gameMode = GameMode.Story;
        startGameFromTitleScreen();
    }

    public void StartEndlessModeGame()
    {
        _gameMode = GameMode.Endless;
        startGameFromTitleScreen();
    }

    private void startGameFromTitleScreen()
    {
        HideTitleScreen();
        LevelManager.Instance.SpawnCurrentLevel();
        createPlayerAndSetLift();
        GlobalEventManager.Instance.Dispatch(GlobalEvents.GameRestarted);
    }

    /// <summary>
    /// Garbage doors are always reset first. Before the first level has been passed, new human
    /// facts are generated before SpawnPlayer, so the player's colour comes from the new facts, and
    /// the construction cutscene then starts in the start area. Later games spawn in the upgrade
    /// room with the construction props removed.
    /// </summary>
    private void createPlayerAndSetLift()
    {
        GarbageManager.Instance.ResetGarbageDoors();

        if (!LevelManager.Instance.HasPassedFirstLevel())
        {
            HumanFactsManager.Instance.GenerateNewHumanFacts();
            ArenaLiftManager.Instance.SetToStartArea();
            var player = SpawnPlayer(StartRoomSpawnPoint, false, true);
            CutSceneManager.Instance.StartConstructionSequence(player);
        } else {
            ArenaLiftManager.Instance.SetToUpgradeRoom();
            var player = SpawnPlayer(UpgradeRoomSpawnPoint, true, true);
            player.PlayCloneActivationAnimation();
            AudioManager.Instance.PlayMusicClip(AudioLibrary.Instance.UpgradeRoomMusic);
        }
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the prefab's local values, then the world
    /// position and rotation are copied from the spawn point. The pattern colour is read from the
    /// current human facts, so a game mode must already be set.
    /// </summary>
    public FirstPersonMover SpawnPlayer(Transform spawnPoint, bool destroyConstructionProps, bool assignMainPlayer)
    {
        var firstPerson = GameObject.Instantiate(PlayerPrefab);
        firstPerson.transform.SetParent(WorldRoot.Instance.transform, false);
        firstPerson.transform.position = spawnPoint.position;
        firstPerson.transform.eulerAngles = spawnPoint.eulerAngles;
        if (assignMainPlayer) {
            CharacterTracker.Instance.SetPlayer(firstPerson);
        }
        if (destroyConstructionProps)
        {
            firstPerson.GetCharacterModel().DestroyConstructionProps();
        }
        firstPerson.GetCharacterModel().OverridePatternColor(HumanFactsManager.Instance.GetCurrentColorValue());
        return firstPerson;
    }
    
    /// <summary>
    /// There are three cases. Before a round, the lift goes to the arena. After a win, with the
    /// lift not already headed to the upgrade room, it is sent back. Otherwise, during a round that
    /// is not won, nothing happens.
    /// </summary>
    public void OnPlayerEnteredLift()
    {
        ReturnToElevatorManager.Instance.StopReturnSpeech();

        if (!_hasRoundStarted)
        {
            ArenaLiftManager.Instance.SendLiftToArena();
            // After a clone takes over following a death, the garbage is left alone. Otherwise it
            // is destroyed once the lift is halfway through its travel time.
            if (!_hasPlayerDied)
            {
                // In game not combat, wait to clean up the garbage
                DelegateScheduler.Instance.Schedule(GarbageManager.Instance.DestroyAllGarbage, ArenaLiftManager.Instance.Lift.MoveUpHash.TimeToTravel / 2);
            }
        } else if (_hasWonRound && ArenaLiftManager.Instance.GetLiftTarget() != ArenaLiftPosition.UpgradeRoom) {
            // Wait a bit after winning a round before sending the lift back to the upgrade room
            // We don't know if we've won until the game is past the combat phase, so resending the
            // lift down is the quickest way to detect when we have won.
            // If the level we have won needed to send a ghost to lower the forceshield, ReturnToElevatorManager
            // will handle the return leaving the lift, so exit early.
            if (!LevelManager.Instance.ShouldReturnToElevatorAfterVictory())
            {
                // The victory was cleared by the ghost cutscene. ReturnToElevatorManager takes
                // over sending the lift back from here.
                return;
            }
            ArenaLiftManager.Instance.SendLiftToUpgradeRoom();
            GameUIRoot.Instance.WinLoseDialog.Hide();
        }
    }

    /// <summary>
    /// The same arrival event means two things, depending on the flags. If the round has not
    /// started, the lift has reached the arena. If the round has been won, it is back at the
    /// upgrade room. An arrival during a round that is not won does nothing.
    /// </summary>
    public void OnLiftArrived()
    {
        if (!_hasRoundStarted)
        {
            // Hasn't started.
            // The round will be treated as started when the player "ARRIVES" at the arena to enable AI
            AIManager.Instance.ActivateEnemyAI();
            // Setting this flag here makes the next OnPlayerEnteredLift take its won-or-idle path
            // rather than sending the lift to the arena again.
            _hasRoundStarted = true;
            if (!SettingsManager.Instance.HasSeenTutorialOverlay())
            {
                SettingsManager.Instance.MarkTutorialOverlaySeen();
                GameUIRoot.Instance.TutorialOverlay.Show();
            }
            // A cutscene's music override is used once and cleared, so later rounds fall back to
            // the combat music.
            var musicOverride = CutSceneManager.Instance.GetAndClearMusicOverride();
            if (musicOverride != null)
            {
                AudioManager.Instance.PlayMusicClip(musicOverride);
            } else {
                AudioManager.Instance.PlayMusicClip(AudioLibrary.Instance.CombatMusic);
            }

            // In endless mode, the difficulty banner shows only on the first level of a new tier.
            if (_gameMode == GameMode.Endless && EndlessModeManager.Instance.IsCurrentLevelFirstInDifficultyTier())
            {
                GameUIRoot.Instance.DifficultyShiftUI.ShowDifficultyShift();
            }
        } else if (_hasWonRound) {
            // Lift moved back from the arena to the upgrade room
            setUpNextLevel();
            // This runs after setUpNextLevel has spawned the next level.
            GarbageManager.Instance.MoveUnclaimedGarbageToGarbageRoom();
            AudioManager.Instance.PlayMusicClip(AudioLibrary.Instance.UpgradeRoomMusic);
        }
    }
    
    /// <summary>
    /// Both flags are cleared last, so the next lift arrival is treated as arriving at the arena
    /// for a fresh round.
    /// </summary>
    private void setUpNextLevel()
    {
        GarbageManager.Instance.ResetGarbageDoors();
        ReturnToElevatorManager.Instance.StopReturnSpeech();
        LevelManager.Instance.CleanUpLevel();
        LevelManager.Instance.SpawnCurrentLevel();
        PlayCurrentLevelIntroSpeech();
        _hasRoundStarted = false;
        _hasWonRound = false;
    }

    /// <summary>
    /// The speech is chosen in this order: a metagame override, then the special first endless
    /// level, then a level-specific sequence. For example, a LevelID of "L3" gives "LevelIntro-L3".
    /// </summary>
    public void PlayCurrentLevelIntroSpeech()
    {
        var customIntro = MetagameProgressManager.Instance.GetLevelIntroOverrideForCurrentLevel();
        if (!string.IsNullOrEmpty(customIntro))
        {
            SpeechAudioManager.Instance.PlaySequence(customIntro, true);
        } else if (_gameMode == GameMode.Endless && GameDataManager.Instance.GetNumberOfLevelsWon() == 0) {
            SpeechAudioManager.Instance.PlaySequence("FirstEndlessLevelIntro", true);
        } else {
            var levelIntroSequenceName = "LevelIntro-" + LevelManager.Instance.GetCurrentLevelDescription().LevelID;
            SpeechAudioManager.Instance.PlaySequence(levelIntroSequenceName, true);
        }
    }

    /// <summary>
    /// Clone data, upgrades and the level sequence are reset before the scene objects are cleaned
    /// up.
    /// </summary>
    public void ResetGameToStart()
    {
        CloneManager.Instance.ResetData();
        UpgradeManager.Instance.ResetPlayerUpgrades();
        LevelManager.Instance.ResetCurrentLevelToStart();

        CleanUpLevelObjects();
    }

    /// <summary>
    /// Resets every round flag and destroys the player if one exists. It leaves the lift at the
    /// upgrade room but does not spawn anything.
    /// </summary>
    public void CleanUpLevelObjects()
    {
        _hasRoundStarted = false;
        _hasWonRound = false;
        _hasPlayerDied = false;
        var player = CharacterTracker.Instance.GetPlayer();
        if (player != null)
        {
            GameObject.Destroy(player.gameObject);
        }
        LevelManager.Instance.CleanUpLevel();
        ProjectileManager.Instance.DestroyAllProjectiles();
        ReturnToElevatorManager.Instance.StopReturnSpeech();
        GarbageManager.Instance.ResetGarbageDoors();
        CutSceneManager.Instance.HideCutsceneGameObjects();
        ArenaLiftManager.Instance.SetToUpgradeRoom();
    }

    /// <summary>
    /// Resets everything, then rebuilds the player and level and returns the UI to its in-game
    /// state. It dispatches GameRestarted just as a normal start does.
    /// </summary>
    public void ResetGameAndSpawnHuman()
    {
        ResetGameToStart();
        createPlayerAndSetLift();
        LevelManager.Instance.SpawnCurrentLevel();
        InputManager.Instance.SetCursorEnabled(false);
        GameUIRoot.Instance.EnergyUI.Show();
        GameUIRoot.Instance.CloneUI.Show();
        GameUIRoot.Instance.EscMenu.Hide();
        GameUIRoot.Instance.SettingsMenu.Hide();
        GameUIRoot.Instance.WinLoseDialog.Hide();
        GameUIRoot.Instance.UpgradeUI.Hide();
        GameUIRoot.Instance.DifficultyShiftUI.Reset();
        HideTitleScreen();
        GlobalEventManager.Instance.Dispatch(GlobalEvents.GameRestarted);
    }

    /// <summary>
    /// When called from the title screen, the mode defaults to Story, because the reset that
    /// follows reads and writes game data for the current mode.
    /// </summary>
    public void ResetMetagameProgress()
    {
        if (_gameMode == GameMode.None)
        {
            _gameMode = GameMode.Story;
        }
        MetagameProgressManager.Instance.ResetProgress();
        SettingsManager.Instance.ResetData();
        ResetGameAndSpawnHuman();
    }

    /// <summary>
    /// There are three cases: a neutral character, the player dying, and the last enemy dying
    /// without the player being defeated. PlayerKilled is dispatched for every player death,
    /// whether a clone takes over or not.
    /// </summary>
    private void onCharacterKilled(Character character)
    {
        if (character.IsNeutral)
        {
            if (character.IsPlayer)
            {
                CloneManager.Instance.OnPlayerKilledClone();
            }
        }
        else if (character != null && character.IsPlayer)
        {
            // Player died
            AudioManager.Instance.PlayClipGlobal(AudioLibrary.Instance.RoundDefeat, 0);

            // Time is slowed briefly and AI is stopped on every player death, before deciding
            // between a clone and a defeat.
            TimeManager.Instance.SetTimeScaleForSeconds(0.1f, 2.0f);
            AIManager.Instance.DeactivateEnemyAI();
            // With clones left, the round is reopened. The next clone activates after 2 seconds,
            // and its lift trip to the arena will start a new round.
            if (CloneManager.Instance.GetNumClones() > 0)
            {
                _hasRoundStarted = false;
                _hasPlayerDied = true;
                
                CloneManager.Instance.ActivateNextCloneAfterWait(2.0f);
            } else {
                DelegateScheduler.Instance.Schedule(() => {
                    SpeechAudioManager.Instance.PlayOneOffAudioClip("AnnounceDefeat", 0);
                }, AnnouncerDelayAfterRoundEnd);
                
                InputManager.Instance.SetCursorEnabled(true);
                if (_gameMode == GameMode.Endless)
                {
                    // In endless mode, the run is recorded as a high score and shown on the result
                    // screen before the level progress and upgrades are reset. Story mode shows
                    // the loss dialog instead.
                    var endlessScore = GameDataManager.Instance.SaveCurrentEndlessDataAsHighScore();
                    GameUIRoot.Instance.EndlessResultScreen.Show(endlessScore);
                } else {
                    GameUIRoot.Instance.WinLoseDialog.ShowLoss();
                }
                LevelManager.Instance.ResetCurrentLevelToStart();
                UpgradeManager.Instance.ResetPlayerUpgrades();
                if (_gameMode == GameMode.Endless)
                {
                    var difficultyTier = LevelManager.Instance.GetLastSpawnedLevelDescription().DifficultyTier;
                    // The defeat line is picked by appending the last spawned level's difficulty
                    // tier to "EndlessDefeat".
                    SpeechAudioManager.Instance.PlaySequence("EndlessDefeat" + difficultyTier.ToString(), false, CommentatorDelayAfterRoundEnd);
                } else {
                    SpeechAudioManager.Instance.PlaySequence("GenericDefeat", false, CommentatorDelayAfterRoundEnd);
                }

                AudioManager.Instance.StopMusic();
            }
            GlobalEventManager.Instance.Dispatch(GlobalEvents.PlayerKilled);

        } else if (!CharacterTracker.Instance.HasLivingEnemies() && !_hasWonRound && !isPlayerDefeated()) {
            // This branch runs when no enemies are alive, the round isn't already won, and the
            // player isn't out of lives.
            bool playerShouldGetUpgradePoints = true;
            // Levels that don't return control to the player are cleared by the ghost cutscene,
            // with no skill points, level progress or victory audio given.
            if (!LevelManager.Instance.ShouldReturnToElevatorAfterVictory())
            {
                // If the level did not require giving back control to the player, the level
                // was cleared automatically with no way for the player to die any further
                // so we don't show the upgrade animation points.
                playerShouldGetUpgradePoints = false;
                CutSceneManager.Instance.ShowGhostLowerForcefield();
            } else {
                TimeManager.Instance.SetTimeScaleForSeconds(0.1f, 1);
            }
            if (playerShouldGetUpgradePoints)
            {
                // Skill points and level progress are awarded before the next level is picked. The
                // later lift arrival then spawns that picked level.
                UpgradeManager.Instance.IncreaseSkillPoints();
                LevelManager.Instance.MarkCurrentLevelAsWon();
                LevelManager.Instance.PickNextLevel();

                AudioManager.Instance.StopMusic();
                AudioManager.Instance.PlayClipGlobal(AudioLibrary.Instance.RoundVictory, 0);
                // Both delays are measured from the kill: the announcer waits
                // AnnouncerDelayAfterRoundEnd and the victory music waits
                // VictoryMusicDelayAfterRoundEnd.
                DelegateScheduler.Instance.Schedule(() => {SpeechAudioManager.Instance.PlayOneOffAudioClip("AnnounceVictory", 0);}, AnnouncerDelayAfterRoundEnd);
                DelegateScheduler.Instance.Schedule(() => {AudioManager.Instance.PlayMusicClip(AudioLibrary.Instance.VictoryMusic);}, VictoryMusicDelayAfterRoundEnd);
                if (_gameMode == GameMode.Endless)
                {
                    var difficultyTier = LevelManager.Instance.GetLastSpawnedLevelDescription().DifficultyTier;
                    SpeechAudioManager.Instance.PlaySequence("EndlessVictory" + difficultyTier.ToString(), false, CommentatorDelayAfterRoundEnd);
                } else {
                    var levelVictorySpeech = "LevelVictory-" + LevelManager.Instance.GetLastSpawnedLevelID();
                    var foundLevelSpecificVictoryTaunt = false;
                    // The level-specific taunt is used only if it exists and its lowest listen
                    // count is below the generic one's. For example, 1 against 3 picks the level
                    // taunt, while 2 against 2 falls back to "GenericVictory".
                    if (SpeechAudioManager.Instance.HasSpeechWithNameVariant(levelVictorySpeech))
                    {
                        var timesListenedLevelVictory = SpeechAudioManager.Instance.GetMinListenCountOfSequence(levelVictorySpeech);
                        var timesListenedGenericVictory = SpeechAudioManager.Instance.GetMinListenCountOfSequence("GenericVictory");
                        foundLevelSpecificVictoryTaunt = timesListenedLevelVictory < timesListenedGenericVictory;
                    }

                    if (foundLevelSpecificVictoryTaunt)
                    {
                        SpeechAudioManager.Instance.PlaySequence(levelVictorySpeech, false, CommentatorDelayAfterRoundEnd);
                    } else {
                        SpeechAudioManager.Instance.PlaySequence("GenericVictory", false, CommentatorDelayAfterRoundEnd);
                    }
                }

                // Starts the return-speech timer and schedules garbage collection for the winning
                // path only.
                ReturnToElevatorManager.Instance.StartReturnSpeechTimer();
                GarbageManager.Instance.ScheduleGarbageCollection();
            }

            // Saw blades are stopped after every victory, whichever way it came about.
            var allSawBlades = GameObject.FindObjectsOfType<SawBlade>();
            for (int i = 0; i < allSawBlades.Length; i++)
            {
                allSawBlades[i].StopWhenReturnedToStart();
            }

            _hasWonRound = true;
            _hasPlayerDied = false;
            GlobalEventManager.Instance.Dispatch(GlobalEvents.LevelDefeated);

            // If the lift is already heading to the upgrade room, OnPlayerEnteredLift will not
            // send it again, so the next level is set up here straight away.
            if (ArenaLiftManager.Instance.GetLiftTarget() == ArenaLiftPosition.UpgradeRoom)
            {
                setUpNextLevel();
            }
        }

    }

    /// <summary>
    /// Returns true only when a player exists, is dead and has no clones left. A missing player
    /// counts as not defeated.
    /// </summary>
    private bool isPlayerDefeated()
    {
        var player = CharacterTracker.Instance.GetPlayer();
        if (player != null && !player.IsAlive() && CloneManager.Instance.GetNumClones() == 0)
        {
            return true;
        }
        return false;
    }

    public bool HasWonRound()
    {
        return _hasWonRound;
    }

    public GameMode GetCurrentGameMode()
    {
        return _gameMode;
    }
}
