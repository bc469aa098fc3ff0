// The set pieces of the Gameplay scene: the lift, the arena cameras, the garbage room, the cutscenes, the emperor's
// arrival, the upgrade station, the escape arrows and the fallout catcher. Positions follow the host's convention:
// arena floor at y = 0 around the origin, upgrade room at (0,-20,-30), start area at (-30,-20,-30), garbage room east.
using System.Collections.Generic;
using UnityEngine;

namespace CloneDroneHost
{
    public static partial class GameplayScene
    {
        /// <summary>
        /// Shared colour for the structural voxel blocks in the lift, shute, sorter room, barge
        /// deck, cruiser hull, throne and robot base.
        /// </summary>
        static readonly Color32 SteelGrey = new Color32(90, 90, 100, 255);
        static readonly Color32 ForcefieldBlue = new Color32(80, 160, 255, 255);

        /// <summary>
        /// Builds the set pieces in a fixed order. BuildGarbageRoom must run before
        /// BuildArenaArrows, because the arrows are laid out from the returned manager's
        /// GarbageForceField position. BuildArenaCameras and BuildUpgradeStation look up named
        /// children of the UI root. BuildEmperorArrival expects a SpeechAudioManager already under
        /// sceneRoot.
        /// </summary>
        static void BuildSetPieces(Transform sceneRoot, Prefabs prefabs, GameUIRoot ui)
        {
            Transform uiRoot = ui.transform;
            BuildRooms(sceneRoot);
            BuildLift(sceneRoot);
            BuildArenaCameras(sceneRoot, uiRoot);
            GarbageManager garbage = BuildGarbageRoom(sceneRoot);
            BuildCutscenes(sceneRoot, prefabs);
            BuildEmperorArrival(sceneRoot, prefabs);
            BuildUpgradeStation(sceneRoot, uiRoot);
            BuildArenaArrows(sceneRoot, garbage);
            // The fallout catcher is a 500 by 4 by 500 trigger centred at y = -60, so it spans y
            // -62 to -58 and x, z from -250 to 250. That lies below every floor built here, the
            // lowest of which are the rooms at y = -20.
            BoxCollider catcher = Kit.Add<BoxCollider>("FalloutCatcher", sceneRoot, new Vector3(0f, -60f, 0f));
            catcher.isTrigger = true;
            catcher.size = new Vector3(500f, 4f, 500f);
            catcher.gameObject.AddComponent<FalloutCatcher>();
        }

