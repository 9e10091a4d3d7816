// Game prefabs of hurdling, weightlifting, swimming, boxing, javelin, 100m sprint, pole vault (see GamePrefabs.cs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene {
}
