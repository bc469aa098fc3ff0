// The prefabs of the Gameplay scene, built in code under a root that stays inactive and survives LoadLevel.
// Robots are blocks of voxels per body part, laid out so that neighbouring parts touch voxel to voxel on one 0.1 grid;
// the parts' connections are then computed the way the editor did (MechBodyPart.populateBodyPartConnectionLists).
using System.Collections.Generic;
using PicaVoxel;
using UnityEngine;

namespace CloneDroneHost
{
    /// <summary>
    /// Builds every prefab template the scene uses as one inactive hierarchy and hands each
    /// template out through a public field. Build is the only way in. Later builders read fields
    /// set by earlier ones, so the order inside build() matters.
    /// </summary>
    public class Prefabs
    {
        /// <summary>
        /// The "Prefabs" object that every template is parented under. It stays inactive and
        /// survives level loads.
        /// </summary>
        public Transform Root;

        public FirstPersonMover Player;
        public EnemyConfiguration[] Enemies;
        public FloorTriggerProbe FloorTriggerProbe;
        public GarbageRobot GarbageRobot;

        public ArrowProjectile Arrow;
        public BulletProjectile MortarShrapnel;
        public Transform MortarProjectile;
        public Transform MortarExplodeVFX;
        public Transform SwordBlockVFX;
        public Transform SwordHitVFX;
        public Transform FloorSpike;
        public WorldAudioSource WorldAudioSource;
        public GhostLowerForcefieldCutscene GhostLowerForcefield;

        public CharacterModel PlayerModel;
        public CharacterModel EnemyModel;
        public ConstructionCube ConstructionCube;
        public Transform Arena1;
        public Transform Arena2;
        public SawBlade SawBlade;
        public Transform SawBladeArena;
        public Transform SpikeArena;

        /// <summary>
        /// Painted onto the voxels a part() pattern selects, used as the whole colour of a walker's
        /// crystal, and handed to each CharacterModel.
        /// </summary>
        public static readonly Color32 PatternColor = new Color32(255, 140, 0, 255);

        public static Prefabs Build()
        {
            Prefabs prefabs = new Prefabs();
            GameObject root = new GameObject("Prefabs");
            // The root is deactivated before anything is added under it. Unity runs Awake only for
            // active objects, so the components added below are not woken while their fields are
            // still being filled.
            root.SetActive(false);
            // Applied to the root, so the whole tree of templates is kept when a new level is
            // loaded.
            Object.DontDestroyOnLoad(root);
            prefabs.Root = root.transform;
            prefabs.build();
            return prefabs;
        }

        void build()
        {
            // Runs first because later builders read its results: buildSummonWalker reads
            // ConstructionCube, and both walkers read MortarExplodeVFX.
            buildProjectilesAndEffects();
            FloorTriggerProbe = Kit.Add<FloorTriggerProbe>("FloorTriggerProbe", Root);
            FloorTriggerProbe.gameObject.AddComponent<SphereCollider>().radius = 0.15f;
            FloorTriggerProbe.GetComponent<SphereCollider>().isTrigger = true;
            // Unity reports trigger contacts only when one of the two colliders has a Rigidbody. A
            // kinematic body without gravity gives the probe one without physics moving it.
            kinematic(FloorTriggerProbe.gameObject);

            // Both models must exist before mover(), which stores one of them as
            // CharacterModelPrefab. The two differ only in name and base colour.
            PlayerModel = buildCharacterModel("CharacterModel", new Color32(170, 175, 185, 255));
            EnemyModel = buildCharacterModel("EnemyCharacterModel", new Color32(150, 60, 55, 255));
            Player = buildPlayer();
            // Built before buildEnemies, whose table maps HappyGarbageRobot to this template.
            GarbageRobot = buildGarbageRobot();
            buildEnemies();

            // One builder serves both arenas. The flag changes only where the spawn points go.
            Arena1 = buildArena("Arena1", false);
            Arena2 = buildArena("Arena2", true);
            Resources.Register("Prefabs/Levels/Arena1", Arena1);
            Resources.Register("Prefabs/Levels/Arena2", Arena2);
            // SawBlade must be set before buildSawBladeArena runs, because its spawners store this
            // template as their prefab.
            SawBlade = buildSawBlade();
            SawBladeArena = buildSawBladeArena();
            SpikeArena = buildSpikeArena();
            Resources.Register("Prefabs/Levels/SawBladeArena", SawBladeArena);
            Resources.Register("Prefabs/Levels/SpikeArena", SpikeArena);
        }

        // ---- small pieces ----

        static T trigger<T>(T collider) where T : Collider
        {
            // Returns the same collider, so a caller can chain a size onto the call.
            collider.isTrigger = true;
            return collider;
        }

        static Rigidbody kinematic(GameObject target)
        {
            Rigidbody body = target.AddComponent<Rigidbody>();
            // A kinematic body is moved only through its transform. It still lets its trigger
            // colliders report contacts.
            body.isKinematic = true; body.useGravity = false;
            return body;
        }

        static Transform at(string name, Transform parent, float x, float y, float z)
        {
            Transform made = Kit.Make(name, parent).transform;
            // The position is set after parenting, so x, y and z are world coordinates. With the
            // template root at the origin they equal offsets from that root, which is why the
            // builders below give the numbers of a robot standing at the origin.
            made.position = new Vector3(x, y, z);
            return made;
        }

        static DestroyAfterWait vfx(string name, Transform parent, float seconds)
        {
            DestroyAfterWait made = Kit.Add<DestroyAfterWait>(name, parent);
            // The template destroys itself after WaitTime seconds. Its ParticleSystem is added
            // with default settings only.
            made.WaitTime = seconds;
            made.gameObject.AddComponent<ParticleSystem>();
            return made;
        }

        // A body part: a block of voxels (chunk colliders are triggers, as a living robot's are) centred at world (x, y, z)
        // while the prefab sits at the origin, with a MechBodyPart of the given type; every voxel for which pattern says so
        // is painted in PatternColor.
        static MechBodyPart part(string name, Transform parent, MechBodyPartType type, int sx, int sy, int sz, float x, float y, float z,
            Color32 color, System.Func<int, int, int, bool> pattern = null)
        {
            // Voxels are 0.1 m, so a block spans a tenth of its voxel counts. The 8×2×4 spine, for
            // example, is 0.8 m wide, 0.2 m tall and 0.4 m deep.
            Volume volume = Volume.CreateBlock(name, sx, sy, sz, 0.1f, color, parent, CollisionMode.MeshColliderConvex, true);
            volume.transform.position = new Vector3(x, y, z);
            if (pattern != null)
            {
                // Painting edits the current frame's voxels in place, with indices running from 0
                // on each axis. The leg pattern y == 4 on a 9-high block marks layer 4 of 0..8,
                // the middle one.
                Frame frame = volume.GetCurrentFrame();
                for (int i = 0; i < sx; i++)
                    for (int j = 0; j < sy; j++)
                        for (int k = 0; k < sz; k++)
                            if (pattern(i, j, k)) frame.Voxels[frame.GetArrayIndex(i, j, k)].Color = PatternColor;
            }
            MechBodyPart bodyPart = volume.gameObject.AddComponent<MechBodyPart>();
            bodyPart.PartType = type;
            // Both lists start empty here so that populateBodyPartConnectionLists, sent later by
            // connectBodyParts, has lists to fill.
            bodyPart._childConnections = new List<BodyPartConnection>();
            bodyPart._parentConnectionArrayPositions = new List<int>();
            return bodyPart;
        }