        /// <summary>
        /// Adds a box collider to an existing object. With no center given, the center stays at the
        /// object's origin (default Vector3 is zero).
        /// </summary>
        static BoxCollider Box(GameObject target, Vector3 size, bool trigger, Vector3 center = default(Vector3))
        {
            BoxCollider box = target.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// Makes an Environment-tagged collider whose top face lies at the object's local y = 0, so
        /// a floor can be placed by its walking height. For example, size.y = 1 gives a center of
        /// -0.5, and the box spans y -1 to 0.
        /// </summary>
        static GameObject Floor(string name, Transform parent, Vector3 localPosition, Vector3 size)
        {
            GameObject floor = Kit.Make(name, parent, localPosition);
            Box(floor, size, false, new Vector3(0f, -size.y * 0.5f, 0f));
            floor.tag = Tags.Environment;
            return floor;
        }

        /// <summary>
        /// Builds a voxel block at localPosition. It tags every collider under it as Environment,
        /// including colliders on inactive children, since the search is called with true.
        /// </summary>
        static PicaVoxel.Volume Solid(string name, Transform parent, Vector3 localPosition, int x, int y, int z, Color32 color, float voxelSize = 1f)
        {
            PicaVoxel.Volume volume = Kit.Block(name, parent, x, y, z, color, voxelSize);
            volume.transform.localPosition = localPosition;
            // The search is not limited to the volume's own object, so colliders that Kit.Block
            // puts on child objects are tagged too.
            foreach (Collider collider in volume.GetComponentsInChildren<Collider>(true))
            {
                collider.gameObject.tag = Tags.Environment;
            }
            return volume;
        }

        /// <summary>
        /// Adds a renderer and an empty MeshFilter (no mesh is assigned here). It gives the
        /// renderer its own new Standard material named after the object, so the material is not
        /// shared with other surfaces.
        /// </summary>
        static MeshRenderer Surface(string name, Transform parent, Vector3 localPosition)
        {
            MeshRenderer surface = Kit.Add<MeshRenderer>(name, parent, localPosition);
            surface.gameObject.AddComponent<MeshFilter>();
            surface.sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
            return surface;
        }

        static ParticleSystem Particles(string name, Transform parent, Vector3 localPosition)
        {
            return Kit.Add<ParticleSystem>(name, parent, localPosition);
        }

        /// <summary>
        /// Places a camera target and sets its local Euler rotation and field of view.
        /// BuildArenaCameras later copies a target's local pose onto a camera.
        /// </summary>
        static ArenaCameraTarget CameraTarget(string name, Transform parent, Vector3 position, Vector3 euler, float fieldOfView)
        {
            ArenaCameraTarget target = Kit.Add<ArenaCameraTarget>(name, parent, position);
            target.transform.localEulerAngles = euler;
            target.TargetFieldOfView = fieldOfView;
            return target;
        }

        static void BuildRooms(Transform sceneRoot)
        {
            // The upgrade room floor is 16 by 20 around (0,-20,-30), covering x -8 to 8 and z -40
            // to -20. The lift's UpgradeRoomPosition and the upgrade station both stand on it.
            Transform upgradeRoom = Kit.Make("UpgradeRoom", sceneRoot, new Vector3(0f, -20f, -30f)).transform;
            Floor("Floor", upgradeRoom, Vector3.zero, new Vector3(16f, 1f, 20f));
            Transform startArea = Kit.Make("StartArea", sceneRoot, new Vector3(-30f, -20f, -30f)).transform;
            // The start area is offset -15 inside a root at x = -30, so its 40-wide floor is
            // centred at x = -45 and covers x -65 to -25. The lift's StartAreaPosition at x = -60
            // and the construction push VFX at x = -30 fall on it.
            Floor("Floor", startArea, new Vector3(-15f, 0f, 0f), new Vector3(40f, 1f, 20f));
            // The rooms lie under the arena: their walls stop below its floor.
            Kit.Walls(upgradeRoom, Vector3.zero, 16f, 20f, 14f);
            Kit.Walls(startArea, new Vector3(-15f, 0f, 0f), 40f, 20f, 14f);
        }

        /// <summary>
        /// Creates the lift manager and its three stop points, then builds the lift itself. The
        /// lift starts at the upgrade room stop.
        /// </summary>
        static void BuildLift(Transform sceneRoot)
        {
            ArenaLiftManager manager = Kit.Add<ArenaLiftManager>("ArenaLiftManager", sceneRoot);
            Transform managerTransform = manager.transform;
            // The lift waits where the new human lands when the construction pushes it out, and under the upgrade room's spawn point.
            manager.StartAreaPosition = Kit.Point("StartAreaPosition", managerTransform, new Vector3(-60f, -20f, -30f));
            manager.UpgradeRoomPosition = Kit.Point("UpgradeRoomPosition", managerTransform, new Vector3(0f, -20f, -30f));
            // The arena stop sits on the arena floor (y = 0), 12 units towards -z from the centre.
            manager.ArenaPosition = Kit.Point("ArenaPosition", managerTransform, new Vector3(0f, 0f, -12f));

            // The lift object is placed at UpgradeRoomPosition's local position, so it starts at
            // the upgrade room stop rather than the start area.
            GameObject liftObject = Kit.Make("Lift", managerTransform, manager.UpgradeRoomPosition.localPosition);
            ArenaLift lift = liftObject.AddComponent<ArenaLift>();
            lift.MoveUpHash = Kit.Hash(6f);
            lift.MoveDownHash = Kit.Hash(6f);
            liftObject.AddComponent<ITweenMover>();
            // The lift's trigger is 4 by 2 by 4 and centred 1 up, so it covers the space from the
            // lift's origin to 2 units above it. Its 4 by 4 footprint matches the floor block
            // below.
            Box(liftObject, new Vector3(4f, 2f, 4f), true, new Vector3(0f, 1f, 0f));
            // A 4 by 1 by 4 block of unit voxels set 0.5 down, forming the lift platform under the
            // trigger volume.
            Solid("Floor", liftObject.transform, new Vector3(0f, -0.5f, 0f), 4, 1, 4, SteelGrey);
            manager.Lift = lift;

            // Keeps the waiting clones of the upgrade room out of the lift.
            ForceField("CloneForceField", managerTransform, new Vector3(2.5f, -18.5f, -30f), new Vector3(1f, 0f, 0f), true);
        }

        /// <summary>
        /// Builds a trigger field that is thin along its push axis. A push along x (z = 0) gives a
        /// 1 by 3 by 6 box, e.g. (1,0,0) or (-1,0,0). Any nonzero z gives 4 by 3 by 1. Its repulse
        /// and disable effects are separate particle systems, and the disable effect starts
        /// inactive.
        /// </summary>
        static GarbageForceField ForceField(string name, Transform parent, Vector3 localPosition, Vector3 repulsion, bool onlyClones)
        {
            GameObject fieldObject = Kit.Make(name, parent, localPosition);
            // Only the repulsion's z component is tested. A field pushing purely along y or x gets
            // the x-facing 1 by 3 by 6 shape.
            Box(fieldObject, new Vector3(Mathf.Abs(repulsion.z) > 0f ? 4f : 1f, 3f, Mathf.Abs(repulsion.z) > 0f ? 1f : 6f), true);
            fieldObject.AddComponent<Animator>();
            GarbageForceField field = fieldObject.AddComponent<GarbageForceField>();
            field.RepulsionDirection = repulsion;
            field.RepulseMultiplier = 1f;
            field.AccessDeniedSoundDelay = 0.5f;
            field.RepulseOnlyClones = onlyClones;
            field.ForcefieldRepulseVFX = Particles("RepulseVFX", fieldObject.transform, Vector3.zero);
            field.ForcefieldDisableVFX = Particles("DisableVFX", fieldObject.transform, Vector3.zero);
            field.ForcefieldDisableVFX.gameObject.SetActive(false);
            // The field's visible surface is the single renderer built by Surface, each with its
            // own material.
            field.ForcefieldRenderers = new GameObject[] { Surface("Field", fieldObject.transform, Vector3.zero).gameObject };
            return field;
        }

        /// <summary>
        /// Creates the arena camera manager, its camera targets, an arena camera starting at the
        /// commentator pose and an inactive title camera. It ends by looking up the ComingUpUI
        /// child of the UI root.
        /// </summary>
        static void BuildArenaCameras(Transform sceneRoot, Transform uiRoot)
        {
            ArenaCameraManager manager = Kit.Add<ArenaCameraManager>("ArenaCameraManager", sceneRoot);
            Transform root = manager.transform;
            manager.TimeBetweenEnemyFocuses = Kit.Range(3f, 5f);
            manager.EnemyFocusOffset = new Vector3(0f, 2f, -4f);
            manager.EnemyFocusRotation = new Vector3(15f, 0f, 0f);
            manager.EnemyFocusFieldOfView = 40f;
            manager.PanHash = Kit.Hash(2f);
            manager.EnemyFocusPanHash = Kit.Hash(1.5f);
            manager.EmperorZoomOutHash = Kit.Hash(3f);

            // The three commentator-box targets stand in a row at z = 18 and height 10, at x -6,
            // -4 and 4. Their yaws of 200, 180 and 160 turn each one back towards the arena.
            manager.CommentatorTarget = CameraTarget("CommentatorTarget", root, new Vector3(-6f, 10f, 18f), new Vector3(10f, 200f, 0f), 40f);
            manager.CommentatronTarget = CameraTarget("CommentatronTarget", root, new Vector3(-4f, 10f, 18f), new Vector3(10f, 180f, 0f), 40f);
            manager.AnalysisBotTarget = CameraTarget("AnalysisBotTarget", root, new Vector3(4f, 10f, 18f), new Vector3(10f, 160f, 0f), 40f);
            manager.WideArenaTarget = CameraTarget("WideArenaTarget", root, new Vector3(0f, 18f, -24f), new Vector3(35f, 0f, 0f), 60f);
            manager.TitleScreenTarget = CameraTarget("TitleScreenTarget", root, new Vector3(0f, 12f, -30f), new Vector3(20f, 0f, 0f), 50f);
            manager.CommentatorZoomOutTarget = CameraTarget("CommentatorZoomOutTarget", root, new Vector3(-2f, 12f, 12f), new Vector3(15f, 180f, 0f), 60f);
            manager.EnemyApproachGroundTarget = CameraTarget("EnemyApproachGroundTarget", root, new Vector3(0f, 1.5f, -8f), new Vector3(0f, 0f, 0f), 50f);
            manager.EmperorSpeechTarget = CameraTarget("EmperorSpeechTarget", root, new Vector3(0f, 8f, 12f), new Vector3(0f, 0f, 0f), 35f);
            manager.EmperorSpeechTargetZoomedOut = CameraTarget("EmperorSpeechTargetZoomedOut", root, new Vector3(0f, 10f, 0f), new Vector3(5f, 0f, 0f), 60f);

            // The arena camera starts at the commentator target's local position, rotation and
            // field of view, so the first pan begins from that pose.
            Camera arenaCamera = Kit.Add<Camera>("ArenaCamera", root, manager.CommentatorTarget.transform.localPosition);
            arenaCamera.transform.localEulerAngles = manager.CommentatorTarget.transform.localEulerAngles;
            arenaCamera.fieldOfView = manager.CommentatorTarget.TargetFieldOfView;
            manager.ArenaCamera = arenaCamera;
            manager.ArenaCameraTransform = arenaCamera.transform;
            manager.ArenaCameraMover = arenaCamera.gameObject.AddComponent<ITweenMover>();

            // Unlike the arena camera, the title camera copies only its target's position and
            // rotation, not its field of view. It is built inactive.
            Camera titleCamera = Kit.Add<Camera>("TitleScreenCamera", root, manager.TitleScreenTarget.transform.localPosition);
            titleCamera.transform.localEulerAngles = manager.TitleScreenTarget.transform.localEulerAngles;
            titleCamera.gameObject.SetActive(false);
            manager.TitleScreenCamera = titleCamera;

            // Transform.Find returns null when no child of that name exists, and .gameObject would
            // then throw. The UI root must contain a ComingUpUI child.
            manager.ComingUpUI = uiRoot.Find("ComingUpUI").gameObject;
        }

        /// <summary>
        /// Builds the arena's east exit and the room behind it: the shute with its door and ramp, a
        /// field that pushes back into the arena, robot spawn points, two belts in line, two
        /// sorters with a shared trigger, and a disposal trigger at the far end. The returned
        /// manager is used to place the escape arrows.
        /// </summary>
        static GarbageManager BuildGarbageRoom(Transform sceneRoot)
        {
            GarbageManager manager = Kit.Add<GarbageManager>("GarbageManager", sceneRoot);
            Transform root = manager.transform;
            manager.EndLevelWaitBeforeCollecting = 3f;
            manager.MinNumGarbageRobots = 1;
            manager.MaxNumGarbageRobots = 3;

            // The shute opens in the east wall of the arena; the garbage room lies below and beyond it.
            GarbageShute shute = Kit.Add<GarbageShute>("GarbageShute", root, new Vector3(15f, 0f, 0f));
            Transform shuteRoot = shute.transform;
            // The static door and the moving door are both built at (0,2,0) in the shute.
            shute.StaticDoor = Solid("StaticDoor", shuteRoot, new Vector3(0f, 2f, 0f), 1, 4, 6, SteelGrey).gameObject;
            // The door panel is 4 voxels tall and the mover raises it from y = 2 to y = 6. That is
            // exactly its own height, so the raised panel clears the space it filled.
            shute.DoorMover = Mover("Door", shuteRoot, new Vector3(0f, 2f, 0f), new Vector3(0f, 6f, 0f));
            Solid("Panel", shute.DoorMover.transform, Vector3.zero, 1, 4, 6, SteelGrey);
            Floor("Floor", shuteRoot, new Vector3(-1f, 0f, 0f), new Vector3(6f, 1f, 6f));
            // The ramp moves from (3,-1,0) to (1,0,0) in the shute, which is 2 units back towards
            // the arena and 1 up.
            shute.ConveyorBeltMover = Mover("ShuteConveyor", shuteRoot, new Vector3(3f, -1f, 0f), new Vector3(1f, 0f, 0f));
            Solid("Ramp", shute.ConveyorBeltMover.transform, Vector3.zero, 4, 1, 4, SteelGrey);
            manager.Shute = shute;
            // The shute's entry trigger sits 3 units east of the shute and 1 up, over the ramp's
            // starting position.
            Box(Kit.Make("GarbageShuteEnterTrigger", shuteRoot, new Vector3(3f, 1f, 0f)), new Vector3(2f, 3f, 4f), true)
                .gameObject.AddComponent<GarbageShuteEnterTrigger>();

            // The field at x = 14 stands one unit inside the shute at x = 15. It pushes towards
            // -x, back into the arena, and since onlyClones is false it is not limited to clones.
            manager.GarbageForceField = ForceField("GarbageForceField", root, new Vector3(14f, 1.5f, 0f), new Vector3(-1f, 0f, 0f), false);

            manager.GarbageRobotSpawnLocations = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                // Four spawn points at x = 18 and height 3, with z = -3, -1, 1 and 3 (2 apart).
                manager.GarbageRobotSpawnLocations[i] = Kit.Point("GarbageRobotSpawn" + (i + 1), root, new Vector3(18f, 3f, -3f + 2f * i));
            }

            Transform room = Kit.Make("GarbageRoom", root, new Vector3(30f, -8f, 0f)).transform;
            Floor("Floor", room, Vector3.zero, new Vector3(24f, 1f, 12f));
            manager.GarbageDropPoints = new Transform[3];
            manager.DoorClosedDropPoints = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Each drop point has a door-closed twin in the same lane (z = -2, 0, 2). The twin
                // is 1 unit above the room floor instead of 4.
                manager.GarbageDropPoints[i] = Kit.Point("GarbageDropPoint" + (i + 1), room, new Vector3(-8f, 4f, -2f + 2f * i));
                manager.DoorClosedDropPoints[i] = Kit.Point("DoorClosedDropPoint" + (i + 1), room, new Vector3(-8f, 1f, -2f + 2f * i));
            }
            // The belts are rotated 90 degrees, so their 8-unit length runs along x. The first
            // covers room x -10 to -2 and the second -2 to 6, forming one line that ends short of
            // the disposal area at x = 10.
            manager.GarbageConveyorBelts = new ConveyorBelt[]
            {
                Conveyor("ConveyorBelt1", room, new Vector3(-6f, 0.5f, 0f)),
                Conveyor("ConveyorBelt2", room, new Vector3(2f, 0.5f, 0f))
            };

