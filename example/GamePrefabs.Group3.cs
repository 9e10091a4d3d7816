// Game prefabs of high jump, tennis, triple jump, judo, trampoline, water polo, hammer throw (see GamePrefabs.cs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene {
    private static void SetupJudoGrid(PanelBase panel) {
    }
}