        static void connectBodyParts(Transform model)
        {
            // The true argument includes inactive objects. Every template sits under the inactive
            // root, so without it no part would be found.
            foreach (MechBodyPart bodyPart in model.GetComponentsInChildren<MechBodyPart>(true))
            {
                // SendMessage calls the method by name, even a non-public one. Connections come
                // from the hierarchy, so every builder calls this only after all its parts are
                // placed and parented.
                bodyPart.SendMessage("populateBodyPartConnectionLists");
            }
        }

        static UpgradeTypeAndLevel[] upgrades(params object[] typeAndLevel)
        {
            // Takes a flat list of type, level pairs. Calling upgrades(BlockSwords, 2,
            // UnbalanceOpponent, 1) yields two entries; no arguments yields an empty array;
            // integer division drops a trailing unpaired value. Each even slot must hold an
            // UpgradeType and each odd slot a boxed int, or the unboxing casts throw
            // InvalidCastException.
            UpgradeTypeAndLevel[] result = new UpgradeTypeAndLevel[typeAndLevel.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new UpgradeTypeAndLevel();
                result[i].UpgradeType = (UpgradeType)typeAndLevel[2 * i];
                result[i].Level = (int)typeAndLevel[2 * i + 1];
            }
            return result;
        }

        static void speaker(GameObject robot)
        {
            // Every robot, including walkers and the garbage robot, gets the same idle speech
            // name.
            EnemySpeaker speaker = robot.AddComponent<EnemySpeaker>();
            speaker.IdleSpeechName = "RobotIdle";
            speaker.WaitBetweenIdleSpeak = Kit.Range(8f, 20f);
        }

        /// <summary>
        /// Shared by humanoids, walkers and the garbage robot. The Rigidbody it adds is the one
        /// buildGarbageRobot later fetches to switch off gravity.
        /// </summary>
        static void characterBasics(Character character, float maxSpeed)
        {
            character.NumFramesToSumCursorMovements = 10;
            character.MaxSpeed = maxSpeed;
            character.MaxLegsRotation = 60f;
            // Frozen rotation keeps collisions and gravity from tipping the body over.
            character.gameObject.AddComponent<Rigidbody>().freezeRotation = true;
            // A robot becomes garbage when it dies (Character.onDeath makes it ReadyToCollect); until then it is in
            // the one state that the clean-up between levels (GarbageManager.DestroyAllGarbage) leaves alone.
            character.gameObject.AddComponent<GarbageTarget>().State = GarbageState.InGarbageShute;
        }

        // ---- projectiles and effects ----

        void buildProjectilesAndEffects()
        {
            Arrow = Kit.Add<ArrowProjectile>("Arrow", Root);
            Arrow.Speed = 60f; Arrow.MaxFlyTime = 5f;
            // The 1 m long box along z spans the arrow's shaft. At 60 m/s for at most 5 s, an
            // arrow can travel up to 300 m.
            trigger(Arrow.gameObject.AddComponent<BoxCollider>());
            ((BoxCollider)Arrow.GetComponent<Collider>()).size = new Vector3(0.1f, 0.1f, 1f);
            kinematic(Arrow.gameObject);
            Arrow.BladeTransform = Kit.Make("Blade", Arrow.transform, new Vector3(0f, 0f, 0.4f)).transform;
            // The cut edge runs 0.2 m across x at z 0.1 in the Blade object's space, 0.4 m ahead
            // of the arrow's centre. blade() therefore gives it a box centred at (0, 0, 0.1) with
            // size (0.3, 0.1, 0.1).
            Arrow.BladeCutArea = blade(Arrow.BladeTransform.gameObject.AddComponent<ArrowBladeCutArea>(), new Vector3(-0.1f, 0f, 0.1f), new Vector3(0.1f, 0f, 0.1f));

            MortarShrapnel = Kit.Add<BulletProjectile>("MortarShrapnel", Root);
            MortarShrapnel.Speed = 25f; MortarShrapnel.MaxFlyTime = 2f;
            // At 25 m/s for at most 2 s, a shard can reach 50 m.
            MortarShrapnel.VoxelDestructionRadius = 1; MortarShrapnel.OwnerImmuneToDamage = true;
            trigger(MortarShrapnel.gameObject.AddComponent<SphereCollider>());
            MortarShrapnel.GetComponent<SphereCollider>().radius = 0.1f;
            kinematic(MortarShrapnel.gameObject);

            MortarProjectile mortar = Kit.Add<MortarProjectile>("MortarProjectile", Root);
            mortar.TimeToLiveAfterLand = 1f; mortar.NumShrapnelsToCreate = 8; mortar.KnockbackRange = 3f;
            // Unlike the other projectiles, the shell gets a non-kinematic Rigidbody with default
            // gravity and a solid, non-trigger sphere, so physics makes it fall and land.
            mortar.gameObject.AddComponent<Rigidbody>();
            mortar.gameObject.AddComponent<SphereCollider>().radius = 0.25f;
            MortarProjectile = mortar.transform;

            MortarExplodeVFX = vfx("MortarExplodeVFX", Root, 1.5f).transform;
            SwordBlockVFX = vfx("SwordBlockVFX", Root, 1f).transform;
            SwordHitVFX = vfx("SwordHitVFX", Root, 1f).transform;

            FloorSpike spike = Kit.Add<FloorSpike>("FloorSpike", Root);
            // The spike's travel runs from y -1 up to 0.5. It rises over 0.2 s and sinks over 1 s.
            spike.MinY = -1f; spike.MaxY = 0.5f;
            spike.UpTime = 0.2f; spike.DownTime = 1f;
            // The edge runs 1 m up from the spike's origin, so blade() gives a box centred at (0,
            // 0.5, 0) with size (0.1, 1.1, 0.1).
            BladeCutArea spikeBlade = blade(spike.gameObject.AddComponent<BladeCutArea>(), new Vector3(0f, 0f, 0f), new Vector3(0f, 1f, 0f));
            spikeBlade.IsEnvironmentBlade = true;
            FloorSpike = spike.transform;

            GameObject audio = Kit.Make("WorldAudioSource", Root);
            // The AudioSource is added before WorldAudioSource so that it is already on the object
            // beside it.
            audio.AddComponent<AudioSource>();
            WorldAudioSource = audio.AddComponent<WorldAudioSource>();

            GhostLowerForcefield = Kit.Add<GhostLowerForcefieldCutscene>("GhostLowerForcefield", Root);
            // Read straight after AddComponent, so this is the component's own default
            // SlowedTimeScale. Both hash fields then get the same Kit.Hash value.
            float slowed = GhostLowerForcefield.SlowedTimeScale;
            GhostLowerForcefield.GhostFaceMoveToForcefieldHash = Kit.Hash(2f * slowed);
            GhostLowerForcefield.GhostFaceMoveBackHash = Kit.Hash(2f * slowed);
            // The face sits 2 m up and 3 m ahead of the cutscene's origin. Its eyes are 0.6 m
            // apart.
            GameObject face = Kit.Make("GhostFace", GhostLowerForcefield.transform, new Vector3(0f, 2f, 3f));
            GhostLowerForcefield.GhostFaceMover = face.AddComponent<ITweenMover>();
            GhostFaceAnimator faceAnimator = face.AddComponent<GhostFaceAnimator>();
            faceAnimator.Eye1 = Kit.Point("Eye1", face.transform, new Vector3(-0.3f, 0.2f, 0f));
            faceAnimator.Eye2 = Kit.Point("Eye2", face.transform, new Vector3(0.3f, 0.2f, 0f));
            faceAnimator.EyeScaleMultiplier = 0.5f;
            GhostLowerForcefield.GhostFaceAnimator = faceAnimator;

            ConstructionCube = Kit.Add<ConstructionCube>("ConstructionCube", Root);
            ConstructionCube.IdleOrbitDistance = 1.5f; ConstructionCube.IdleOrbitSpeed = Kit.Range(1f, 3f);
            ConstructionCube.AccelerationSpeed = 20f; ConstructionCube.WaitAfterArrive = 0.1f;
            ConstructionCube.MaxSpeed = 15f; ConstructionCube.ArrivedThreshold = 0.2f;
        }