            // The sorters stand at z = +3 (weapons) and z = -3 (heads), either side of the joint
            // between the belts at x = -2. That is also where the sorter trigger sits, and the
            // trigger notifies both sorters.
            GarbageSorter weaponSorter = Sorter("WeaponSorter", room, new Vector3(-2f, 0f, 3f), 0f);
            weaponSorter.SortWeaponTypes = new List<WeaponType> { WeaponType.Sword, WeaponType.Bow };
            GarbageSorter headSorter = Sorter("HeadSorter", room, new Vector3(-2f, 0f, -3f), 180f);
            headSorter.SortBodyPartTypes = new List<MechBodyPartType> { MechBodyPartType.Head };
            GarbageSorterTrigger sorterTrigger = Box(Kit.Make("GarbageSorterTrigger", room, new Vector3(-2f, 1f, 0f)), new Vector3(2f, 2f, 3f), true)
                .gameObject.AddComponent<GarbageSorterTrigger>();
            sorterTrigger.SortersToNotify = new GarbageSorter[] { weaponSorter, headSorter };

            Box(Kit.Make("DisposalArea", room, new Vector3(10f, -1f, 0f)), new Vector3(4f, 4f, 6f), true).gameObject.AddComponent<DisposalArea>();
            return manager;
        }

        /// <summary>
        /// Creates a two-position mover whose start position is also its spawn position, so it
        /// begins at start. It has its own tween component and a move hash built from 2.
        /// </summary>
        static TwoPositionMover Mover(string name, Transform parent, Vector3 start, Vector3 end)
        {
            TwoPositionMover mover = Kit.Add<TwoPositionMover>(name, parent, start);
            mover.gameObject.AddComponent<ITweenMover>();
            mover.StartLocalPosition = start;
            mover.EndLocalPosition = end;
            mover.MoveHash = Kit.Hash(2f);
            return mover;
        }

