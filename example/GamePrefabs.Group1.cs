// Game prefabs of beach volleyball, sailing, soccer, show jumping, rowing, cycling, gymnastics (see GamePrefabs.cs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene {
}