        // A cutting edge from local point a to local point b, with a trigger collider around it.
        static T blade<T>(T area, Vector3 a, Vector3 b) where T : BladeCutArea
        {
            // The two edge points become children at a and b in the area's local space. The box
            // spans between them, padded 0.1 m on every axis, so an edge that lies along one axis
            // still has volume. For the sword, a = (0, 0.05, 0.2) and b = (0, 0.05, 1.6) give a
            // box centred at z 0.9 with size (0.1, 0.1, 1.5).
            area.EdgePoint1 = Kit.Point("EdgePoint1", area.transform, a);
            area.EdgePoint2 = Kit.Point("EdgePoint2", area.transform, b);
            BoxCollider box = area.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true; box.center = (a + b) * 0.5f;
            box.size = new Vector3(Mathf.Abs(a.x - b.x) + 0.1f, Mathf.Abs(a.y - b.y) + 0.1f, Mathf.Abs(a.z - b.z) + 0.1f);
            return area;
        }

        // ---- humanoid robots ----

        // Hierarchy (MechBodyPart finds its parent part as the first Volume among the children of an ancestor, starting
        // two levels up, and detaches children found under its own siblings):
        // Model > UpperBody (upper Animator) > Spine > [SpineVolume (root part), LeftLeg > volume, RightLeg > volume,
        // Torso > [TorsoVolume, Head > volume, LeftArm > volume + Bow, RightArm > volume + Sword, Jetpack]];
        // Model > Legs (legs Animator), FloorCollider, ConstructionProps.
        CharacterModel buildCharacterModel(string name, Color32 color)
        {
            CharacterModel model = Kit.Add<CharacterModel>(name, Root);
            Transform t = model.transform;
            model.PatternColor = PatternColor;

            GameObject upper = Kit.Make("UpperBody", t);
            model.UpperAnimator = upper.AddComponent<Animator>();
            // Each controller is a new RuntimeAnimatorController with only its name set.
            model.UpperAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "UpperBody" };
            upper.AddComponent<UpperBodyAnimator>().OwnerModel = model;

            model.SpineTransform = Kit.Make("Spine", upper.transform).transform;
            // The spine block is centred at y 1.0, so it spans y 0.9 to 1.1 and x -0.4 to 0.4.
            // Each 3×9×2 leg centred at y 0.45 spans y 0 to 0.9, meeting the spine's underside.
            // The legs span x 0.1 to 0.4 on either side, inside the spine's width.
            part("SpineVolume", model.SpineTransform, MechBodyPartType.Spine, 8, 2, 4, 0f, 1.0f, 0f, color);
            part("LeftLegVolume", at("LeftLeg", model.SpineTransform, -0.25f, 0.9f, 0f), MechBodyPartType.LeftLeg, 3, 9, 2, -0.25f, 0.45f, 0f, color, (x, y, z) => y == 4);
            part("RightLegVolume", at("RightLeg", model.SpineTransform, 0.25f, 0.9f, 0f), MechBodyPartType.RightLeg, 3, 9, 2, 0.25f, 0.45f, 0f, color, (x, y, z) => y == 4);

            model.TorsoTransform = at("Torso", model.SpineTransform, 0f, 1.1f, 0f);
            // The torso spans y 1.1 to 1.7, flush on the spine, and the head spans 1.7 to 2.1 on
            // top of it. Each 2-wide arm at x ±0.5 covers 0.4 to 0.6, touching the torso's sides
            // at ±0.4 over the same heights.
            part("TorsoVolume", model.TorsoTransform, MechBodyPartType.Torso, 8, 6, 4, 0f, 1.4f, 0f, color, (x, y, z) => y == 3 || y == 4);
            part("HeadVolume", at("Head", model.TorsoTransform, 0f, 1.7f, 0f), MechBodyPartType.Head, 4, 4, 4, 0f, 1.9f, 0f, color, (x, y, z) => y == 3);
            Transform leftArm = at("LeftArm", model.TorsoTransform, -0.5f, 1.7f, 0f);
            part("LeftArmVolume", leftArm, MechBodyPartType.LeftArm, 2, 6, 2, -0.5f, 1.4f, 0f, color, (x, y, z) => y == 5);
            Transform rightArm = at("RightArm", model.TorsoTransform, 0.5f, 1.7f, 0f);
            part("RightArmVolume", rightArm, MechBodyPartType.RightArm, 2, 6, 2, 0.5f, 1.4f, 0f, color, (x, y, z) => y == 5);