        /// <summary>
        /// Builds a belt as a solid 3 by 0.5 by 8 floor whose top is at the belt origin. Above it
        /// sits a 1-unit-tall move trigger covering y 0 to 1, and a scrolling surface scrolls along
        /// its texture's second axis at 0.5.
        /// </summary>
        static ConveyorBelt Conveyor(string name, Transform parent, Vector3 localPosition)
        {
            ConveyorBelt belt = Kit.Add<ConveyorBelt>(name, parent, localPosition);
            belt.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            belt.MoveArea = Kit.Add<ConveyorMoveArea>("MoveArea", belt.transform, new Vector3(0f, 0.5f, 0f));
            belt.MoveArea.MoveSpeed = 2f;
            Floor("Floor", belt.transform, Vector3.zero, new Vector3(3f, 0.5f, 8f));
            Box(belt.MoveArea.gameObject, new Vector3(3f, 1f, 8f), true);
            ScrollMaterial scroll = Surface("Belt", belt.transform, Vector3.zero).gameObject.AddComponent<ScrollMaterial>();
            scroll.ScrollSpeed = new Vector2(0f, 0.5f);
            belt.ScrollMaterials = new ScrollMaterial[] { scroll };
            return belt;
        }

        /// <summary>
        /// The sorter is built facing half a turn away from its drop angle (dropRotationY + 180),
        /// while TargetDropRotationY holds the drop angle itself. For example, 0 gives a starting
        /// yaw of 180, and 180 gives a starting yaw of 360.
        /// </summary>
        static GarbageSorter Sorter(string name, Transform parent, Vector3 localPosition, float dropRotationY)
        {
            GarbageSorter sorter = Kit.Add<GarbageSorter>(name, parent, localPosition);
            sorter.transform.localEulerAngles = new Vector3(0f, dropRotationY + 180f, 0f);
            // Both sort lists start empty; the caller replaces the one that sorter uses.
            sorter.SortBodyPartTypes = new List<MechBodyPartType>();
            sorter.SortWeaponTypes = new List<WeaponType>();
            // The arm is 3 up and 2 forward of the sorter. Its grip point is 1 below the arm, and
            // the magnet effect is placed there.
            sorter.SortingArm = Kit.Point("SortingArm", sorter.transform, new Vector3(0f, 3f, 2f));
            sorter.SortingArmGripTarget = Kit.Point("GripTarget", sorter.SortingArm, new Vector3(0f, -1f, 0f));
            sorter.MagnetParticleSystem = Particles("MagnetVFX", sorter.SortingArmGripTarget, Vector3.zero);
            sorter.GarbageMoveSpeed = 5f;
            sorter.TargetDropRotationY = dropRotationY;
            sorter.RotationSpeed = 180f;
            return sorter;
        }

