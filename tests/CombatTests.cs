/*
 * Each test starts its own TestGame in a using block, sometimes with a saved story that unlocks
 * upgrades or puts the player in a later arena, and starts a round. It drives the game with
 * scripted commands (waits, frame steps, held keys, animator events, forced trigger contacts
 * between objects named by Session.PathOf) and inspects live objects through CharacterTracker and
 * FindObjectOfType. Enemy AI is often switched off so robots can be placed by hand. Results are
 * checked on the game objects and on the text Run returns, where sounds appear as "sound Name" and
 * the state line gives weapon, energy and skill points.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PicaVoxel;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// The enemy's head is moved just ahead of the player's blade, a swing is started, and
    /// blade-to-head contact is forced each frame until the enemy dies, for at most 20 frames.
    /// </summary>
    [Fact]
    public void ASwordSweptThroughARobotsHeadCutsItsVoxelsKillsItAndWinsTheRound()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            game.Run("wait 1");
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            // The cast and the index assume the story round's first enemy exists and is a
            // FirstPersonMover; an empty list throws here.
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            enemy.GetComponent<AIController>().enabled = false;
            MechBodyPart head = enemy.GetComponentsInChildren<MechBodyPart>().First(part => part.PartType == MechBodyPartType.Head);
            SwordHitArea blade = player.GetCharacterModel().SwordHitArea;
            Vector3 bladeMiddle = (blade.EdgePoint1.position + blade.EdgePoint2.position) * 0.5f;
            // The whole robot moves by the gap from its head to a point 0.4 ahead of the blade's
            // middle, so the head lands there and the body keeps its pose. Example: head at
            // (0,1.8,2) and target at (0,1.5,0.9) shift the robot by (0,-0.3,-1.1).
            enemy.transform.position += bladeMiddle + player.transform.forward * 0.4f - head.transform.position;
            enemy.GetComponent<Rigidbody>().isKinematic = true; // held there, its feet in the floor
            // Baseline of active head voxels, compared after the cut at 129.
            int activeVoxels = head.GetComponent<Volume>().GetCurrentFrame().Voxels.Count(voxel => voxel.Active);

            string bladePath = game.Session.PathOf(blade.transform);
            string chunkPath = "\"" + game.Session.PathOf(head.GetComponentInChildren<Chunk>().transform) + "\"";
            game.Run("anim " + game.Session.PathOf(player.GetCharacterModel().UpperAnimator.transform) + " OnSwordSwingStarted", "hold W");
            // The loop ends at the first frame the enemy is dead, or after 20 frames, in which
            // case the assert at 128 fails.
            for (int frame = 0; frame < 20 && enemy.IsAlive(); frame++)
            {
                game.Run("trigger " + bladePath + " " + chunkPath, "frames 1");
            }
            game.Run("release W");

            Assert.False(enemy.IsAlive());
            // Voxels with Value 1 are left out, the value the spine test writes into its cut
            // columns, so the count falls below the baseline only if voxels were removed or given
            // that value.
            Assert.True(head.GetComponent<Volume>().GetCurrentFrame().Voxels.Count(voxel => voxel.Active && voxel.Value != 1) < activeVoxels);
            // Two seconds let the round finish; the state line then must show the point earned for
            // the win.
            Assert.Contains("skill points: 1", game.Run("wait 2", "state"));
        }
    }

    /// <summary>
    /// A saved story unlocks the bow and Alpha2 selects it; a drawn-and-released shot must spend
    /// energy, and the arrow's cut area is then forced against the enemy's head chunk until the
    /// enemy dies.
    /// </summary>
    [Fact]
    public void AnArrowShotAtARobotCutsThroughItsHeadAndCostsEnergy()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"BowUnlock\":1}", "Story1")))
        {
            game.StartStoryRound();
            game.Run("wait 1", "key Alpha2");
            Assert.Contains("weapon Bow, energy 1.0/1", game.State());

            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            enemy.GetComponent<AIController>().enabled = false;
            game.Run("hold Mouse0", "wait 0.5", "release Mouse0", "frames 2");
            // "energy 0." matches any printed energy below one, such as 0.0 or 0.4, so it only
            // proves the full 1.0 was spent into.
            Assert.Contains("energy 0.", game.State());

            // FindObjectOfType returns one arrow, so this expects the shot just fired to be the
            // only one.
            ArrowProjectile arrow = Object.FindObjectOfType<ArrowProjectile>();
            MechBodyPart head = enemy.GetComponentsInChildren<MechBodyPart>().First(part => part.PartType == MechBodyPartType.Head);
            // The head is placed 4 units ahead of the arrow along the camera's view, using the
            // same offset as at 115.
            enemy.transform.position += arrow.transform.position + player.CameraHolderTransform.forward * 4f - head.transform.position;
            string bladePath = game.Session.PathOf(arrow.BladeCutArea.transform);
            string chunkPath = "\"" + game.Session.PathOf(head.GetComponentInChildren<Chunk>().transform) + "\"";
            for (int frame = 0; frame < 20 && enemy.IsAlive(); frame++)
            {
                game.Run("trigger " + bladePath + " " + chunkPath, "frames 1");
            }
            Assert.False(enemy.IsAlive());
        }
    }

    /// <summary>
    /// The jetpack, unlocked by the saved story, is fired by holding LeftShift for three frames;
    /// after ten more frames it must be on, have played its sound, moved the player forward and
    /// used energy, and after three seconds more it must be off.
    /// </summary>
    [Fact]
    public void TheJetpackCarriesThePlayerForwardOnItsEnergyUntilItRunsOut()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"Jetpack\":1}", "Story1")))
        {
            game.StartStoryRound();
            game.Run("wait 2");
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            Vector3 start = player.transform.position;
            string flying = game.Run("hold LeftShift", "frames 3", "release LeftShift", "frames 10");
            Assert.True(player.IsJetpackEngaged());
            Assert.Contains("sound JetpackActivate", flying);
            // The dot product keeps only motion along the facing. Example: a move of (0,2,0.6)
            // while facing +z scores 0.6 and passes, while a straight rise of 2 scores 0 and
            // fails.
            Assert.True(Vector3.Dot(player.transform.position - start, player.transform.forward) > 0.5f);
            Assert.True(player.GetEnergySource().GetCurrentEnergy() < 1f);

            game.Run("wait 3");
            Assert.False(player.IsJetpackEngaged());
        }
    }

    /// <summary>
    /// With BlockSwords unlocked, the enemy's swing is started and its block area touched to the
    /// player's; the clash must play SwordBlocks, end the enemy's swing and put the player into one
    /// of two block states, with both left alive.
    /// </summary>
    [Fact]
    public void ASwordStrikeMeetingABlockingSwordBouncesOffAndTheBlockerBlocks()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"BlockSwords\":1}", "Story1")))
        {
            game.StartStoryRound();
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            game.Run("anim " + game.Session.PathOf(enemy.GetCharacterModel().UpperAnimator.transform) + " OnSwordSwingStarted");
            Assert.True(enemy.IsSwingingSword());

            string enemyBlockArea = game.Session.PathOf(enemy.GetComponentInChildren<SwordBlockArea>().transform);
            string playerBlockArea = game.Session.PathOf(player.GetComponentInChildren<SwordBlockArea>().transform);
            string clash = game.Run("trigger " + enemyBlockArea + " " + playerBlockArea);
            Assert.Contains("sound SwordBlocks", clash);
            Assert.False(enemy.IsSwingingSword());
            int playerState = player.GetCurrentAnimatorStateInfo().fullPathHash;
            // Full path hashes from StringToHash of "Base Layer.<state>" are compared, so either
            // side's block animation passes.
            Assert.True(playerState == Animator.StringToHash("Base Layer.BlockUpLeft") || playerState == Animator.StringToHash("Base Layer.BlockUpRight"));
            Assert.True(player.IsAlive() && enemy.IsAlive());
        }
    }

    /// <summary>
    /// In the Story6 arena, with the swordsman off and the mortar's aim error zeroed, the test
    /// waits until the player falls and expects landing and explosion sounds and BulletProjectile
    /// objects left as shrapnel.
    /// </summary>
    [Fact]
    public void AMortarShellFliesLandsByThePlayerExplodesIntoShrapnelAndKnocksItDown()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story6", "Story1", "Story2", "Story3", "Story4", "Story5")))
        {
            game.RideIntoTheArena();
            Object.FindObjectOfType<AISwordsmanController>().enabled = false; // its jump kicks would knock the player down first
            Object.FindObjectOfType<AIMortarWalkerController>().RandomAimError = Vector3.zero; // its shells land by the player, not beside it
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            string fight = "";
            // One second at a time, up to 20, stopping at the first second the player is down;
            // each second's output is appended so no sound is lost.
            for (int second = 0; second < 20 && !player.HasFallenDown(); second++)
            {
                fight += game.Run("wait 1");
            }
            Assert.Contains("sound MortarProjectileLand", fight);
            Assert.Contains("sound MortarExplosion", fight);
            Assert.True(player.HasFallenDown());
            Assert.NotEmpty(Object.FindObjectsOfType<BulletProjectile>());
        }
    }

    /// <summary>
    /// With the kick unlocked and the enemy 1.5 ahead, the first Space jumps, and the second,
    /// pressed in the air with W held, kicks; only the enemy falls and energy is spent.
    /// </summary>
    [Fact]
    public void AKickInTheAirKnocksDownTheRobotAheadAndCostsEnergy()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"KickUnlock\":1}", "Story1")))
        {
            game.StartStoryRound();
            game.Run("wait 1");
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            enemy.GetComponent<AIController>().enabled = false;
            enemy.transform.position = player.transform.position + player.transform.forward * 1.5f;

            game.Run("key Space", "frames 2", "hold W", "key Space", "frames 2", "release W");
            Assert.True(enemy.HasFallenDown());
            Assert.False(player.HasFallenDown());
            Assert.True(player.GetEnergySource().GetCurrentEnergy() < 1f);
        }
    }

    /// <summary>
    /// The enemy, 2.5 ahead and facing the player, is made to jump and kick by setting its keys
    /// directly; once the player is down and the AI is back on, a swing sound must come within
    /// eight seconds.
    /// </summary>
    [Fact]
    public void AnAISwordsmanSwingsAgainOnceItHasLandedFromItsJumpKick()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            game.Run("wait 1");
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            AIController ai = enemy.GetComponent<AIController>();
            ai.enabled = false;
            enemy.transform.position = player.transform.position + player.transform.forward * 2.5f;
            // Adding 180 to the player's yaw turns the enemy to face the player.
            enemy.transform.eulerAngles = new Vector3(0f, player.transform.eulerAngles.y + 180f, 0f);

            // Its jump, then its kick in the air, as its AI presses them.
            enemy.SetJumpKeyDown(true);
            game.Run("frames 2");
            // Two frames after the jump it is in the air, so up with jump again gives the kick.
            enemy.SetUpKeyDown(true);
            enemy.SetJumpKeyDown(true);
            game.Run("frames 1");
            Assert.True(player.HasFallenDown());

            ai.enabled = true;
            Assert.Contains("sound BeginSwordSwings", game.Run("wait 8"));
        }
    }

    /// <summary>
    /// With UnbalanceOpponent unlocked, the enemy's blocked swing leaves it off balance; with its
    /// attack key held it must not swing for five seconds, then must swing within five seconds once
    /// its upper animator is put back at Idle_Sword.
    /// </summary>
    [Fact]
    public void ARobotKnockedOffBalanceSwingsAgainOnceItsAnimatorIsBackAtIdle()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"BlockSwords\":1,\"UnbalanceOpponent\":1}", "Story1")))
        {
            game.StartStoryRound();
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            enemy.GetComponent<AIController>().enabled = false;
            enemy.transform.position = player.transform.position + player.transform.forward * 2f;
            string upperBody = game.Session.PathOf(enemy.GetCharacterModel().UpperAnimator.transform);
            // The swing and block are forced in one Run, as in the blocking test.
            game.Run("anim " + upperBody + " OnSwordSwingStarted", "trigger " + game.Session.PathOf(enemy.GetComponentInChildren<SwordBlockArea>().transform)
                + " " + game.Session.PathOf(player.GetComponentInChildren<SwordBlockArea>().transform));

            // Its attack key held, as its AI would press it (the AI's jump kick now and then sent the player 20 m away).
            enemy.SetAttackKeyDown(true);
            // Five seconds with the attack held and no swing sound show the swing is held back
            // while off balance.
            Assert.DoesNotContain("sound BeginSwordSwings", game.Run("wait 5"));
            // play sets the upper animator straight to the idle state, the condition the test name
            // gives for swinging again.
            Assert.Contains("sound BeginSwordSwings", game.Run("play " + upperBody + " \"Base Layer.Idle.Idle_Sword\"", "wait 5"));
        }
    }

    /// <summary>
    /// In the Story3 arena, the swordsmen are stopped and the bowman's first arrow in flight is
    /// blocked with the sword, where it must turn round and then, touched against the bowman's
    /// chunks, cut him.
    /// </summary>
    [Fact]
    public void AnArrowBlockedWithTheSwordTurnsBackAndCutsItsShooter()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{\"BlockSwords\":1,\"BlockProjectiles\":1}", "Story3", "Story1", "Story2")))
        {
            game.RideIntoTheArena();
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            Character bowman = CharacterTracker.Instance.GetEnemyCharacters().First(enemy => enemy.GetComponent<AIBowmanController>() != null);
            foreach (Character swordsman in CharacterTracker.Instance.GetEnemyCharacters().Where(enemy => enemy != bowman))
            {
                swordsman.GetComponent<AIController>().enabled = false;
            }
            ArrowProjectile arrow = null;
            for (int frame = 0; frame < 600 && arrow == null; frame++)
            {
                game.Run("frames 1");
                // An arrow counts as in flight once it is parented to the level root rather than
                // held on the bow; the loop gives up after 600 frames, leaving arrow null.
                arrow = Object.FindObjectsOfType<ArrowProjectile>().FirstOrDefault(shot => shot.transform.parent == LevelSpecificWorldRoot.Instance.transform);
            }
            bowman.GetComponent<AIController>().enabled = false;
            // The player is turned about the vertical axis only, toward the bowman.
            player.transform.eulerAngles = new Vector3(0f, WorldQueries.GetRotationYFromDirection(bowman.transform.position - player.transform.position), 0f);
            // Direction before the block, kept to check the reversal at 319.
            Vector3 flight = arrow.transform.forward;
            // Up to 60 frames until the arrow is within 2 units; the block is forced afterwards
            // either way.
            for (int frame = 0; frame < 60 && (arrow.transform.position - player.transform.position).magnitude > 2f; frame++)
            {
                game.Run("frames 1");
            }

            Assert.Contains("sound ArrowHitSword", game.Run("trigger " + game.Session.PathOf(arrow.transform) + " Player"));
            // A dot below -0.99 means the new heading is within about 8 degrees of straight back,
            // since acos(-0.99) is about 171.9 degrees.
            Assert.True(Vector3.Dot(arrow.transform.forward, flight) < -0.99f);
            string flyingBack = "";
            for (int frame = 0; frame < 60 && !flyingBack.Contains("sound ArrowImpactCut"); frame++)
            {
                flyingBack += game.Run(aFrameOfTouches(game, arrow.BladeCutArea, bowman));
            }
            Assert.Contains("sound ArrowImpactCut", flyingBack);
        }
    }

    /// <summary>
    /// The enemy is let reach ReadyStrike, then put 3.9 ahead facing the player with a swing
    /// started; its sword is touched to every player chunk each frame until SwordImpacts, and a hit
    /// effect and a drawn trail must remain.
    /// </summary>
    [Fact]
    public void AnAISwordsmanCutsAPlayerStandingStillInFrontOfIt()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            for (int frame = 0; frame < 600 && enemy.GetCurrentAnimatorStateInfo().fullPathHash != Animator.StringToHash("Base Layer.ReadyStrike"); frame++)
            {
                game.Run("frames 1");
            }

            // Its swing begins as it comes within attack range of the player, straight in front of it.
            enemy.transform.position = player.transform.position + player.transform.forward * 3.9f;
            // Adds 180 to yaw and copies the player's pitch and roll too.
            enemy.transform.eulerAngles = player.transform.eulerAngles + new Vector3(0f, 180f, 0f);
            game.Run("frames 1", "anim " + game.Session.PathOf(enemy.GetCharacterModel().UpperAnimator.transform) + " OnSwordSwingStarted");
            string fight = "";
            for (int frame = 0; frame < 60 && !fight.Contains("sound SwordImpacts"); frame++)
            {
                fight += game.Run(aFrameOfTouches(game, enemy.GetCharacterModel().SwordHitArea, player));
            }

            Assert.Contains("sound SwordImpacts", fight);
            // Unity names instantiated copies with a "(Clone)" suffix, so this finds a spawned hit
            // effect.
            Assert.Contains(Object.FindObjectsOfType<Transform>(), effect => effect.name == "SwordHitVFX(Clone)");
            Assert.Contains(Object.FindObjectsOfType<LineRenderer>(), trail => trail.positionCount > 0);
        }
    }

    /// <summary>
    /// A Bowman2 is spawned 12 ahead in the Story6 arena; with aim error zeroed, both it and the
    /// mortar walker must estimate the player's strafing speed to within 0.5.
    /// </summary>
    [Fact]
    public void ThePredictiveBowmanAndSpidertronMeasureHowFastThePlayerMoves()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story6", "Story1", "Story2", "Story3", "Story4", "Story5")))
        {
            game.RideIntoTheArena();
            Object.FindObjectOfType<AISwordsmanController>().enabled = false;
            FirstPersonMover player = CharacterTracker.Instance.GetPlayer();
            EnemyFactory.Instance.SpawnEnemy(EnemyType.Bowman2, player.transform.position + player.transform.forward * 12f, player.transform.position);
            AIBowmanController bowman = Object.FindObjectOfType<AIBowmanController>();
            AIMortarWalkerController spidertron = Object.FindObjectOfType<AIMortarWalkerController>();
            bowman.RandomAimError = Vector3.zero;
            spidertron.RandomAimError = Vector3.zero;
            // Turning each controller off and on makes Unity call its OnDisable and OnEnable, if
            // it has them, after the aim error change.
            bowman.enabled = false; bowman.enabled = true;
            spidertron.enabled = false; spidertron.enabled = true;

            // The first second of holding D is skipped so the speed is measured after the start of
            // the strafe.
            game.Run("hold D", "wait 1");
            Vector3 start = player.transform.position;
            game.Run("wait 0.6", "release D");
            // Example: 2.4 units covered in the 0.6 seconds gives a speed of 4, above the 3
            // required at 379.
            Vector3 velocity = (player.transform.position - start) / 0.6f;

            Assert.True(velocity.magnitude > 3f);
            Assert.True((estimatedPlayerVelocity(bowman) - velocity).magnitude < 0.5f);
            Assert.True((estimatedPlayerVelocity(spidertron) - velocity).magnitude < 0.5f);
        }
    }

    /// <summary>
    /// Reads the private field by reflection; if no such field exists, GetField gives null and
    /// GetValue throws a NullReferenceException, and another field type makes the cast throw.
    /// </summary>
    static Vector3 estimatedPlayerVelocity(AIController ai)
    {
        return (Vector3)ai.GetType().GetField("_estimatedPlayerVelocity", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ai);
    }

    /// <summary>
    /// An enemy with its bow reference cleared is killed by clicking Kill; no exception may be
    /// printed, its sword must be dropped and the win must still give a skill point.
    /// </summary>
    [Fact]
    public void ARobotWithNoBowDropsItsSwordWhenItDies()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            WeaponModel sword = enemy.GetCharacterModel().SwordTransform.GetComponent<WeaponModel>();
            enemy.GetCharacterModel().BowTransform = null;

            string printed = game.Run("click " + game.Session.PathOf(enemy.transform) + " Kill", "wait 2", "state");
            Assert.DoesNotContain("exception", printed);
            Assert.True(sword.IsWeaponDropped());
            Assert.Contains("skill points: 1", printed);
        }
    }

    /// <summary>
    /// The bowman presses attack for one frame and lets go the next; the draw sound must play, and
    /// no arrow may stay on the bowman or fly loose in the level.
    /// </summary>
    [Fact]
    public void ARobotLettingGoOfItsBowTooSoonPutsTheArrowAway()
    {
        using (TestGame game = new TestGame(prepareDataFolder: TestGame.SavedStory("{}", "Story3", "Story1", "Story2")))
        {
            game.RideIntoTheArena();
            AIBowmanController ai = Object.FindObjectOfType<AIBowmanController>();
            ai.enabled = false; // it takes up its bow
            FirstPersonMover bowman = ai.GetComponent<FirstPersonMover>();

            bowman.SetAttackKeyDown(true);
            string printed = game.Run("frames 1");
            bowman.SetAttackKeyDown(false);
            bowman.SetAttackKeyUp(true);
            printed += game.Run("frames 1");
            bowman.SetAttackKeyUp(false);
            printed += game.Run("wait 1");

            Assert.Contains("sound BowDraw", printed);
            Assert.DoesNotContain("exception", printed);
            // The true argument includes inactive children, so a hidden arrow left on the bowman
            // still fails the test.
            Assert.Empty(bowman.GetComponentsInChildren<ArrowProjectile>(true));
            Assert.Empty(Object.FindObjectsOfType<ArrowProjectile>().Where(arrow => arrow.transform.parent == LevelSpecificWorldRoot.Instance.transform));
        }
    }

    /// <summary>
    /// Two full columns of the spine are overwritten as the cut, and exactly two severed pieces
    /// must carry GarbageTarget.
    /// </summary>
    [Fact]
    public void ASpineCutInThreeSeversEachSmallerPieceOnce()
    {
        using (TestGame game = new TestGame())
        {
            game.StartStoryRound();
            FirstPersonMover enemy = (FirstPersonMover)CharacterTracker.Instance.GetEnemyCharacters()[0];
            enemy.GetComponent<AIController>().enabled = false;
            MechBodyPart spine = enemy.GetComponentsInChildren<MechBodyPart>().First(part => part.PartType == MechBodyPartType.Spine);

            // The cut runs through two columns of the spine: a narrow piece, a middle one and a wide one are left.
            Frame frame = spine.GetComponent<Volume>().GetCurrentFrame();
            // Filling x = 1 and x = 4 across all y and z leaves columns 0, 2 to 3 and 5 onward,
            // widths 1, 2 and XSize minus 5, so a wide piece needs XSize above 5.
            List<PicaVoxelPoint> cut = new List<PicaVoxelPoint>();
            foreach (int x in new[] { 1, 4 })
            {
                for (int y = 0; y < frame.YSize; y++)
                {
                    for (int z = 0; z < frame.ZSize; z++)
                    {
                        PicaVoxelPoint point = new PicaVoxelPoint(x, y, z);
                        frame.SetVoxelAtArrayPosition(point, new Voxel() { State = VoxelState.Active, Value = 1 });
                        cut.Add(point);
                    }
                }
            }
            spine.DisconnectSegmentsAfterCut(cut, 1, Vector3.forward);

            // Severed pieces are found by a name ending in SpineVolume plus a GarbageTarget
            // component; the expected two are the narrow and middle pieces.
            Transform[] severed = Object.FindObjectsOfType<Transform>().Where(piece => piece.name.EndsWith("SpineVolume") && piece.GetComponent<GarbageTarget>() != null).ToArray();
            Assert.Equal(2, severed.Length);
        }
    }

    // A frame in which the engine reports the blade touching every voxel chunk of the robot; the cut finds which voxels its edge swept.
    static string[] aFrameOfTouches(TestGame game, BladeCutArea blade, Character robot)
    {
        // One trigger per chunk, with the chunk path quoted, then a single frame step, so every
        // contact is reported before the frame runs. Example: three chunks give four commands.
        return robot.GetComponentsInChildren<Chunk>().Select(chunk => "trigger " + game.Session.PathOf(blade.transform) + " \"" + game.Session.PathOf(chunk.transform) + "\"")
            .Concat(new[] { "frames 1" }).ToArray();
    }
}
