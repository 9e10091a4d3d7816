// Game prefabs of badminton, golf, fencing, basketball, archery, canoeing, diving (see GamePrefabs.cs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene {
}