        /// <summary>
        /// Creates the cutscene manager, the construction push effect over the start area, and two
        /// cutscenes. One is the ghost win scene; the other is a garbage escape scene inside an
        /// escape area that also holds a floor, a barge and a trigger. Both cutscenes are built
        /// inactive.
        /// </summary>
        static void BuildCutscenes(Transform sceneRoot, Prefabs prefabs)
        {
            CutSceneManager manager = Kit.Add<CutSceneManager>("CutSceneManager", sceneRoot);
            Transform root = manager.transform;
            manager.GhostLowerForcefieldPrefab = prefabs.GhostLowerForcefield;
            // Placed at (-30,-19,-30), 1 unit above the start area's root. Emission is switched
            // off at build.
            manager.ConstructionPushVFX = Particles("ConstructionPushVFX", root, new Vector3(-30f, -19f, -30f));
            manager.ConstructionPushVFX.enableEmission = false;

            GhostWin1Cutscene ghostWin = Kit.Add<GhostWin1Cutscene>("GhostWin1Cutscene", root, new Vector3(70f, -10f, 0f));
            ghostWin.gameObject.AddComponent<Animator>();
            ghostWin.DelayBeforeSpeech = 1f;
            ghostWin.gameObject.SetActive(false);
            manager.GhostWinCutscene = ghostWin;

            // Past the garbage room: the barge that takes the escaped human to the city.
            GameObject escapeArea = Kit.Make("CityEscapeArea", root, new Vector3(50f, -10f, 0f));
            Floor("Floor", escapeArea.transform, Vector3.zero, new Vector3(20f, 1f, 12f));
            // The escape cutscene is linked both ways: the manager holds it, and it holds the
            // ghost win scene, which is still inactive at this point.
            GarbageEscapeCutscene escape = Kit.Add<GarbageEscapeCutscene>("GarbageEscapeCutscene", escapeArea.transform);
            escape.gameObject.AddComponent<Animator>();
            escape.InitialMoveTime = 1f;
            manager.GarbageEscapeCutScene = escape;
            escape.GhostWinScene = ghostWin;
            escape.PlayerFollowTarget = Kit.Point("PlayerFollowTarget", escape.transform, new Vector3(0f, 0f, 0f), 90f);
            escape.EscapeBargeTransform = Kit.Point("EscapeBarge", escape.transform, new Vector3(8f, -1f, 0f), 90f);
            Solid("Deck", escape.EscapeBargeTransform, Vector3.zero, 4, 1, 8, SteelGrey);
            Camera cutsceneCamera = Kit.Add<Camera>("CutSceneCamera", escape.transform, new Vector3(-4f, 3f, -6f));
            cutsceneCamera.transform.localEulerAngles = new Vector3(15f, 60f, 0f);
            // Only the camera component is disabled; its object stays active under the escape
            // area.
            cutsceneCamera.enabled = false;
            escape.CutSceneCamera = cutsceneCamera;
            // The trigger sits 6 units towards -x from the cutscene origin, and the barge 8 units
            // towards +x. The trigger is 8 deep along z, covering the width of the 12-deep floor
            // around z = 0.
            GarbageEscapeCutsceneTrigger trigger = Box(Kit.Make("GarbageEscapeCutsceneTrigger", escapeArea.transform, new Vector3(-6f, 1f, 0f)), new Vector3(2f, 3f, 8f), true)
                .gameObject.AddComponent<GarbageEscapeCutsceneTrigger>();
            trigger.CutScene = escape;
            // Deactivating the area also deactivates its floor, the barge, the camera and the
            // trigger.
            escapeArea.SetActive(false);
            manager.CityEscapeArea = escapeArea;
        }

