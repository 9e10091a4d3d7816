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
}
