using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test plays in folders of its own: the save file, and the Facebook and Play Games stand-ins'
/// files that every profile of the test shares.
/// </summary>
public abstract class SceneTest : IDisposable {
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameManager GM { get; private set; }

    /// <summary>
    /// Starts the program as the given player, with that player's save file, and lets the main
    /// menu's intro play.
    /// </summary>
    protected GameManager Start(string player = "alice") {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(_folder, player));
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_DIR", Path.Combine(_folder, "facebook"));
        Environment.SetEnvironmentVariable("GAME_FACEBOOK_USER", player);
        Environment.SetEnvironmentVariable("GAME_PLAYGAMES_DIR", Path.Combine(_folder, "playgames"));
        Environment.SetEnvironmentVariable("GAME_PLAYGAMES_USER", player);
        GM = GameScene.Load();
        Program.Run(6);
        return GM;
    }

    protected string DataFile(string player = "alice") {
        return Path.Combine(_folder, player, "Data");
    }

    protected DataModel DM {
        get { return DataManager.Instance._data; }
    }

    protected void OpenDebugMenu() {
        Program.Click("MainMenu.OnOpenOptions", 0);
        Program.Click("OptionsMenu.OnDebug", 0);
    }

    protected void StartTraining(int game) {
        Start();
        OpenDebugMenu();
        Program.Click("DebugMenu.OnUnlockAllGames", 0);
        Program.Click("DebugMenu.OnBack", 0);
        Program.Click("OptionsMenu.OnBack", 0);
        Program.Run(1);
        Program.Click("MainMenu.OnOpenTraining", 0);
        Program.Run(1);
        Program.Click("GameButton._button", game);
    }

    public void Dispose() {
        Engine.Reset();
        Directory.Delete(_folder, true);
    }
}