        /// <summary>
        /// Builds a particle template under prefabs.Root, not in the scene. It carries
        /// DestroyAfterWait with a 2-second wait. Small and big landing effects are built
        /// identically here.
        /// </summary>
        static Transform LandingVFX(string name, Prefabs prefabs)
        {
            Transform vfx = Particles(name, prefabs.Root, Vector3.zero).transform;
            vfx.gameObject.AddComponent<DestroyAfterWait>().WaitTime = 2f;
            return vfx;
        }

        /// <summary>
        /// Creates the emperor arrival set: a spider waypoint, the landing effect templates, a
        /// battle cruiser high above the far end, and an inactive emperor box holding a rigged
        /// emperor. It then makes the emperor's speaker definition drive the emperor's face.
        /// </summary>
        static void BuildEmperorArrival(Transform sceneRoot, Prefabs prefabs)
        {
            EmperorArrivalManager manager = Kit.Add<EmperorArrivalManager>("EmperorArrivalManager", sceneRoot);
            Transform root = manager.transform;
            manager.SpiderMoveHash = Kit.Hash(4f);
            manager.SpiderMoveWayPoint = Kit.Point("SpiderMoveWayPoint", root, new Vector3(0f, 15f, 10f));
            manager.SmallLandingVFXPrefab = LandingVFX("SmallLandingVFX", prefabs);
            manager.BigLandingVFXPrefab = LandingVFX("BigLandingVFX", prefabs);

            GameObject cruiser = Kit.Make("BattleCruiser", root, new Vector3(0f, 45f, 60f));
            // 12 by 4 by 30 voxels of size 2, making the hull 24 by 8 by 60 units.
            Solid("Hull", cruiser.transform, Vector3.zero, 12, 4, 30, SteelGrey, 2f);
            manager.BattleCruiserHangarSpawnPoint = Kit.Point("HangarSpawnPoint", cruiser.transform, new Vector3(0f, -5f, -20f));
            manager.BattleCruiserGO = cruiser;

            // The emperor's box above the far stands; its animation events come to EmperorSection.
            GameObject section = Kit.Make("EmperorSection", root, new Vector3(0f, 8f, 22f));
            manager.EmperorSectionGO = section;
            manager.EmperorSectionAnimator = section.AddComponent<Animator>();
            section.AddComponent<EmperorSectionAnimationCallbacks>();
            Solid("Throne", section.transform, new Vector3(0f, -0.5f, 1f), 3, 1, 3, SteelGrey);
            EmperorHolder holder = Kit.Add<EmperorHolder>("EmperorHolder", section.transform);
            Transform emperor = Kit.Point("Emperor", holder.transform, Vector3.zero, 180f);
            holder.ChildTransform = emperor;
            // LegsCollider is an empty point at the emperor's origin. The same transform is also
            // handed to the model as FloorCollider.
            holder.LegsCollider = Kit.Point("LegsCollider", emperor, Vector3.zero);
            CharacterModel model = emperor.gameObject.AddComponent<CharacterModel>();
            manager.EmperorCharacterModel = model;
            Transform upper = Kit.Point("Upper", emperor, new Vector3(0f, 1.5f, 0f));
            Transform legs = Kit.Point("Legs", emperor, new Vector3(0f, 0.5f, 0f));
            model.UpperAnimator = upper.gameObject.AddComponent<Animator>();
            model.LegsAnimator = legs.gameObject.AddComponent<Animator>();
            // Torso and spine are the same Upper transform, placed 1.5 above the emperor's origin,
            // with the legs at 0.5.
            model.TorsoTransform = upper;
            model.SpineTransform = upper;
            model.LegsTransform = legs;
            model.FloorCollider = holder.LegsCollider;
            model.PatternColor = new Color(0.6f, 0.1f, 0.1f, 1f);
            // Voxels of 0.25 make the body 1.5 by 2 by 1 units and the legs 1.5 by 1 by 1 units.
            Solid("Body", upper, Vector3.zero, 6, 8, 4, new Color32(150, 30, 30, 255), 0.25f);
            Solid("Legs", legs, Vector3.zero, 6, 4, 4, new Color32(150, 30, 30, 255), 0.25f);
            ISpeechAnimator face = Kit.Add<ISpeechAnimator>("Face", upper, new Vector3(0f, 1.2f, 0f));
            // The section is deactivated after its parts are built. The face lookup below does not
            // depend on it being active.
            section.SetActive(false);

            // The emperor speaks through his face.
            SpeakerDefinition[] speakers = sceneRoot.GetComponentInChildren<SpeechAudioManager>(true).SpeakerDefinitions;
            // Setting a field on the returned element compiles only if SpeakerDefinition is a
            // reference type. So when no speaker matches SpeakerNames.Emperor, Array.Find returns
            // null and this line throws.
            System.Array.Find(speakers, speaker => speaker.SpeakerName == SpeakerNames.Emperor).SpeechAnimator = face;
        }

