using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Each test plays in folders of its own: the save file, and the Facebook and Play Games stand-ins'
/// files that every profile of the test shares.
/// </summary>
public abstract class SceneTest : IDisposable {
    // games that end by themselves in the stand-ins (see the README)
    protected static readonly int[] CompeteGames = { 0, 1, 5, 6, 8, 12, 15, 19, 23, 26 };

    private readonly string _folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameManager GM { get; private set; }

    // what the program wrote to the log since the last Start
    protected StringWriter Log { get; private set; }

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
        Log = new StringWriter();
        Console.SetError(Log);
        GM = GameScene.Load();
        Program.Run(6);
        return GM;
    }

    protected string DataFile(string player = "alice") {
        return Path.Combine(_folder, player, "Data");
    }

    protected string FacebookFile() {
        return Path.Combine(_folder, "facebook", "facebook.json");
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

    /// <summary>
    /// Chooses the games of the next compete run in the debug menu (opened unless it is open), in
    /// that order, and goes back to the main menu.
    /// </summary>
    protected void SelectCompeteGames(params int[] games) {
        if (!GM.UI.GetMenu<DebugMenu>().IsActive) {
            OpenDebugMenu();
        }
        foreach (int game in games) {
            Program.Click("DebugSelectButton._toggle", game);
        }
        Program.Click("DebugMenu.OnSelectCompeteGames", 0);
        Program.Click("DebugMenu.OnBack", 0);
        Program.Click("OptionsMenu.OnBack", 0);
        Program.Run(1);
    }

    /// <summary>
    /// Runs the compete mode that has started until its score screen, and answers the games it
    /// played, in their order.
    /// </summary>
    protected List<int> RunToCompeteScore() {
        var played = new List<int>();
        for (int second = 0; second < 600 && !GM.UI.GetHUD<CompeteScoreHUD>().IsActive; second++) {
            int game = GM.GetGames().IndexOf(GM.ActiveGame);
            if (game >= 0 && (played.Count == 0 || played[played.Count - 1] != game)) {
                played.Add(game);
            }
            Program.Run(1);
        }
        return played;
    }

    public void Dispose() {
        Engine.Reset();
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Directory.Delete(_folder, true);
    }
}