            model.SwordTransform = at("Sword", rightArm, 0.5f, 1.15f, 0.15f);
            // The sword's model is 14 voxels, 1.4 m, along z and centred at 0.9, so it spans 0.2
            // to 1.6. That matches the hit area's edge, so the cut reaches exactly where the blade
            // is seen.
            weapon(model.SwordTransform, WeaponType.Sword, 1, 1, 14, new Vector3(0f, 0.05f, 0.9f));
            model.SwordHitArea = blade(Kit.Add<SwordHitArea>("SwordHitArea", model.SwordTransform), new Vector3(0f, 0.05f, 0.2f), new Vector3(0f, 0.05f, 1.6f));
            SwordBlockArea block = Kit.Add<SwordBlockArea>("SwordBlockArea", model.SwordTransform);
            block.SwordHitArea = model.SwordHitArea;
            BoxCollider blockBox = block.gameObject.AddComponent<BoxCollider>();
            // The block box shares the hit area's centre and 1.5 m length but is 0.3 m thick
            // rather than 0.1 m.
            blockBox.isTrigger = true; blockBox.center = new Vector3(0f, 0.05f, 0.9f);
            blockBox.size = new Vector3(0.3f, 0.3f, 1.5f);

            model.BowTransform = at("Bow", leftArm, -0.55f, 1.15f, 0.15f);
            // The bow's model is 12 voxels, 1.2 m, tall. The bow and its arrow holder both start
            // inactive.
            weapon(model.BowTransform, WeaponType.Bow, 1, 12, 1, new Vector3(0f, 0f, 0.2f));
            model.BowTransform.gameObject.SetActive(false);
            model.ArrowHolder = at("ArrowHolder", model.BowTransform, 0f, 1.3f, 0.4f);
            model.ArrowHolder.gameObject.SetActive(false);

            // The jetpack sits 0.3 m behind the torso at the torso's centre height.
            model.JetpackVFX = at("Jetpack", model.TorsoTransform, 0f, 1.4f, -0.3f).gameObject.AddComponent<JetpackVFX>();
            model.JetpackVFX.ParticleSystems = new[] { Kit.Make("Flame", model.JetpackVFX.transform).AddComponent<ParticleSystem>() };
            // Set to an empty array rather than left null.
            model.JetpackVFX.EnabledGameObjects = new GameObject[0];

            // The legs hang from the model itself, not from Spine, so their Animator is separate
            // from the upper body's.
            GameObject legs = Kit.Make("Legs", t);
            model.LegsTransform = legs.transform;
            model.LegsAnimator = legs.AddComponent<Animator>();
            model.LegsAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Legs" };
            legs.AddComponent<MechLegsAnimator>().OwnerModel = model;

            // Placed at y 0.1 with a 0.2 m tall box, so it spans y 0 to 0.2 at the robot's feet.
            model.FloorCollider = Kit.Make("FloorCollider", t, new Vector3(0f, 0.1f, 0f)).transform;
            // A trigger: the robot stands on its capsule, and what falls onto a robot falls past it to the floor.
            trigger(model.FloorCollider.gameObject.AddComponent<BoxCollider>()).size = new Vector3(0.6f, 0.2f, 0.6f);

            model.ConstructionProps = Kit.Add<ConstructionProps>("ConstructionProps", t);
            model.ConstructionProps.UpperConstructionController = new RuntimeAnimatorController { name = "UpperConstruction" };
            model.ConstructionProps.LowerConstructionController = new RuntimeAnimatorController { name = "LowerConstruction" };

            // Called last, once every part, weapon and child is in place.
            connectBodyParts(t);
            return model;
        }

        // A weapon and what is seen of it: a block of voxels (chunk colliders are triggers, as a living robot's are; a held
        // sword meets others through its hit and block areas, a dropped one through the box of its DroppedWeapon).
        static void weapon(Transform holder, WeaponType type, int sx, int sy, int sz, Vector3 modelPosition)
        {
            WeaponModel weapon = holder.gameObject.AddComponent<WeaponModel>();
            weapon.WeaponType = type;
            weapon.Model = Volume.CreateBlock("Model", sx, sy, sz, 0.1f, new Color32(200, 200, 210, 255), holder, CollisionMode.MeshColliderConvex, true).transform;
            // The model's offset is local to the holder, unlike the world positions set through
            // at().
            weapon.Model.localPosition = modelPosition;
        }

        /// <summary>
        /// Shared by the player and all humanoid enemies, which differ only in the model, the
        /// player flag, the speed and the attack speed passed in.
        /// </summary>
        FirstPersonMover mover(string name, CharacterModel model, bool isPlayer, float maxSpeed, float attackSpeed)
        {
            FirstPersonMover made = Kit.Add<FirstPersonMover>(name, Root);
            made.IsPlayer = isPlayer;
            characterBasics(made, maxSpeed);
            made.AttackSpeed = attackSpeed; made.CursorRotationSpeedHorizontal = 2f;
            // The vertical cursor rotation has opposite signs for the player (-2) and the AI (1).
            made.CursorRotationSpeedVertical = isPlayer ? -2f : 1f; made.CollisionRadius = 0.5f;
            made.VelocityKnockbackOnImpact = 8f; made.DistanceToKnockback = 1.5f;
            made.CharacterModelPrefab = model; made.MinCameraTilt = -60f;
            made.MaxCameraTilt = 60f; made.JumpVelocity = new Vector3(0f, 10f, 0f);
            made.KickVelocityMagnitude = 8f; made.KickedVelocityMagnitude = 15f;
            made.MaxDistanceToKick = 3f; made.KickedTimeToStayDown = 2f;
            CapsuleCollider body = made.gameObject.AddComponent<CapsuleCollider>();
            // The capsule spans y 0 to 2.2. Its radius of 0.5 matches CollisionRadius.
            body.center = new Vector3(0f, 1.1f, 0f); body.radius = 0.5f; body.height = 2.2f;
            // At y 1.9 the camera holder sits inside the head's span of 1.7 to 2.1.
            made.CameraHolderTransform = Kit.Make("CameraHolder", made.transform, new Vector3(0f, 1.9f, 0f)).transform;
            return made;
        }