        static void BuildUpgradeStation(Transform sceneRoot, Transform uiRoot)
        {
            // It faces the room along x: the player it lets go faces it and is kicked back into the room along x, at its z
            // (UpgradeStation.ReleasePlayerAfterUpgrade). No spot of the room comes within its reach by the lift's ride.
            UpgradeStation station = Kit.Add<UpgradeStation>("UpgradeStation", sceneRoot, new Vector3(-4.5f, -20f, -35f));
            Transform root = station.transform;
            root.localEulerAngles = new Vector3(0f, 90f, 0f);
            station.PressETarget = Kit.Point("PressETarget", root, new Vector3(0f, 0f, 3f));
            // Activation reach is 2.5. The lift stop at (0,-20,-30) is about 5.2 from the
            // PressETarget (dx 1.5, dz 5).
            station.MaxActivationDistance = 2.5f;
            station.FacePlayerHash = Kit.Hash(0.5f);
            station.FaceForwardHash = Kit.Hash(0.5f);
            station.MoveToHandTime = 0.5f;
            station.CameraMoveTime_Grab = 1f;
            station.CameraMoveTime_Release = 0.5f;
            station.CameraMoveTime_ReleaseAfterUpgrade = 0.5f;
            station.CameraMoveTime_Clone = 1f;
            station.WaitBetweenGrabs = 1f;

            // The robot: its animator's events (ReparentPlayerCamera, ReleasePlayerAfterUpgrade, ...) come to UpgradeStation/Robot.
            GameObject robot = Kit.Make("Robot", root);
            station.RobotAnimator = robot.AddComponent<Animator>();
            robot.AddComponent<UpgradeRobotAnimator>().UpgradeStation = station;
            Solid("Base", robot.transform, new Vector3(0f, 0.5f, 0f), 4, 1, 4, SteelGrey, 0.5f);
            // The spine is a tweened child 2 up. It carries the yellow body and, 2 forward of it,
            // the hand that holds the player.
            station.RobotSpine = Kit.Add<ITweenMover>("Spine", robot.transform, new Vector3(0f, 2f, 0f));
            Solid("Body", station.RobotSpine.transform, Vector3.zero, 4, 6, 4, new Color32(200, 170, 40, 255), 0.5f);
            station.PlayerHandParent = Kit.Point("Hand", station.RobotSpine.transform, new Vector3(0f, 0f, 2f));
            // Both labels sit at the same spot 5 above the robot. Only the "available" label
            // starts active.
            station.UpgradeAvailableLabel = Kit.Make("UpgradeAvailableLabel", robot.transform, new Vector3(0f, 5f, 0f));
            station.UpgradeNotAvailableLabel = Kit.Make("UpgradeNotAvailableLabel", robot.transform, new Vector3(0f, 5f, 0f));
            station.UpgradeNotAvailableLabel.SetActive(false);
            station.UpgradeCamera = Kit.Point("UpgradeCamera", root, new Vector3(0f, 2.5f, 4f), 180f);

            // Requires an UpgradePressE child under the UI root that carries a
            // FollowWorldTransform component. Otherwise Find or GetComponent yields null and the
            // next access throws. The prompt is pointed at the robot.
            station.UpgradePressE = uiRoot.Find("UpgradePressE").gameObject;
            station.UpgradePressE.GetComponent<FollowWorldTransform>().Target = robot.transform;
        }

