// The managers of the Gameplay scene, each on its own object named like its class, with the values the rules read.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace CloneDroneHost
{
    public static partial class GameplayScene
    {
        /// <summary>
        /// Each manager becomes a child of the scene root in creation order. That order is also the
        /// order of same-named children that Find's [i] index counts.
        /// </summary>
        static void BuildManagers(Transform sceneRoot, Prefabs prefabs, GameUIRoot ui, HostSettings settings)
        {
            Manager<GlobalEventManager>(sceneRoot);
            Manager<DelegateScheduler>(sceneRoot);
            Manager<DataRepository>(sceneRoot);
            Manager<ErrorManager>(sceneRoot);
            // The paused time scale is 0, so pausing stops scaled time completely.
            Manager<TimeManager>(sceneRoot).PausedTimeScale = 0f;
            Manager<InputManager>(sceneRoot);
            Manager<AnalyticsManager>(sceneRoot);

            VersionNumberManager version = Manager<VersionNumberManager>(sceneRoot);
            // The remote version URL is replaced only when settings supply one; otherwise the
            // component keeps its own value.
            if (settings != null && settings.UpdateUrl != null)
            {
                version.RemoteVersionUrl = settings.UpdateUrl;
            }

            Kit.Add<WorldRoot>("WorldRoot", sceneRoot);
            // Only this world root is given an explicit position, the origin.
            Kit.Add<LevelSpecificWorldRoot>("LevelSpecificWorldRoot", sceneRoot, Vector3.zero);
            Kit.Add<GarbageWorldRoot>("GarbageWorldRoot", sceneRoot);

            BuildHumanFacts(sceneRoot);
            Manager<GameDataManager>(sceneRoot);
            Manager<MetagameProgressManager>(sceneRoot).NumEscapedHumansForFinalBattle = 3;

            // The default sensitivity of 1 lies inside the 0.1–3 range set above it.
            SettingsManager settingsManager = Manager<SettingsManager>(sceneRoot);
            settingsManager.MinMouseSensitivity = 0.1f;
            settingsManager.MaxMouseSensitivity = 3f;
            settingsManager.DefaultMouseSensitivity = 1f;
            settingsManager.DefaultInvertMouse = false;
            settingsManager.DefaultSubtitles = true;
            settingsManager.DefaultSoundVolume = 1f;
            settingsManager.DefaultMusicVolume = 0.8f;
            settingsManager.DefaultCommentatorVolume = 1f;

            AudioManager audio = Manager<AudioManager>(sceneRoot);
            audio.WorldAudioSourcePrefab = prefabs.WorldAudioSource;
            // The music source sits on its own child object under AudioManager, apart from the
            // world audio prefab.
            audio.MusicSource = Kit.Add<AudioSource>("Music", audio.transform);
            BuildAudioLibrary(sceneRoot);
            BuildSpeech(sceneRoot);

            LevelManager levels = Manager<LevelManager>(sceneRoot);
            // These folder names are where LevelManager looks for story and endless levels.
            levels.PathUnderAssets = "StoryLevels";
            levels.EndlessPathUnderAssets = "EndlessLevels";
            BuildEndlessTiers(sceneRoot);
            BuildUpgrades(sceneRoot);

            // The clone area sits at (6, −20, −30), next to the upgrade room spawn point at (0,
            // −20, −30) set on GameFlowManager below.
            CloneArea cloneArea = Kit.Add<CloneArea>("CloneArea", sceneRoot, new Vector3(6f, -20f, -30f));
            cloneArea.CloneSpawnPoints = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                // The four spawn points sit at local x = −3 + 2i, that is −3, −1, 1 and 3, all at
                // z 3 and turned 180°. In world terms that is x 3, 5, 7 and 9.
                cloneArea.CloneSpawnPoints[i] = Kit.Point("CloneSpawnPoint" + (i + 1), cloneArea.transform, new Vector3(-3f + 2f * i, 0f, 3f), 180f);
            }
            Manager<CloneManager>(sceneRoot).CloneArea = cloneArea;

            Manager<CharacterTracker>(sceneRoot);
            EnemyFactory enemies = Manager<EnemyFactory>(sceneRoot);
            enemies.Enemies = prefabs.Enemies;
            enemies.FloorTriggerProbePrefab = prefabs.FloorTriggerProbe;
            Manager<AIManager>(sceneRoot);

            AttackManager attacks = Manager<AttackManager>(sceneRoot);
            attacks.VoxelCutDuration = 0.1f;
            // A kick costs one unit of energy, the same as an arrow shot below.
            attacks.KickEneryCost = 1f;
            attacks.SwordBlockVFXPrefab = prefabs.SwordBlockVFX;
            attacks.SwordHitVFXPrefab = prefabs.SwordHitVFX;
            attacks.HitColor = new Color(1f, 0.45f, 0.1f);

            ProjectileManager projectiles = Manager<ProjectileManager>(sceneRoot);
            projectiles.ArrowEnergyCost = 1f;
            projectiles.ArrowPrefab = prefabs.Arrow;
            projectiles.MortarShrapnelPrefab = prefabs.MortarShrapnel;
            // The mortar projectile is given as a pool wrapping its prefab, not as a bare prefab
            // like the arrow.
            projectiles.MortarProjectilePool = new PooledPrefab { Prefab = prefabs.MortarProjectile };
            projectiles.MortarExplodeVFXPrefab = prefabs.MortarExplodeVFX;

            Manager<DynamicCommentaryManager>(sceneRoot);
            Manager<EnemySpeechManager>(sceneRoot);
            ReturnToElevatorManager returnToElevator = Manager<ReturnToElevatorManager>(sceneRoot);
            // Return-to-elevator audio starts after 10, repeats every 15, and nagging begins after
            // 2 announcements.
            returnToElevator.StartBetweenElevatorReturnAudio = 10f;
            returnToElevator.WaitBetweenElevatorReturnAudio = 15f;
            returnToElevator.NumAnnouncementsToStartNagging = 2;

            Manager<CameraShaker>(sceneRoot);
            SwordLineRenderManager swordLines = Manager<SwordLineRenderManager>(sceneRoot);
            swordLines.Renderers = new SwordLineRenderer[4];
            for (int i = 0; i < swordLines.Renderers.Length; i++)
            {
                // Each of the four renderers gets its own child object, with a LineRenderer and a
                // SwordLineRenderer on the same object.
                swordLines.Renderers[i] = Kit.Add<LineRenderer>("SwordLine" + (i + 1), swordLines.transform).gameObject.AddComponent<SwordLineRenderer>();
            }
            // An empty array is given rather than leaving the field unset, so there are no pulsing
            // materials.
            Manager<VoxelMaterialManager>(sceneRoot).PulsingMaterials = new VoxelMaterialGlowPulse[0];
            SeveredVolumeGenerator severed = Manager<SeveredVolumeGenerator>(sceneRoot);
            severed.SeveredPartVelocity = 3f;
            // This template is reused across Gameplay rebuilds; see SeveredBodyPartPrefab.
            severed.SeveredBodyPartPrefab = SeveredBodyPartPrefab(prefabs);
            Manager<DebugManager>(sceneRoot);
            Manager<DebugSphereManager>(sceneRoot);
            Manager<FloorSpikeManager>(sceneRoot).FloorSpikePool = new PooledPrefab { Prefab = prefabs.FloorSpike };

            // Last, so the other managers' Start has run when its Start initializes them.
            GameFlowManager flow = Manager<GameFlowManager>(sceneRoot);
            // The spawn points are children of the GameFlowManager object. The start room is at x
            // −30 and the upgrade room at x 0, both at y −20 and z −30, below the arena. The arena
            // restore point is at (0, 0, −10).
            flow.PlayerPrefab = prefabs.Player;
            flow.StartRoomSpawnPoint = Kit.Point("StartRoomSpawnPoint", flow.transform, new Vector3(-30f, -20f, -30f));
            flow.UpgradeRoomSpawnPoint = Kit.Point("UpgradeRoomSpawnPoint", flow.transform, new Vector3(0f, -20f, -30f));
            flow.ArenaPlayerRestorePosition = Kit.Point("ArenaPlayerRestorePosition", flow.transform, new Vector3(0f, 0f, -10f));
            flow.CommentatorDelayAfterRoundEnd = 2f;
            flow.AnnouncerDelayAfterRoundEnd = 1f;
            // After a round ends, the announcer starts at 1 s, victory music at 1.5 s and the
            // commentator at 2 s.
            flow.VictoryMusicDelayAfterRoundEnd = 1.5f;
        }

        static T Manager<T>(Transform sceneRoot) where T : Component
        {
            // Objects are named by their type, so Manager<AudioManager> makes "AudioManager" and
            // Find("AudioManager") reaches it.
            return Kit.Add<T>(typeof(T).Name, sceneRoot);
        }

        static void BuildHumanFacts(Transform sceneRoot)
        {
            HumanFactsManager facts = Manager<HumanFactsManager>(sceneRoot);
            facts.SpreadsheetPathUnderAssets = "HumanFacts";
            // Human ages are drawn from the 18–75 range.
            facts.AgeRange = Kit.Range(18f, 75f);
            facts.FavouriteColors = new HumanFavouriteColor[]
            {
                Favourite("Red", 1f, 0.2f, 0.2f), Favourite("Orange", 1f, 0.6f, 0.1f),
                Favourite("Yellow", 1f, 0.9f, 0.2f), Favourite("Green", 0.2f, 0.8f, 0.3f),
                Favourite("Blue", 0.2f, 0.4f, 1f), Favourite("Purple", 0.6f, 0.3f, 0.9f),
                Favourite("Pink", 1f, 0.5f, 0.8f), Favourite("Cyan", 0.2f, 0.9f, 0.9f)
            };
        }

        static HumanFavouriteColor Favourite(string name, float r, float g, float b)
        {
            // Each colour pairs a display name with its RGB value, with alpha left at 1.
            return new HumanFavouriteColor { ColorName = name, ColorValue = new Color(r, g, b) };
        }

        /// <summary>
        /// These names are matched against AudioLibrary field names to pick the one-minute length.
        /// </summary>
        static readonly string[] MusicFields = { "CombatMusic", "VictoryMusic", "UpgradeRoomMusic", "EmperorSpeechMusic", "GhostSpeechMusic" };

        // Every clip field gets silent placeholders named after it: music about a minute, effects half a second.
        static void BuildAudioLibrary(Transform sceneRoot)
        {
            AudioLibrary library = Manager<AudioLibrary>(sceneRoot);
            // Only public instance fields are visited. Fields of other types are left untouched.
            foreach (FieldInfo field in typeof(AudioLibrary).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Music fields get 60 s, EmperorSpeechEndRiser gets 3 s, and everything else gets
                // 0.5 s.
                float seconds = System.Array.IndexOf(MusicFields, field.Name) >= 0 ? 60f : field.Name == "EmperorSpeechEndRiser" ? 3f : 0.5f;
                if (field.FieldType == typeof(AudioClipDefinition))
                {
                    field.SetValue(library, Kit.Sound(field.Name, seconds));
                }
                else if (field.FieldType == typeof(AudioClipDefinition[]))
                {
                    // Array fields get three clips, numbered after the field name from 1 to 3.
                    field.SetValue(library, Kit.Sounds(field.Name, 3, seconds));
                }
            }
        }

        static void BuildSpeech(Transform sceneRoot)
        {
            SpeechAudioManager speech = Manager<SpeechAudioManager>(sceneRoot);
            // Speech sequences are loaded from these two folders under Resources.
            speech.PathsUnderResources = new string[] { "Speech/Commentary", "Speech/Story" };
            speech.TimeToWaitBetweenQueuedSequences = 1f;

            // The commentators sit in a booth high above the arena's far side, facing it.
            Transform booth = Kit.Point("Commentators", sceneRoot, new Vector3(0f, 12f, 24f), 180f);
            // Every SpeakerNames value gets a definition, at the same index as its place in the
            // enum.
            SpeakerNames[] names = (SpeakerNames[])System.Enum.GetValues(typeof(SpeakerNames));
            speech.SpeakerDefinitions = new SpeakerDefinition[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                SpeakerNames name = names[i];
                SpeakerDefinition speaker = new SpeakerDefinition();
                speaker.SpeakerName = name;
                speaker.Voice = name.ToString();
                // speechSeconds reads this rate to time missing speech clips, so every speaker
                // speaks at 150 words per minute.
                speaker.WordsPerMinute = 150;
                // Each speaker has its own AudioSource, named after it, under the
                // SpeechAudioManager object.
                speaker.AudioSource = Kit.Add<AudioSource>(name.ToString(), speech.transform);
                speaker.SubtitleColor = SubtitleColor(name);
                if (name == SpeakerNames.Commentator || name == SpeakerNames.Commentatron || name == SpeakerNames.AnalysisBot)
                {
                    // Commentators are spaced by their index among all enum values, at x = −3 +
                    // 3i, not by their place among the three. Their spacing therefore follows the
                    // enum order.
                    speaker.SpeechAnimator = Commentator(name.ToString(), booth, new Vector3(-3f + 3f * i, 0f, 0f));
                }
                speech.SpeakerDefinitions[i] = speaker;
            }
        }

        static Color SubtitleColor(SpeakerNames name)
        {
            switch (name)
            {
                case SpeakerNames.Commentator: return new Color(1f, 0.85f, 0.4f);
                case SpeakerNames.Commentatron: return new Color(0.5f, 0.8f, 1f);
                case SpeakerNames.AnalysisBot: return new Color(0.6f, 1f, 0.6f);
                case SpeakerNames.Emperor: return new Color(1f, 0.35f, 0.3f);
                case SpeakerNames.Ghost: return new Color(0.7f, 0.95f, 1f);
                case SpeakerNames.Robot: return new Color(0.8f, 0.8f, 0.8f);
                // Speakers not listed here get white subtitles.
                default: return Color.white;
            }
        }

        static CommentatorAnimator Commentator(string name, Transform booth, Vector3 localPosition)
        {
            GameObject body = Kit.Make(name, booth, localPosition);
            // The Animator is told there are 3 speech variants.
            body.AddComponent<Animator>().SetInteger("MaxSpeechVariants", 3);
            Transform head = Kit.Point("Head", body.transform, new Vector3(0f, 1.5f, 0f));
            CommentatorAnimator animator = body.AddComponent<CommentatorAnimator>();
            // The head sits 1.5 above the body. The jaw is its child and starts at JawStartPos,
            // moving toward JawOpenPos by up to 25° of rotation.
            animator.HeadTransform = head;
            animator.MaxHeadXRotation = 30f;
            animator.JawStartPos = new Vector3(0f, -0.3f, 0.1f);
            animator.JawOpenPos = new Vector3(0f, -0.45f, 0.15f);
            animator.JawRotationRange = Kit.Range(0f, 25f);
            animator.JawAnimator = Kit.Add<CommentatorJawAnimator>("Jaw", head, animator.JawStartPos);
            animator.EyeGlowMaterial = new Material(Shader.Find("Voxel/Glow"));
            animator.EyeGlowMultiplier = 2f;
            return animator;
        }

        static void BuildEndlessTiers(Transform sceneRoot)
        {
            // Bronze, Silver and Gold each last 3 rounds. Diamond's −1 is passed on unchanged.
            Manager<EndlessModeManager>(sceneRoot).TierDescriptions = new EndlessTierDescription[]
            {
                Tier(DifficultyTier.Bronze, 3, new Color(0.8f, 0.5f, 0.2f)),
                Tier(DifficultyTier.Silver, 3, new Color(0.75f, 0.78f, 0.85f)),
                Tier(DifficultyTier.Gold, 3, new Color(1f, 0.84f, 0.1f)),
                Tier(DifficultyTier.Diamond, -1, new Color(0.6f, 0.95f, 1f))
            };
        }

        static EndlessTierDescription Tier(DifficultyTier tier, int rounds, Color color)
        {
            EndlessTierDescription description = new EndlessTierDescription();
            description.Tier = tier;
            // The shown text is the enum name, and the label sprite is named like "BronzeLabel".
            description.TierDescription = tier.ToString();
            description.TextColor = color;
            description.NumRounds = rounds;
            description.LabelSprite = Kit.BlankSprite(tier + "Label");
            return description;
        }

        // The upgrade tree: one object per upgrade level, each level requiring the one before it.
        static void BuildUpgrades(Transform sceneRoot)
        {
            UpgradeManager manager = Manager<UpgradeManager>(sceneRoot);
            // Each level gives one skill point, and the player starts with no upgrades.
            manager.SkillPointsPerLevel = 1;
            manager.PlayerStartUpgrades = new List<UpgradeTypeAndLevel>();
            manager.CloseUIDelay = 0.5f;
            manager.UpgradeDescriptions = new List<UpgradeDescription>();
            Transform tree = manager.transform;
            List<UpgradeDescription> all = manager.UpgradeDescriptions;

            // The branch roots are Bow, Kick, Energy Capacity, Block Swords and Clone, which have
            // no requirement. Each later level names the previous level or its root as its
            // requirement.
            UpgradeDescription bow = Upgrade<UpgradeDescription>(all, tree, UpgradeType.BowUnlock, 1, null, "Bow",
                "Unlocks the bow. Shooting an arrow costs energy.", 90);
            SingleValueFloatUpgrade arrow1 = Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.ArrowWidth, 1, bow, "Wide Arrows",
                "Arrows cut a wider path.", 80);
            // Arrow width grows from 1.75 to 2.5 across the two levels.
            arrow1.Value = 1.75f;
            Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.ArrowWidth, 2, arrow1, "Wider Arrows",
                "Arrows cut an even wider path.", 80).Value = 2.5f;

            UpgradeDescription kick = Upgrade<UpgradeDescription>(all, tree, UpgradeType.KickUnlock, 1, null, "Kick",
                "Kick opponents off their feet. A kick costs energy.", 70);
            SingleValueFloatUpgrade kick1 = Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.KickPower, 1, kick, "Kick Power",
                "Kicked opponents fly further.", 70);
            kick1.Value = 1.5f;
            Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.KickPower, 2, kick1, "Kick Power 2",
                "Kicked opponents fly much further.", 70).Value = 2f;
            // Get Up hangs off Kick, beside Kick Power. Its value drops from 1 to 0.5 at level 2.
            SingleValueFloatUpgrade getUp1 = Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.GetUp, 1, kick, "Get Up",
                "Get back up faster after being kicked.", 60);
            getUp1.Value = 1f;
            Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.GetUp, 2, getUp1, "Get Up 2",
                "Get back up almost at once after being kicked.", 60).Value = 0.5f;

            SingleValueUpgrade energy1 = Upgrade<SingleValueUpgrade>(all, tree, UpgradeType.EnergyCapacity, 1, null, "Energy Capacity",
                "Two cells of energy.", 50);
            // The capacity values 2, 3 and 4 match the cell counts in the descriptions.
            energy1.Value = 2;
            SingleValueUpgrade energy2 = Upgrade<SingleValueUpgrade>(all, tree, UpgradeType.EnergyCapacity, 2, energy1, "Energy Capacity 2",
                "Three cells of energy.", 50);
            energy2.Value = 3;
            Upgrade<SingleValueUpgrade>(all, tree, UpgradeType.EnergyCapacity, 3, energy2, "Energy Capacity 3",
                "Four cells of energy.", 50).Value = 4;
            // Recharge and Jetpack both need only the first Energy Capacity level.
            SingleValueFloatUpgrade recharge1 = Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.EnergyRecharge, 1, energy1, "Energy Recharge",
                "Energy refills faster.", 40);
            recharge1.Value = 1.5f;
            Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.EnergyRecharge, 2, recharge1, "Energy Recharge 2",
                "Energy refills twice as fast.", 40).Value = 2f;
            JetpackUpgrade jetpack1 = Upgrade<JetpackUpgrade>(all, tree, UpgradeType.Jetpack, 1, energy1, "Jetpack",
                "Dash forward through the air. Uses energy.", 45);
            // Level 1 drains 2 per second at speed 15. Level 2 drains 1.5 per second at speed 20.
            Jetpack(jetpack1, 2f, 15f);
            Jetpack(Upgrade<JetpackUpgrade>(all, tree, UpgradeType.Jetpack, 2, jetpack1, "Jetpack 2",
                "Dash further and faster.", 45), 1.5f, 20f);

            BlockSwordsUpgrade block1 = Upgrade<BlockSwordsUpgrade>(all, tree, UpgradeType.BlockSwords, 1, null, "Block Swords",
                "Your sword blocks the swords of others.", 30);
            block1.BlockAreaScale = 1f;
            Upgrade<BlockSwordsUpgrade>(all, tree, UpgradeType.BlockSwords, 2, block1, "Block Swords 2",
                "Your sword blocks a wider area.", 30).BlockAreaScale = 1.5f;
            UnbalanceOpponentUpgrade unbalance1 = Upgrade<UnbalanceOpponentUpgrade>(all, tree, UpgradeType.UnbalanceOpponent, 1, block1,
                "Unbalance Opponent", "Blocking knocks the attacker's sword aside.", 25);
            // Level 1 knocks aside on block only. Level 2 knocks aside hard, adds a knock-aside on
            // strike, and lets strikes continue.
            Unbalance(unbalance1, 1f, BlockReaction.KnockAside, BlockReaction.None, false);
            Unbalance(Upgrade<UnbalanceOpponentUpgrade>(all, tree, UpgradeType.UnbalanceOpponent, 2, unbalance1, "Unbalance Opponent 2",
                "Blocks knock swords hard aside, and your strikes go through blocks.", 25), 0.6f, BlockReaction.KnockAsideHard, BlockReaction.KnockAside, true);
            SingleValueFloatUpgrade form1 = Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.GoodForm, 1, block1, "Good Form",
                "Recover your balance faster.", 20);
            form1.Value = 1.5f;
            Upgrade<SingleValueFloatUpgrade>(all, tree, UpgradeType.GoodForm, 2, form1, "Good Form 2",
                "Recover your balance much faster.", 20).Value = 2f;
            BlockProjectilesUpgrade arrows1 = Upgrade<BlockProjectilesUpgrade>(all, tree, UpgradeType.BlockProjectiles, 1, block1, "Block Arrows",
                "Your sword turns back arrows shot at you from the front.", 15);
            arrows1.CoveredAngleFromCenter = 60f;
            BlockProjectilesUpgrade arrows2 = Upgrade<BlockProjectilesUpgrade>(all, tree, UpgradeType.BlockProjectiles, 2, arrows1, "Deflect Arrows",
                "Blocked arrows fly at the opponent you face.", 15);
            // Both Block Arrows levels cover 60° from centre. Only level 2 deflects at the nearest
            // target.
            arrows2.CoveredAngleFromCenter = 60f; arrows2.DeflectAtNearestTarget = true;

            // This is made as a CloneUpgrade and can be taken up to 4 times.
            UpgradeDescription clone = Upgrade<CloneUpgrade>(all, tree, UpgradeType.Clone, 1, null, "Clone",
                "A copy of you waits in the upgrade room and takes over when you die.", 10);
            clone.IsRepeatable = true;
            clone.MaxRepetitions = 4;
        }

        static T Upgrade<T>(List<UpgradeDescription> all, Transform tree, UpgradeType type, int level, UpgradeDescription requirement,
            string name, string description, int sortOrder) where T : UpgradeDescription
        {
            // The object and its icon are named type plus level, such as "ArrowWidth2". The
            // requirement must already exist, so it is built earlier and passed in. Upgrades join
            // the list in call order.
            T upgrade = Kit.Add<T>(type.ToString() + level, tree);
            upgrade.UpgradeType = type;
            upgrade.Level = level;
            upgrade.Requirement = requirement;
            upgrade.Icon = Kit.BlankSprite(type.ToString() + level);
            upgrade.UpgradeName = name;
            upgrade.Description = description;
            upgrade.SortOrder = sortOrder;
            upgrade.IsUpgradeVisible = true;
            all.Add(upgrade);
            return upgrade;
        }

        static void Jetpack(JetpackUpgrade jetpack, float drainPerSecond, float velocity)
        {
            jetpack.EnergyDrainPerSecond = drainPerSecond;
            jetpack.TravelVelocity = velocity;
            // Both jetpack levels share these values: at least 0.5 energy to start, 0.3 s to reach
            // speed, and no gravity while in use.
            jetpack.MinEnergyToActivate = 0.5f;
            jetpack.AccelerationTime = 0.3f;
            jetpack.DisableGravity = true;
        }

        static void Unbalance(UnbalanceOpponentUpgrade upgrade, float recovery, BlockReaction block, BlockReaction strike, bool continueStrike)
        {
            // The recovery multiplier is 1 at level 1 and 0.6 at level 2.
            upgrade.RecoveryMultiplier = recovery;
            upgrade.BlockReaction = block;
            upgrade.StrikeReaction = strike;
            upgrade.ContinueStrike = continueStrike;
        }

        // What a cut-off chunk of a robot becomes: a falling piece of garbage holding a copy of the voxels.
        static Transform SeveredBodyPartPrefab(Prefabs prefabs)
        {
            // The template is looked up first under the shared prefab root, so a later Gameplay
            // build, given the same Prefabs, reuses it instead of adding a second one.
            Transform made = prefabs.Root.Find("SeveredBodyPart");
            if (made != null)
            {
                return made;
            }
            // The template lives under the prefab root, not under the scene root.
            GameObject part = Kit.Make("SeveredBodyPart", prefabs.Root);
            part.AddComponent<Rigidbody>();
            part.AddComponent<BoxCollider>();
            part.AddComponent<PlaySoundOnHitGround>();
            part.AddComponent<GarbageTarget>();
            Kit.Block("Volume", part.transform, 1, 1, 1, new Color32(128, 128, 128, 255));
            return part.transform;
        }
    }
}