        FirstPersonMover buildPlayer()
        {
            FirstPersonMover player = mover("Player", PlayerModel, true, 7f, 1f);
            player.CameraHolderAnimator = player.CameraHolderTransform.gameObject.AddComponent<Animator>();
            player.CameraHolderAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "CameraHolder" };
            GameObject camera = Kit.Make("PlayerCamera", player.CameraHolderTransform);
            // The MainCamera tag is what makes Camera.main return this camera.
            camera.tag = "MainCamera";
            player.PlayerCamera = camera.AddComponent<Camera>();
            camera.AddComponent<CameraShaker>();
            camera.AddComponent<AudioListener>();
            camera.AddComponent<AmplifyColorEffect>();
            camera.AddComponent<AmplifyColorSwapper>();
            player.gameObject.AddComponent<PlayerInputController>();
            player.gameObject.AddComponent<PlayerUpgradeCollection>();
            EnergySource energy = player.gameObject.AddComponent<EnergySource>();
            energy.StartEnergy = 1f; energy.FillRate = 0.5f;
            return player;
        }

        FirstPersonMover swordsman(string name, float maxSpeed, float attackSpeed, bool strafes, UpgradeTypeAndLevel[] upgradeList)
        {
            // Every humanoid enemy shares EnemyModel, so enemy looks differ only through their
            // upgrades.
            FirstPersonMover enemy = mover(name, EnemyModel, false, maxSpeed, attackSpeed);
            enemy.gameObject.AddComponent<PreconfiguredUpgradeCollection>().Upgrades = upgradeList;
            speaker(enemy.gameObject);
            AISwordsmanController ai = enemy.gameObject.AddComponent<AISwordsmanController>();
            ai.HorzinotalCursorMovementPerRelativeRotation = 0.05f; ai.WaitBetweenAttacks = Kit.Range(1f, 2.5f);
            ai.WaitBetweenJumps = Kit.Range(6f, 12f); ai.JumpKickFrequency = Kit.Range(0.3f, 0.8f);
            ai.StrafeDuration = Kit.Range(0.5f, 1.5f); ai.WaitbetweenStrafes = Kit.Range(3f, 6f);
            ai.WaitbetweenJetpacks = Kit.Range(8f, 15f); ai.AllowStrafing = strafes;
            // Stops at 1.5 m and may attack out to 4 m.
            ai.RunForwardUntilRange = 1.5f; ai.MaxRangeToAttack = 4f;   // its blade reaches 1.75 m ahead, into the one it stops by
            return enemy;
        }

        FirstPersonMover bowman(string name, float maxSpeed, bool predictive, UpgradeTypeAndLevel[] upgradeList)
        {
            FirstPersonMover enemy = mover(name, EnemyModel, false, maxSpeed, 1f);
            enemy.gameObject.AddComponent<PreconfiguredUpgradeCollection>().Upgrades = upgradeList;
            speaker(enemy.gameObject);
            AIBowmanController ai = enemy.gameObject.AddComponent<AIBowmanController>();
            ai.MaxRangeToAttack = 30f; ai.HorzinotalCursorMovementPerRelativeRotation = 0.05f;
            ai.VerticalCursorMovementPerRelativeRotation = 0.1f;
            // Predictive bowmen get a shorter wait range between attacks (1.5 to 3) than plain
            // ones (2 to 4).
            ai.WaitBetweenAttacks = predictive ? Kit.Range(1.5f, 3f) : Kit.Range(2f, 4f);
            ai.WaitBetweenJumps = Kit.Range(8f, 15f); ai.JumpKickFrequency = Kit.Range(0.3f, 0.8f);
            ai.AttackDuration = Kit.Range(0.6f, 1.2f);   // at least 0.2 s: a shorter draw abandons the arrow
            // The arrow flies from the arrow holder (1.3 m up) parallel to the aim from the feet: it meets the body at 1.3 to 1.8 m.
            ai.AimHeightRange = Kit.Range(0f, 0.5f); ai.RandomAimError = new Vector3(0.5f, 0.3f, 0.5f);
            ai.UsePredictiveAiming = predictive; ai.WaitBetweenAimMeasurements = 0.3f;
            ai.StrafeDuration = Kit.Range(0.5f, 1.5f); ai.WaitbetweenStrafes = Kit.Range(3f, 6f);
            ai.AllowStrafing = true; ai.AllowMovingTowardsPlayer = true;
            ai.TargetDistanceToPlayer = Kit.Range(8f, 14f); ai.TargetDistanceBuffer = 1f;
            ai.TimeToStayAtTargetDistance = Kit.Range(3f, 6f); ai.AllowSwitchingWeapons = true;
            // Swaps to swords inside 3 m and to the bow beyond 6 m.
            ai.RangeToSwitchToSwords = 3f; ai.RangeToSwitchToBow = 6f;
            ai.RunForwardUntilSwordDistance = 2f; ai.WaitbetweenJetpacks = Kit.Range(8f, 15f);
            return enemy;
        }

        // ---- walkers ----

        // A four-legged walker: Body > [BodyVolume (Torso, root part), Head > [CrystalVolume (PowerCrystal, explodes when
        // cut and kills the walker), ...], LegN > LegVolume]; returns the body part of the crystal.
        static ExplodeWhenCut walkerBody(Character walker, Transform head, Transform explosionVFX, Color32 color, List<Transform> legsL, List<Transform> legsR)
        {
            Transform body = Kit.Make("Body", walker.transform).transform;
            // The body block is 12×6×12 centred at y 1.2, so it spans y 0.9 to 1.5 and x and z
            // -0.6 to 0.6.
            MechBodyPart torso = part("BodyVolume", body, MechBodyPartType.Torso, 12, 6, 12, 0f, 1.2f, 0f, color, (x, y, z) => y == 3);
            // The true argument keeps the head's world position, 1.5 m up, while moving it under
            // Body.
            head.SetParent(body, true);
            // The 4×4×4 crystal centred at 1.7 spans y 1.5 to 1.9, resting on the body's top. It
            // is one solid colour, so it takes no pattern.
            MechBodyPart crystal = part("CrystalVolume", head, MechBodyPartType.PowerCrystal, 4, 4, 4, 0f, 1.7f, 0f, PatternColor);
            for (int i = 0; i < 4; i++)
            {
                bool left = i < 2;
                // The legs go out in order: i = 0 is left and front (x -0.5, z 0.4), 1 is left and
                // back, 2 is right and front, and 3 is right and back. Each 2×9×2 leg spans y 0 to
                // 0.9, meeting the body's underside inside its footprint.
                float x = left ? -0.5f : 0.5f, z = i % 2 == 0 ? 0.4f : -0.4f;
                Transform leg = at("Leg" + (i + 1), body, x, 0.9f, z);
                part("LegVolume", leg, left ? MechBodyPartType.LeftLeg : MechBodyPartType.RightLeg, 2, 9, 2, x, 0.45f, z, color);
                (left ? legsL : legsR).Add(leg);
            }
            // Runs after all parts exist, so the crystal is covered as well as the body and legs.
            foreach (MechBodyPart bodyPart in walker.GetComponentsInChildren<MechBodyPart>(true))
            {
                bodyPart.CanBeDamagedByEnvironment = false;   // spidertron armor is immune to saw blades
            }
            ExplodeWhenCut explode = crystal.gameObject.AddComponent<ExplodeWhenCut>();
            explode.ExplosionVFXPrefab = explosionVFX; explode.ExplosionSpawnPoint = crystal.transform;
            explode.OwnerCharacter = walker; explode.ExplosionRadius = 0.5f;
            // Cutting the crystal explodes the torso block. The explosion hides no parts and needs
            // no other ExplodeWhenCut to kill the walker.
            explode.KillingExplosionRadius = 1f; explode.BodyPartsToExplode = new[] { torso };
            explode.BodyPartsToHide = new MechBodyPart[0]; explode.OthersRequiredToKill = new ExplodeWhenCut[0];
            // The box spans y 0 to 1.5 and 1.2 m across, covering both legs and body. That matches
            // the body block's width.
            walker.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0.75f, 0f);
            walker.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.5f, 1.2f);
            connectBodyParts(walker.transform);
            return explode;
        }

        MortarWalker buildMortarWalker()
        {
            MortarWalker walker = Kit.Add<MortarWalker>("Spidertron5000", Root);
            characterBasics(walker, 2f);
            walker.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "MortarWalker" };
            speaker(walker.gameObject);
            walker.CursorRotationSpeedHorizontal = 1f; walker.Head = at("Head", walker.transform, 0f, 1.5f, 0f);
            // The spawn point sits 0.4 m above the head's origin and 0.3 m forward, pitched 45°
            // about its x axis.
            walker.ProjectileSpawnPoint = at("ProjectileSpawnPoint", walker.Head, 0f, 1.9f, 0.3f);
            walker.ProjectileSpawnPoint.localEulerAngles = new Vector3(45f, 0f, 0f);
            walker.FireVFX = Kit.Make("FireVFX", walker.ProjectileSpawnPoint).AddComponent<ParticleSystem>();
            walker.NumProjectiles = 3; walker.HeadRotationSpeed = 3f;
            walker.HeadRotationRestoreSpeed = 0.5f; walker.MaxLegTiltAdjustment = 20f;
            walker.LegAdjustmentPerBodyTilt = 1f; walker.TimeBetweenRotations = 2f;
            walker.TimeToRotate = 0.5f; walker.WaitBetweenProjectiles = 0.15f; walker.VelocityOffset = 0f;
            List<Transform> legsL = new List<Transform>(), legsR = new List<Transform>();
            // walkerBody fills the two lists in leg order, then they are copied to arrays: L holds
            // legs 1 and 2, R holds legs 3 and 4.
            walkerBody(walker, walker.Head, MortarExplodeVFX, new Color32(90, 95, 110, 255), legsL, legsR);
            walker.LegRotatorsL = legsL.ToArray(); walker.LegRotatorsR = legsR.ToArray();

            AIMortarWalkerController ai = walker.gameObject.AddComponent<AIMortarWalkerController>();
            ai.HorzinotalCursorMovementPerRelativeRotation = 0.02f; ai.WaitBetweenAttacks = Kit.Range(4f, 7f);
            ai.AimTimeBeforeAttack = Kit.Range(1f, 2f); ai.RandomAimError = new Vector3(1f, 0f, 1f);
            ai.UsePredictiveAiming = true; ai.WaitBetweenAimMeasurements = 0.5f;
            ai.StrafeDuration = Kit.Range(1f, 2f); ai.WaitbetweenStrafes = Kit.Range(4f, 8f);
            ai.AllowStrafing = true; ai.AllowMovingTowardsPlayer = true;
            ai.TargetDistanceBuffer = 2f; ai.TargetDistanceToPlayer = Kit.Range(10f, 18f);
            ai.TimeToStayAtTargetDistance = Kit.Range(4f, 8f);
            return walker;
        }

        SummonWalker buildSummonWalker(FirstPersonMover summoned)
        {
            SummonWalker walker = Kit.Add<SummonWalker>("Spidertron6000", Root);
            characterBasics(walker, 2f);
            walker.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "SummonWalker" };
            speaker(walker.gameObject);
            walker.PrefabToSummon = summoned; walker.ConstructionTime = 4f;
            // The summoned robot appears on the floor 2.5 m in front of the walker. The
            // construction cubes start 2.5 m above it.
            walker.SpawnPoint = at("SummonSpawnPoint", walker.transform, 0f, 0f, 2.5f);
            walker.ConstructionCubeSpawnPoint = at("ConstructionCubeSpawnPoint", walker.transform, 0f, 2.5f, 0f);
            walker.ConstructionCubePrefab = new PooledPrefab();
            // Wraps the ConstructionCube template, so buildProjectilesAndEffects must already have
            // run.
            walker.ConstructionCubePrefab.Prefab = ConstructionCube.transform;
            walker.NumConstructionCubesToSpawn = 8; walker.VoxelsSpawnedPerCube = 20;
            walker.SpawnLight = Kit.Add<Light>("SpawnLight", walker.transform, new Vector3(0f, 2.5f, 0f));
            walker.SpawnLightIntensityPerActiveObject = 0.2f; walker.CubeSpawnOffset = new Vector3(1f, 0.5f, 1f);
            // The leg lists are thrown away here; only MortarWalker stores leg rotators.
            walkerBody(walker, at("Head", walker.transform, 0f, 1.5f, 0f), MortarExplodeVFX, new Color32(80, 110, 90, 255), new List<Transform>(), new List<Transform>());
            walker.gameObject.AddComponent<AISummonWalker>().SummonInterval = Kit.Range(8f, 12f);
            return walker;
        }

        // ---- garbage robot ----

        GarbageRobot buildGarbageRobot()
        {
            GarbageRobot robot = Kit.Add<GarbageRobot>("GarbageRobot", Root);
            characterBasics(robot, 8f);
            robot.IsNeutral = true;
            // Turns off gravity on the Rigidbody that characterBasics added, so the robot hovers.
            robot.GetComponent<Rigidbody>().useGravity = false;
            // The 0.8×0.6×0.8 box matches the 8×6×8 body block centred at the origin, which spans
            // y -0.3 to 0.3.
            robot.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.8f);
            speaker(robot.gameObject);
            robot.CursorRotationSpeedHorizontal = 1f; robot.CursorRotationSpeedVertical = 1f;
            // Carried garbage hangs 0.8 m below the robot's centre.
            robot.GarbageAttachPoint = at("GarbageAttachPoint", robot.transform, 0f, -0.8f, 0f);
            robot.CollectParticleSystem = Kit.Make("CollectParticles", robot.transform).AddComponent<ParticleSystem>();
            robot.RadiusToPickUpGarbage = 3f; robot.MaxPiecesToPickUp = 5; robot.MoveStopDistance = 0.3f;
            robot.PropellerRotator = Kit.Add<Rotator>("Propeller", robot.transform, new Vector3(0f, 0.8f, 0f));
            robot.PropellerRotator.RotationSpeed = new Vector3(0f, 720f, 0f);
            Transform body = Kit.Make("Body", robot.transform).transform;
            part("BodyVolume", body, MechBodyPartType.Torso, 8, 6, 8, 0f, 0f, 0f, new Color32(200, 180, 60, 255), (x, y, z) => y == 2);
            // The mast is 2×4×2 centred at y 0.5, so it spans 0.3 to 0.7, resting on the body's
            // top face.
            part("MastVolume", at("Mast", body, 0f, 0.3f, 0f), MechBodyPartType.Head, 2, 4, 2, 0f, 0.5f, 0f, new Color32(200, 180, 60, 255));
            connectBodyParts(robot.transform);
            AIGarbageRobotController ai = robot.gameObject.AddComponent<AIGarbageRobotController>();
            ai.TargetOffset = new Vector3(0f, 2f, 0f); ai.HorzinotalCursorMovementPerRelativeRotation = 0.05f;
            ai.VerticalCursorMovementPerRelativeRotation = 0.05f; ai.WaitAfterPickingUpGarbage = 1f;
            ai.RunForwardUntilRange = 1f;
            return robot;
        }

        // ---- the enemy table ----

        void buildEnemies()
        {
            // Swordsman1 must be built before buildSummonWalker, which takes it as PrefabToSummon.
            // Each enemy gets its upgrades through upgrades(): Swordsman1 and Sprinter1 get none,
            // Swordsman3 gets four.
            FirstPersonMover swordsman1 = swordsman("Swordsman1", 5f, 1f, false, upgrades());
            FirstPersonMover swordsman2 = swordsman("Swordsman2", 5.5f, 1.2f, true, upgrades(UpgradeType.BlockSwords, 1));
            FirstPersonMover swordsman3 = swordsman("Swordsman3", 6f, 1.4f, true, upgrades(UpgradeType.BlockSwords, 2, UpgradeType.UnbalanceOpponent, 1, UpgradeType.GetUp, 1, UpgradeType.Jetpack, 1));
            FirstPersonMover sprinter1 = swordsman("Sprinter1", 9f, 1.2f, true, upgrades());
            FirstPersonMover bowman1 = bowman("Bowman1", 5f, false, upgrades(UpgradeType.BowUnlock, 1));
            FirstPersonMover bowman2 = bowman("Bowman2", 5.5f, true, upgrades(UpgradeType.BowUnlock, 1, UpgradeType.ArrowWidth, 1));
            MortarWalker mortarWalker = buildMortarWalker();
            SummonWalker summonWalker = buildSummonWalker(swordsman1);

            // Assigning through the indexer replaces any earlier value for a key. The map has 14
            // keys but only 8 distinct prefabs: Sprinter2 reuses Sprinter1; Bowman3,
            // Bowman2_Stationary and SprinterBowman reuse Bowman2; Spidertron6000 and SummonWalker
            // share one walker.
            Dictionary<EnemyType, Transform> map = new Dictionary<EnemyType, Transform>();
            map[EnemyType.Swordsman1] = swordsman1.transform;
            map[EnemyType.Swordsman2] = swordsman2.transform;
            map[EnemyType.Swordsman3] = swordsman3.transform;
            map[EnemyType.Sprinter1] = sprinter1.transform;
            map[EnemyType.Sprinter2] = sprinter1.transform;
            map[EnemyType.Bowman1] = bowman1.transform;
            map[EnemyType.Bowman2] = bowman2.transform;
            map[EnemyType.Bowman3] = bowman2.transform;
            map[EnemyType.Bowman2_Stationary] = bowman2.transform;
            map[EnemyType.SprinterBowman] = bowman2.transform;
            map[EnemyType.Spidertron5000] = mortarWalker.transform;
            map[EnemyType.Spidertron6000] = summonWalker.transform;
            map[EnemyType.SummonWalker] = summonWalker.transform;
            map[EnemyType.HappyGarbageRobot] = GarbageRobot.transform;
            List<EnemyConfiguration> table = new List<EnemyConfiguration>();
            // Makes one EnemyConfiguration per key. The array follows the dictionary's enumeration
            // order.
            foreach (KeyValuePair<EnemyType, Transform> entry in map)
            {
                EnemyConfiguration configuration = new EnemyConfiguration();
                configuration.EnemyType = entry.Key; configuration.EnemyPrefab = entry.Value;
                table.Add(configuration);
            }
            Enemies = table.ToArray();
        }

        // ---- levels ----

        Transform buildArena(string name, bool alternate)
        {
            Transform arena = Kit.Make(name, Root).transform;
            GameObject floor = Kit.Make("Floor", arena);
            // The floor is tagged Environment, like the east floor below.
            floor.tag = Tags.Environment;
            // The box centred at (-12.5, -3, 0) with size 55×6×80 has its top at y 0. It spans x
            // -40 to 15 and z -40 to 40.
            BoxCollider floorBox = floor.AddComponent<BoxCollider>();
            // Wide enough to catch who is knocked out of the fight; it ends at the garbage shute in the east wall. Deep
            // enough that who is knocked 2 m down into it (a mortar shell bursting above it) stays in its upper half and is
            // lifted back onto it (deeper, the engine would push it out of the side, as out of a wall).
            floorBox.center = new Vector3(-12.5f, -3f, 0f); floorBox.size = new Vector3(55f, 6f, 80f);
            // Past the east wall it goes on north and south of the garbage room (which lies below the shute).
            GameObject eastFloor = Kit.Make("EastFloor", arena);
            eastFloor.tag = Tags.Environment;
            BoxCollider eastSouth = eastFloor.AddComponent<BoxCollider>(), eastNorth = eastFloor.AddComponent<BoxCollider>();
            eastSouth.center = new Vector3(27.5f, -0.5f, -23f); eastSouth.size = new Vector3(25f, 1f, 34f);
            // Both east boxes span x 15 to 40 with their tops at y 0. The south one covers z -40
            // to -6 and the north one z 6 to 40, leaving the band between z -6 and 6 open for the
            // garbage room.
            eastNorth.center = new Vector3(27.5f, -0.5f, 23f); eastNorth.size = new Vector3(25f, 1f, 34f);
            // Its walls stand at the floor's edges, open at the shute.
            Kit.Walls(arena, new Vector3(-12.5f, 0f, 0f), 55f, 80f, 40f, 6f);
            for (int i = 0; i < 6; i++)
            {
                // The default layout spaces six swordsmen 60° apart on a 5 m circle shifted 1 m
                // along z; i = 1 lands at (4.33, 0, 3.5). The alternate layout puts them at -75°
                // to 75° in 30° steps on a 6 m arc shifted 2 m; i = 0 lands at about (-5.80, 0,
                // 3.55).
                float angle = (alternate ? 30f * i - 75f : 60f * i) * Mathf.Deg2Rad;
                float radius = alternate ? 6f : 5f;
                spawnPoint(arena, EnemyType.Swordsman1, new Vector3(Mathf.Sin(angle) * radius, 0f, Mathf.Cos(angle) * radius + (alternate ? 2f : 1f)));
            }
            for (int i = 0; i < 4; i++)
            {
                float x = i % 2 == 0 ? -8f : 8f;
                // Bowmen stand at x ±8. In the default layout they are at z -4 and 8; in the
                // alternate one at z 0 and 8.
                float z = alternate ? (i < 2 ? 0f : 8f) : (i < 2 ? -4f : 8f);
                spawnPoint(arena, EnemyType.Bowman1, new Vector3(x, 0f, z));
            }
            // The two summon walkers stand at x ±6, z 3 by default, and at x ±3, z 9 in the
            // alternate layout.
            spawnPoint(arena, EnemyType.SummonWalker, alternate ? new Vector3(-3f, 0f, 9f) : new Vector3(-6f, 0f, 3f));
            spawnPoint(arena, EnemyType.SummonWalker, alternate ? new Vector3(3f, 0f, 9f) : new Vector3(6f, 0f, 3f));
            return arena;
        }

        static void spawnPoint(Transform arena, EnemyType type, Vector3 position)
        {
            // Each point is named after its enemy type, so names repeat within an arena.
            Kit.Add<SpawnPoint>("SpawnPoint_" + type, arena, position).EnemyType = type;
        }

        // ---- hazards ----

        // A saw blade standing on the floor, as tall as a robot: a disc spinning about its z axis, its cutting edge across it.
        SawBlade buildSawBlade()
        {
            SawBlade sawBlade = Kit.Add<SawBlade>("SawBlade", Root);
            kinematic(sawBlade.gameObject);
            // The disc's centre is 1 m up. Its edge runs from its centre down 1 m and up 1 m, so
            // its box is (0.1, 2.1, 0.1), reaching the floor.
            sawBlade.BladeRotator = Kit.Add<Rotator>("Disc", sawBlade.transform, new Vector3(0f, 1f, 0f));
            // Spins at 720° a second about z.
            sawBlade.BladeRotator.RotationSpeed = new Vector3(0f, 0f, 720f);
            BladeCutArea cutArea = blade(sawBlade.BladeRotator.gameObject.AddComponent<BladeCutArea>(), new Vector3(0f, -1f, 0f), new Vector3(0f, 1f, 0f));
            // The blade starts cutting as soon as it exists and counts as an environment blade,
            // like the floor spike and shredder blades.
            cutArea.StartEnabled = true; cutArea.IsEnvironmentBlade = true;
            sawBlade.CutAreas = new[] { cutArea };
            return sawBlade;
        }

        // Arena2's layout with two saw blades running along the sides and two shredders at the far edge.
        Transform buildSawBladeArena()
        {
            Transform arena = buildArena("SawBladeArena", true);
            // The spawners run along x ±10, outside the bowmen at ±8, from z -6 to 8 over 4 s
            // each. The two differ only in side and OffsetFraction.
            sawBladeSpawner(arena, "SawBladeSpawner1", new Vector3(-10f, 0f, -6f), new Vector3(-10f, 0f, 8f), 0f);
            sawBladeSpawner(arena, "SawBladeSpawner2", new Vector3(10f, 0f, -6f), new Vector3(10f, 0f, 8f), 0.5f);
            shredderBlade(arena, "ShredderBlade1", new Vector3(-4f, 0f, 11.5f));
            shredderBlade(arena, "ShredderBlade2", new Vector3(4f, 0f, 11.5f));
            return arena;
        }

        // The blade is turned to run in the plane of its disc.
        void sawBladeSpawner(Transform arena, string name, Vector3 start, Vector3 end, float offsetFraction)
        {
            SawBladeSpawner spawner = Kit.Add<SawBladeSpawner>(name, arena, start);
            spawner.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            // Reads the SawBlade field, so buildSawBlade must run before this.
            spawner.SawBladePrefab = SawBlade;
            spawner.MoveToTransform = Kit.Point(name + "MoveTo", arena, end);
            spawner.MoveTime = 4f; spawner.OffsetFraction = offsetFraction;
        }

        // A shredder along the arena's edge: an axle spinning two blades that stick out of it.
        static void shredderBlade(Transform arena, string name, Vector3 position)
        {
            ShredderBlade shredder = Kit.Add<ShredderBlade>(name, arena, position);
            // Turned 90° about y, like the saw blade spawners.
            shredder.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            Rotator axle = Kit.Add<Rotator>("Axle", shredder.transform);
            // The axle spins at 360° a second about its own z axis.
            axle.RotationSpeed = new Vector3(0f, 0f, 360f);
            shredder.BladeCutAreas = new BladeCutArea[2];
            for (int i = 0; i < 2; i++)
            {
                // The two blades sit 1 m either side of the axle along its z. Each edge runs from
                // 0.1 to 0.6 m up, giving a box centred at (0, 0.35, 0) with size (0.1, 0.6, 0.1).
                BladeCutArea cutArea = blade(Kit.Add<BladeCutArea>("Blade" + (i + 1), axle.transform, new Vector3(0f, 0f, i == 0 ? -1f : 1f)), new Vector3(0f, 0.1f, 0f), new Vector3(0f, 0.6f, 0f));
                cutArea.IsEnvironmentBlade = true;
                shredder.BladeCutAreas[i] = cutArea;
            }
        }

        // Arena1's layout whose floor sends waves of spikes across two bands, through the spawn points at z -4 and 6.
        // A wave crosses the 55 m floor's 108 rows in a second.
        Transform buildSpikeArena()
        {
            Transform arena = buildArena("SpikeArena", false);
            // Find looks up the direct child named "Floor" that buildArena created. If that name
            // changed, Find would return null and this line would throw.
            FloorSpikePlane plane = arena.Find("Floor").gameObject.AddComponent<FloorSpikePlane>();
            plane.SpikePosOffsetX = 0.5f; plane.SpikePosOffsetZ = 0.5f;
            plane.TimeToTraverseArena = 1f; plane.TimeBetweenWaves = 5f; plane.ChanceForSpike = 0.25f;
            // The two areas are centred at z -4 and 6.
            plane.SpikeAreas = new[] { spikeArea(arena, "SpikeArea1", -4f), spikeArea(arena, "SpikeArea2", 6f) };
            return arena;
        }

        static FloorSpikeArea spikeArea(Transform arena, string name, float z)
        {
            FloorSpikeArea area = Kit.Add<FloorSpikeArea>(name, arena, new Vector3(0f, 0f, z));
            trigger(area.gameObject.AddComponent<BoxCollider>());
            // Each area is 24 m wide along x, covering -12 to 12, 1 m tall and 3 m deep, so it
            // spans its z centre ±1.5.
            area.GetComponent<BoxCollider>().size = new Vector3(24f, 1f, 3f);
            return area;
        }
    }
}