        /// <summary>
        /// Lays three ground arrows in a row leading east towards the garbage force field. They
        /// share one pair of materials, start in the active material, and the whole group starts
        /// hidden.
        /// </summary>
        static void BuildArenaArrows(Transform sceneRoot, GarbageManager garbage)
        {
            ArenaArrowManager manager = Kit.Add<ArenaArrowManager>("ArenaArrowManager", sceneRoot);
            GameObject arrows = Kit.Make("GarbageEscapeArrows", manager.transform);
            Material active = new Material(Shader.Find("Standard")) { name = "ArrowActive" };
            Material notActive = new Material(Shader.Find("Standard")) { name = "ArrowNotActive" };
            // This is a world position used as local x for the arrows. With the garbage manager at
            // the scene origin, the field's x of 14 puts the arrows at local x 4, 7 and 10, 3
            // apart, ending 4 short of the field.
            Vector3 shute = garbage.GarbageForceField.transform.position;
            for (int i = 0; i < 3; i++)
            {
                // y = 0.05 sets the arrows just above the arena floor, which is at y = 0.
                GroundArrow arrow = Kit.Add<GroundArrow>("GroundArrow" + (i + 1), arrows.transform, new Vector3(shute.x - 10f + 3f * i, 0.05f, 0f));
                // Turned 90 degrees so that each arrow's local z points along +x, towards the
                // shute.
                arrow.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
                // All three arrows share these two materials, so a change to either material shows
                // on every arrow.
                arrow.ActiveMaterial = active;
                arrow.NotActiveMaterial = notActive;
                arrow.ArrowRenderer = Surface("Arrow", arrow.transform, Vector3.zero);
                arrow.SetActiveMaterial(true);
            }
            arrows.SetActive(false);
            manager.GarbageEscapeArrows = arrows;
        }
    }
}
