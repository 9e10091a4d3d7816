// The game prefabs and environments of the scene: what each game's code indexes, instantiates, casts
// or looks up by tag, set by hand on top of the deserializer's blank references.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene {
    private static GameObject Environment(Enviroments environment) {
        var env = Prefab(environment.ToString());
        switch (environment) {
            case Enviroments.Beach:
                Tagged<Transform>(env, "SprintTrack");
                break;
            case Enviroments.Soccer:
                Tagged<SkinnedMeshRenderer>(env, "SoccerNetMesh");
                break;
            case Enviroments.IndoorArena:
                Tagged<SkinnedMeshRenderer>(env, "TrampolineMesh");
                break;
            case Enviroments.Basketball:
                Tagged<Animator>(env, "BasketballEnvironment");
                break;
            case Enviroments.SwimmingPool:
                Tagged<Transform>(env, "SwimmingRope");
                break;
        }
        return env;
    }

    private static T Tagged<T>(GameObject parent, string tag) where T : Component {
        var item = Item<T>(parent.transform, tag);
        item.gameObject.tag = tag;
        return item;
    }

    /// <summary>
    /// What each game's prefab holds beyond the blank references: SetupGame(TheGame game), where
    /// the game needs it.
    /// </summary>
    private static void Setup(GameBase game) {
        var setup = typeof(GameScene).GetMethod("SetupGame", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { game.GetType() }, null);
        if (setup != null) {
            setup.Invoke(null, new object[] { game });
        }
    }

    private static void SetupGame(BeachVolleyball2 game) {
        // front player, back player, front opponent, back opponent; the front player is the
        // player's own model (slot 0 keeps the player's avatar)
        var players = Items<BeachVolleyballPlayerModel>(game.transform, "Volleyballer", 4);
        Set(game, "_avatars", players);
        Set(game, "_model", players[0]);
    }

    private static void SetupGame(Sailing game) {
        var boat = Get<PlayerModelPhysics>(game, "_boatPhysics").gameObject;
        boat.name = "BoatPlayerModel"; // the finish line and the buoys know the boat by this name
        Floating(boat, 100, new Vector3(1.5f, 1, 3));
        boat.AddComponent<ConstantForce>();
        boat.AddComponent<ColliderCollision>();
        Get<AvatarController>(game, "_boatAvatar").gameObject.AddComponent<Animator>();
        // the course runs 100 m along +z: three gates 10 m wide on the way, the finish line across
        var buoys = Items<PoleTrigger>(game.transform, "Buoy", 3);
        for (int i = 0; i < buoys.Length; i++) {
            Box(buoys[i], new Vector3(0, 0, 25 * (i + 1)), new Vector3(40, 10, 1), true);
            Box(Get<PoleOnCollision>(buoys[i], "_pole01"), new Vector3(-5, 0, 0), new Vector3(0.5f, 3, 0.5f), false);
            Box(Get<PoleOnCollision>(buoys[i], "_pole02"), new Vector3(5, 0, 0), new Vector3(0.5f, 3, 0.5f), false);
        }
        Set(game, "_buoys", buoys);
        Box(Get<ColliderTrigger>(game, "_finishCollider"), new Vector3(0, 0, 100), new Vector3(400, 10, 1), true);
    }

    // a boat's body: no gravity (it floats), the water's drag, and its hull's box
    private static void Floating(GameObject boat, float mass, Vector3 size) {
        var body = boat.GetComponent<Rigidbody>() ?? boat.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.mass = mass;
        body.drag = 1;
        boat.AddComponent<BoxCollider>().size = size;
    }

    // a box collider on the item's object, put at that local position
    private static void Box(Component item, Vector3 position, Vector3 size, bool trigger) {
        item.transform.localPosition = position;
        var box = item.gameObject.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
    }

    private static void SetupGame(ShowJumping game) {
        // five fences 10 m apart, each after four gallop strides to tap; the horse runs 4.7 m/s
        // from x 0 and the round ends past the last fence
        var fences = new[] { 10f, 20f, 30f, 40f, 50f };
        var ui = Get<Canvas>(game, "_showJumpUI").transform; // the course's world-space canvas
        Set(game, "_swipeIcons", Markers(ui, "SwipeIcon", fences));
        Set(game, "_tapIcons", Markers(ui, "TapIcon", fences.SelectMany(x => new[] { x - 8, x - 6, x - 4, x - 2 }).ToArray()));
        Set(game, "_tapObjects", Items<Tap>(ui, "Tap", fences.Length * 4));
        Set(game, "_swipeObjects", Items<ShowJumpingSwipe>(ui, "Swipe", fences.Length));
        Set(game, "_barRigidbodies", Items<Rigidbody>(game.transform, "Bar", fences.Length));
        Get<Transform>(game, "_endCircuit").localPosition = new Vector3(55, 0, 0); // the finish, past the last fence
        Get<HorseAnimatorController>(game, "_horseAnimator").gameObject.AddComponent<Animator>();
    }

    private static RectTransform[] Markers(Transform parent, string name, float[] xs) {
        var markers = Items<RectTransform>(parent, name, xs.Length);
        for (int i = 0; i < xs.Length; i++) {
            markers[i].localPosition = new Vector3(xs[i], 0, 0);
        }
        return markers;
    }

    private static void SetupGame(Rowing game) {
        var player = Get<RowingCanoe>(game, "_playerCanoe");
        // the player rows in front: the game gives an avatar only to the back seat
        Set(game, "_model", Get<PlayerModel>(player, "_frontRower"));
        var opponents = Items<RowingCanoe>(game.transform, "OpponentCanoe", 4); // four race times, two avatars each
        foreach (var canoe in opponents.Append(player)) {
            Set(canoe, "_movementDirection", Vector3.left); // the course runs toward -x
        }
        Set(game, "_opponentCanoes", opponents);
        // 100 m: with no strokes the canoe still finishes by the 15 s timeout
        Get<Transform>(game, "_finishPoint").localPosition = new Vector3(-100, 0, 0);
    }

    private static void SetupGame(Cycling game) {
        // three lanes of the track, a metre apart, each the spline's default curve (4 points)
        var lanes = Items<BezierSpline2>(game.transform, "Lane", 3);
        for (int i = 0; i < lanes.Length; i++) {
            lanes[i].Reset();
            lanes[i].transform.localPosition = new Vector3(0, 0, i);
        }
        Set(game, "_curves", lanes);
        // riders are told apart by name; a rider named "Model" is the player
        Set(game, "_model", Rider(game.transform, "Model"));
        Set(game, "_opponentsCycling", Enumerable.Range(0, 5).Select(i => Rider(game.transform, "Opponent" + i)).ToArray());
    }

    private static PlayerModelCycling Rider(Transform parent, string name) {
        var rider = Prefab(name, typeof(PlayerModelCycling), typeof(SplineWalker), typeof(OpponentCollision));
        rider.transform.SetParent(parent, false);
        Get<BikeController>(rider.GetComponent<PlayerModelCycling>(), "_bike").gameObject.AddComponent<Animator>();
        return rider.GetComponent<PlayerModelCycling>();
    }

    private static void SetupGame(GymnasticVault game) {
        Get<Transform>(game, "_enterJumpstateTrigger").localPosition = new Vector3(25, 0, 0); // run-up length
    }

    private static void SetupGame(Hurdling game) {
        // the runners: kinematic bodies with a trigger handler, named apart (finishers are keyed by
        // name), each in its own lane 1.22 m wide, the player's first
        var player = Hurdler(game.transform, "Player", 0);
        Set(game, "_model", player);
        var opponents = Enumerable.Range(0, 4).Select(i => Hurdler(game.transform, "Opponent" + i, i + 1)).ToArray();
        for (int i = 0; i < opponents.Length; i++) {
            // an opponent's trigger id is its lane, its index in _opponents
            opponents[i].GetComponent<HurdlingTriggerHandler>().id = i;
        }
        Set(game, "_opponents", opponents);
        // the camera follows the player's runner
        var follow = Get<CameraModel>(game, "_cameraModel").gameObject.AddComponent<FollowObject>();
        Set(follow, "_objectToFollow", player.transform);
        // 110 m hurdles: ten hurdles from 13.72 m, 9.14 m apart, in the runners' parent space
        Get<Transform>(game, "_goal").localPosition = new Vector3(110, 0, 0);
        Func<int, Vector3> hurdleAt = i => new Vector3(13.72f + 9.14f * i, 0, 0);
        var hurdles = Items<HurdleDropper>(game.transform, "Hurdle", 10);
        for (int i = 0; i < hurdles.Length; i++) {
            hurdles[i].transform.localPosition = hurdleAt(i);
            // a runner who is not in the air meets the hurdle's trigger (1.07 m high, 0.1 m deep)
            var box = Get<BoxCollider>(hurdles[i], "_collider");
            box.isTrigger = true;
            box.center = new Vector3(0, 0.535f, 0);
            box.size = new Vector3(0.1f, 1.07f, 1);
        }
        Set(game, "_playerHurdles", hurdles);
        // each opponent's lane: its hurdles' triggers, which the code moves 40 to 65 units before
        // the hurdle (slower to faster runner); at 5 cm a unit along the track, the slowest runner
        // (8.9 m/s) takes off half its jump (0.45 s) before the hurdle
        Set(game, "_hurdlesParents", Enumerable.Range(1, 4).Select(lane => {
            var parent = Item<Transform>(game.transform, "Lane" + lane);
            parent.localPosition = new Vector3(0, 0, 1.22f * lane);
            var triggers = Items<BoxCollider>(parent, "Hurdle", 10);
            for (int i = 0; i < triggers.Length; i++) {
                triggers[i].transform.localPosition = hurdleAt(i);
                triggers[i].transform.localScale = new Vector3(0.05f, 1, 1);
                triggers[i].isTrigger = true;
            }
            return parent;
        }).ToArray());
        // the runners are at full speed from the start
        Set(game, "_opponentAcceleration", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
    }

    private static PlayerModelHurdling Hurdler(Transform parent, string name, int lane) {
        var runner = Prefab(name, typeof(Rigidbody), typeof(BoxCollider), typeof(HurdlingTriggerHandler), typeof(PlayerModelHurdling));
        runner.transform.SetParent(parent, false);
        runner.transform.localPosition = new Vector3(0, 0, 1.22f * lane);
        runner.GetComponent<Rigidbody>().isKinematic = true;
        // a runner's body, 0.3 m deep
        var body = runner.GetComponent<BoxCollider>();
        body.center = new Vector3(0, 0.9f, 0);
        body.size = new Vector3(0.3f, 1.8f, 0.3f);
        return runner.GetComponent<PlayerModelHurdling>();
    }

    private static void SetupGame(Swimming game) {
        // the swimmers, named with "Model" / "Opponent" (the triggers and events tell them apart by name)
        Set(game, "_model", Swimmer(game.transform, "Model"));
        Set(game, "_opponentModels", Enumerable.Range(0, 4).Select(i => Swimmer(game.transform, "Opponent" + i)).ToArray());
    }

    private static PlayerModelSwimming Swimmer(Transform parent, string name) {
        var swimmer = Item<PlayerModelSwimming>(parent, name);
        // the splash follows the swimmer's avatar
        Get<ParticleSystem>(swimmer, "_splashParticles").gameObject.AddComponent<FollowObject>();
        return swimmer;
    }

    private static void SetupGame(Boxing game) {
        // player's and opponent's head gear, tinted through their renderers' material
        Set(game, "_headGear", Items<MeshRenderer>(game.transform, "HeadGear", 2).Select(gear => gear.transform).ToArray());
    }

    private static void SetupGame(Javelin game) {
        // the spear flies as a rigid body and reports its landing to the game
        var spear = Get<JavelinSpear>(game, "_spear");
        spear.gameObject.AddComponent<Rigidbody>().useGravity = false; // held until thrown
        Set(spear, "_javelinGame", game);
        // a 30 m run-up (the run ends when the thrower passes this z)
        Get<Transform>(game, "_stopRunTriggerPoint").localPosition = new Vector3(0, 0, 30);
    }

    private static void SetupGame(Sprint100m game) {
        // the runners: the player and the four opponents GetAvatars(4) dresses, named apart (finishers are keyed by name)
        Set(game, "_model", Item<PlayerModelSprint100m>(game.transform, "Player"));
        Set(game, "_opponentModels", Items<PlayerModelSprint100m>(game.transform, "Opponent", 4));
        // 100 m from the start line, in the runners' parent space
        Get<Transform>(game, "_goal").localPosition = new Vector3(100, 0, 0);
        // the opponents are at full speed from the start; past the line, a runner slows to a stop
        // over 1 s
        Set(game, "_opponentAcceleration", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
        Set(game, "_deceleration", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0)));
    }

    private static void SetupGame(PoleVault game) {
        // the pole is animated and rides with the vaulter; the bar falls as a rigid body
        var pole = Get<PoleVaultPole>(game, "_pole");
        pole.gameObject.AddComponent<Animator>();
        Set(pole, "_model", Get<PlayerModel>(game, "_model").transform);
        Get<JumpingBar>(game, "_bar").gameObject.AddComponent<Rigidbody>().isKinematic = true; // on its stands until it falls
        // a 30 m run-up towards negative z (the run ends when the vaulter passes this z)
        Get<Transform>(game, "_startPlantTrigger").localPosition = new Vector3(0, 0, -30);
        // the end camera move: one cubic curve (four points)
        Set(game, "_cameraPath", Items<Transform>(game.transform, "CameraPath", 4));
    }

    private static void SetupGame(HighJump game) {
        // the run bends from the start (x 0, z 0) past (-2, 20), where the take-off comes, towards
        // (-4, 27.5) at the bar: about 2 s of running at 7.5..16 per second
        Set(game, "_runWaypoints", new[] { new Vector3(-4, 0, 27.5f), new Vector3(-2, 0, 20) });
        Get<JumpingBar>(game, "_jumpingBar").gameObject.AddComponent<Rigidbody>().isKinematic = true;
        // one cubic curve for the end camera move (point 0 is the camera's own pose)
        Set(game, "_cameraPath", Items<Transform>(game.transform, "CameraPath", 4));
    }

    private static void SetupGame(Tennis game) {
        Set(game, "_rackets", Items<Transform>(game.transform, "Racket", 2));
    }

    private static void SetupGame(TripleJump game) {
        // the take-off board: a run-up of about 2..4 s at 7.5..16 per second
        Get<Transform>(game, "_startLine").localPosition = new Vector3(30, 0, 0);
    }

    private static void SetupGame(Trampoline game) {
        // the avatar hangs under the bouncing, flipping father; a jump tops out 8 above the bed
        Get<PlayerModel>(game, "_model").transform.SetParent(Get<Transform>(game, "_modelFather"), false);
        Get<Transform>(game, "_endJumpPosition").localPosition = new Vector3(0, 8, 0);
    }

    private static void SetupJudoGrid(PanelBase panel) {
        var hud = panel as JudoGridHUD;
        if (hud == null) {
            return;
        }
        // the grid and, on it, the nine dots and their hit areas (drawn on top) report pointer
        // events; Judo finds them by tag and reads a dot's index 0..8 (row by row) from its name
        var grid = Get<Image>(hud, "_judoGrid");
        JudoTagged(grid, "JudoGrid");
        var dots = Items<Image>(grid.transform, "", 9);
        Set(hud, "_gridPointsList", dots);
        Set(hud, "_highligthDotList", Items<Image>(grid.transform, "Highlight", 9));
        // an arrow per line of the four shapes Judo draws, named by the two dots it joins
        Set(hud, "_arrowList", "04 45 58 78 38 13 15 23 34 68 01 14 47".Split(' ')
            .Select(name => Item<Image>(grid.transform, name)).ToArray());
        var colliders = Items<Image>(grid.transform, "", 9);
        Set(hud, "_gridCollidersList", colliders);
        foreach (var dot in dots) {
            JudoTagged(dot, "JudoGridButtons");
        }
        foreach (var collider in colliders) {
            JudoTagged(collider, "JudoGridColliders");
        }
    }

    private static void JudoTagged(Image image, string tag) {
        image.gameObject.AddComponent<JudoGridHandler>();
        image.gameObject.tag = tag;
    }

    private static void SetupGame(Badminton game) {
        // the shuttle flies between the smash points, 12 m apart at 1 m height (apart, or the flight
        // time is 0, its height NaN, and the last rally never lands)
        Get<Transform>(game, "_opponentSmashPoint").localPosition = new Vector3(0, 1, 6);
        Get<Transform>(game, "_modelSmashPoint").localPosition = new Vector3(0, 1, -6);
    }

    private static void SetupGame(Golf game) {
        Get<Rigidbody>(game, "_ballRb").gameObject.AddComponent<TrailRenderer>();
        Get<Rigidbody>(game, "_ballRb").isKinematic = true; // the shot's path moves it
        // the tee, where InitMemberVariables puts the ball; every shot flies along +x
        Get<Transform>(game, "_ballStartPosition").localPosition = new Vector3(61.9888f, 14.9697f, -10.1444f);
        // landing point, roll, hole (named GoldPath2, which plays the hole's sound)
        Set(game, "_goldPath", Waypoints(game, "GoldPath", new Vector3(190, 10, -10), new Vector3(200, 10, -10), new Vector3(204, 10, -10)));
        Set(game, "_silverPath01", Waypoints(game, "SilverPath1_", new Vector3(180, 10, -20), new Vector3(188, 10, -18)));
        Set(game, "_silverPath02", Waypoints(game, "SilverPath2_", new Vector3(185, 10, 0), new Vector3(192, 10, -4)));
        Set(game, "_silverPath03", Waypoints(game, "SilverPath3_", new Vector3(210, 10, -12), new Vector3(214, 10, -11)));
        // short, into the water
        Set(game, "_bronzePath", Waypoints(game, "BronzePath", new Vector3(140, 5, -30), new Vector3(142, 4, -31)));
    }

    private static void SetupGame(Fencing game) {
        // [0] the player's, [1] the opponent's
        Set(game, "_headGear", Items<Transform>(game.transform, "Helmet", 2));
        Set(game, "_handGear", Items<Transform>(game.transform, "Sword", 2));
    }

    private static void SetupGame(Basketball game) {
        Get<Transform>(game, "_basketTransform").localPosition = new Vector3(0, 3.05f, 7.5f);
        // spots 0..4, 6 to 7.5 m from the hoop on the floor (the spot picker needs two or more)
        Set(game, "_spawnLocations", Waypoints(game, "Spot", new Vector3(0, 0, 0), new Vector3(-5, 0, 2.5f),
            new Vector3(5, 0, 2.5f), new Vector3(-6, 0, 6), new Vector3(6, 0, 6)));
    }

    private static void SetupGame(Archery game) {
        // the bow's mesh, whose blend shape draws the string
        Item<SkinnedMeshRenderer>(Get<Transform>(game, "_bow"), "BowMesh");
        // the target face, 1.22 m across, 70 m ahead on the board layer (9) that the shot's ray hits
        var board = Get<Transform>(game, "_board");
        Box(board, new Vector3(0, 1.3f, 70), new Vector3(1.22f, 1.22f, 0.1f), false);
        board.gameObject.layer = 9;
        // its ten rings, largest first: 1 point for the outer ring up to 10 for the centre
        var circle = typeof(Archery).GetNestedType("BoardCircle", BindingFlags.NonPublic);
        var circles = Array.CreateInstance(circle, 10);
        for (int i = 0; i < 10; i++) {
            circles.SetValue(Activator.CreateInstance(circle, (float)(i + 1), 0.61f - 0.061f * i), i);
        }
        Set(game, "_boardCircles", circles);
    }

    private static void SetupGame(Canoeing game) {
        // the canoe: a body that the water's constant force and the paddles push
        var canoe = Prefab("Canoe", typeof(Rigidbody), typeof(ConstantForce), typeof(PlayerModelPhysics));
        canoe.transform.SetParent(game.transform, false);
        Floating(canoe, 10, new Vector3(1, 1, 4));
        Set(game, "_model", canoe.GetComponent<PlayerModelPhysics>());
        // the goal: a line across the river 100 m down the course (+z)
        Box(Get<ColliderTrigger>(game, "_goal"), new Vector3(0, 0, 100), new Vector3(400, 10, 1), true);
    }

    // children of the game named name0, name1, ... at these local positions
    private static Transform[] Waypoints(GameBase game, string name, params Vector3[] positions) {
        var points = Items<Transform>(game.transform, name, positions.Length);
        for (int i = 0; i < positions.Length; i++) {
            points[i].localPosition = positions[i];
        }
        return points;
    }
}
