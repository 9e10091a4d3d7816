/*
 * Drives the whole game scene through the calls a player's input would make. SceneTest's Start
 * loads the scene for one player and plays the intro. Program.Click presses a named button
 * handler, with an index (0 for a lone button, a game number for game buttons). Program.Run
 * advances simulated seconds, and Program.Screen renders the visible UI as text for the asserts.
 * All Starts in one test share that test's folders, so a later Start reads back what an earlier
 * run saved. The persistence tests therefore end a run with a save trigger before starting again:
 * the input ending, quitting, or an application pause.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The program as the start joins it: the scene of GameScene, driven through the commands a player
/// types.
/// </summary>
public class ProgramTests : SceneTest {
    /// <summary>
    /// The game the training tests play; it is also in CompeteGames, so the compete test can look
    /// up its medal.
    /// </summary>
    private const int Sailing = 1;

    [Fact]
    public void StartOpensTheMainMenuAndTheEncryptedSaveOfTheLeftAppComesBackOnTheNextStart() {
        // The save on disk is read as raw text, and the field name Profile must not appear in it,
        // as it would if the model were written readably.
        Start();
        Assert.StartsWith("[MainMenu]", Program.Screen());
        Assert.DoesNotContain("Profile", File.ReadAllText(DataFile()));

        // the input ends: the user leaves the app, which saves
        Console.SetIn(new StringReader("wait 6\nclick MainMenu.OnOpenOptions\nclick OptionsMenu.OnDebug\nclick DebugMenu.OnUnlockAllGames\n"));
        // Main runs on standard input; when the reader runs out the program exits as a leaving
        // user, and that exit writes the save the next Start loads.
        Program.Main();
        Start();

        // DM reads the model of the freshly loaded scene, so every game unlocked here means the
        // save written by Main was read back.
        Assert.All(DM.Games, game => Assert.False(game.locked));
    }

    [Fact]
    public void OpeningAMenuFinishesTheOneBelowAndClosingItInitsThatOneAgain() {
        Start();
        Program.Click("MainMenu.OnOpenTraining", 0);
        // Run(1) gives the menu transition a simulated second before IsActive is checked.
        Program.Run(1);
        Assert.False(GM.UI.GetMenu<MainMenu>().IsActive);
        Assert.True(GM.UI.GetMenu<TrainingMenu>().IsActive);

        // Back pops the training menu, and the main menu below is initialised again rather than
        // staying finished.
        Program.Click("TrainingMenu.OnBack", 0);
        Program.Run(1);
        Assert.False(GM.UI.GetMenu<TrainingMenu>().IsActive);
        Assert.True(GM.UI.GetMenu<MainMenu>().IsActive);
    }

    [Fact]
    public void ATrainingGameStartedFromTheTrainingMenuRunsToItsScoreScreen() {
        StartTraining(Sailing);
        // 25 simulated seconds are enough for this game to end and the score HUD to show.
        Program.Run(25);
        Assert.Contains("[ScoreHUD]", Program.Screen());
        Assert.Equal((int)GM.GetGame(Sailing).GetScore(), DM.Profile.score); // registered as a whole number

        // Continue on the score screen returns to the menu the game was started from.
        Program.Click("ScoreHUD.OnContinue", 0);
        Program.Run(1);
        Assert.True(GM.UI.GetMenu<TrainingMenu>().IsActive);
    }

    [Fact]
    public void ATrainingGamePausesResumesRetriesAndQuitsThroughThePauseModal() {
        StartTraining(Sailing);
        var game = (GameBase)GM.GetGame(Sailing);
        // Eight seconds in, the timer is running, so time left can be compared across pause and
        // unpause.
        Program.Run(8);
        Program.Click("PauseModal.OnPause", 0);
        // Time left is read right after pausing; two more seconds must not change it while
        // timeScale is 0.
        float left = game.GetTimeLeft();
        Program.Run(2);
        Assert.True(GM.PauseState.isPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(left, game.GetTimeLeft());

        Program.Click("PauseModal.OnUnPause", 0);
        Program.Run(2);
        Assert.False(GM.PauseState.isPaused);
        // After resuming, the timer runs again, so time left drops below the paused value.
        Assert.True(game.GetTimeLeft() < left);

        Program.Click("PauseModal.OnPause", 0);
        // Retry pressed while paused restarts the game with a fresh timer (more time than at the
        // pause) and ends the pause.
        Program.Click("PauseModal.OnRetry", 0);
        Program.Run(1);
        Assert.False(GM.PauseState.isPaused);
        Assert.True(game.GetTimeLeft() > left);

        Program.Click("PauseModal.OnPause", 0);
        // Quit from the pause leaves the game, ends the pause and puts timeScale back to 1 before
        // the training menu shows.
        Program.Click("PauseModal.OnQuit", 0);
        Program.Run(1);
        Assert.False(GM.PauseState.isPaused);
        Assert.Equal(1, Time.timeScale);
        Assert.True(GM.UI.GetMenu<TrainingMenu>().IsActive);
    }

    [Fact]
    public void CompeteModePlaysTheTenChosenGamesInOrderAndRegistersTheScoresSharedToFacebookAndTwitter() {
        Start();
        // The reverse of CompeteGames, so the order the run follows can only come from the clicks,
        // not from the list's own order.
        int[] order = CompeteGames.Reverse().ToArray();
        OpenDebugMenu();
        // none is refused; an eleventh is switched back off
        Program.Click("DebugMenu.OnSelectCompeteGames", 0);
        Assert.Contains("You need to select 10 games", Program.Screen());
        // Eleven clicks: the ten in reverse, then game 2; the run must still play exactly those
        // ten in clicked order.
        SelectCompeteGames(order.Append(2).ToArray());

        Program.Click("MainMenu.OnPlayGauntlet", 0);
        Assert.Equal(order, RunToCompeteScore());
        int total = GM.CompeteMode.GetScore();
        Assert.True(total > 0);
        // With a fresh profile the compete total becomes both the score and the high score.
        Assert.Equal(total, DM.Profile.score);
        Assert.Equal(total, DM.Profile.highScore);
        Assert.All(CompeteGames, game => Assert.False(DM.Games[game].locked));
        GM.Leaderboards.LoadLeaderboard();
        Program.Run(0.1f);
        // The world board holds only this player; N0 formats with group separators and no
        // decimals.
        Assert.Equal(total.ToString("N0"), Assert.Single(GM.Leaderboards.GetWorldLeaderboard()).score);

        // the first share to each signs in; the composer is a modal over a modal, and both close
        Program.Click("CompeteScoreHUD.OnShare", 0);
        Program.Click("ShareScoreModal.OnShareFacebook", 0);
        Program.Click("FacebookConnectModal.OnConnect", 0);
        Program.Run(1);
        // Twitter's first share signs in without any modal, so the loop below finds both providers
        // connected.
        Program.Click("ShareScoreModal.OnShareTwitter", 0);
        // Each share opens the composer over the share modal and its OnShare posts, so the two
        // Twitter rounds give the two log lines counted below.
        foreach (string provider in new[] { "Facebook", "Twitter", "Twitter" }) {
            Program.Click("ShareScoreModal.OnShare" + provider, 0);
            Program.Run(1);
            Program.Click("ComposerModal.OnShare", 0);
            Program.Run(1);
        }
        Program.Click("ShareScoreModal.OnClose", 0);
        Program.Run(1);
        Assert.False(GM.UI.GetModal<ShareScoreModal>().IsActive);
        Assert.False(GM.UI.GetModal<ComposerModal>().IsActive);
        // The Facebook file records the post with this player's Facebook id as its sender.
        Assert.Contains("\"from\": \"" + DM.Profile.fbID, File.ReadAllText(FacebookFile()));
        Assert.Equal(2, Regex.Matches(Log.ToString(), "Twitter: @").Count);

        // each game's best score is its medal
        Program.Click("CompeteScoreHUD.OnContinue", 0);
        Program.Run(2);
        Program.Click("MainMenu.OnOpenProfile", 0);
        Program.Run(2);
        Program.Click("ProfileMenu.OnOpenMedals", 0);
        Program.Run(1);
        // The medals screen lists a game's name and, on the next indented line, its best score;
        // game 1 was in the run, so it has one.
        Assert.Contains(GM.GetGame(Sailing).GetName() + "\n  " + DM.Games[Sailing].highScore.ToString("N0"), Program.Screen());
    }

    [Fact]
    public void BackClosesAMenuAndAtTheMainMenuAsksToQuitSavingFirst() {
        Start();
        Program.Click("MainMenu.OnOpenProfile", 0);
        // the menu takes input once its animation is over
        Program.Run(2);
        // Back is a tap of Escape; from the profile menu it returns to the main menu.
        Back();
        Assert.True(GM.UI.GetMenu<MainMenu>().IsActive);

        // The name is changed in memory only, so it reaches the next Start only if quitting saves
        // first.
        DM.Profile.name = "zoe";
        Back();
        Assert.Contains("Quit game?", Program.Screen());
        Program.Click("ConfirmationModal.Yes", 0);
        Assert.True(Engine.QuitRequested);

        Start();
        Assert.Equal("zoe", DM.Profile.name);
    }

    [Fact]
    public void TheProfileGainsOneLevelPerScoreAndUnlocksTheAvatarOfThatLevel() {
        Start();
        // past two level thresholds at once
        GM.Profile.RegisterScore(20000, 0, 3);
        Assert.Equal(1, GM.Profile.Level);
        Assert.Empty(DM.UnlockedAvatars);

        // A score of 100 is enough for the next level because the earlier score already passed its
        // threshold.
        GM.Profile.RegisterScore(100, 0, 3);
        Assert.Equal(2, GM.Profile.Level);
        // the scene unlocks the first special avatar at level 2
        Assert.Equal(6, Assert.Single(DM.UnlockedAvatars));
        // a score out of compete mode is no game's best
        Assert.Equal(0, DM.Games[3].highScore);

        // The unlocked avatar is offered in a modal; yes makes it the profile's avatar.
        GM.Avatar.ShowUnlockedAvatar();
        Program.Click("AvatarUnlockModal.Yes", 0);
        Assert.Equal(6, GM.Profile.Avatar);
    }

    [Fact]
    public void AnAvatarChosenByItsButtonIsTheProfilesAfterTheSaveIsReadBackButALockedOneCannotBeChosen() {
        Start();
        Program.Click("MainMenu.OnOpenProfile", 0);
        Program.Run(2);
        Program.Click("ProfileMenu.OnCostumize", 0);
        Program.Run(2);
        Program.Click("AvatarMenu.Avatar3", 0);
        // special avatar 7 is not unlocked
        Program.Click("AvatarMenu.Avatar7", 0);
        // Choose applies avatar 3, the last one that could be selected, because clicking the
        // locked 7 does not replace it.
        Program.Click("AvatarMenu.OnChoose", 0);
        // Pausing the application saves, so the next Start reads avatar 3 back from the file.
        Engine.ApplicationPause(true);

        Start();
        Assert.Equal(3, GM.Profile.Avatar);
    }

    [Fact]
    public void ResettingTheProgressAsksAndOnlyYesClearsIt() {
        Start();
        OpenDebugMenu();
        Program.Click("DebugMenu.OnUnlockAllGames", 0);
        Program.Click("DebugMenu.OnBack", 0);
        Program.Click("OptionsMenu.OnReset", 0);
        Assert.Contains("reset your progress?", Program.Screen());
        // No closes the dialog and leaves every game unlocked.
        Program.Click("ConfirmationModal.No", 0);
        Program.Run(1);
        Assert.All(DM.Games, game => Assert.False(game.locked));

        Program.Click("OptionsMenu.OnReset", 0);
        // Yes resets at once: every game is locked again without running the scene further.
        Program.Click("ConfirmationModal.Yes", 0);
        Assert.All(DM.Games, game => Assert.True(game.locked));
    }

    [Fact]
    public void TheOptionsTogglesAreSavedAndShownOnTheNextStart() {
        Start();
        Program.Click("MainMenu.OnOpenOptions", 0);
        // Music and sound effects start on and shadows off, going by the asserts after the
        // restart; one click flips each.
        foreach (string toggle in new[] { "_musicToggle", "_sfxToggle", "_shadowsToggle" }) {
            Program.Click("OptionsMenu." + toggle, 0);
        }
        Engine.ApplicationPause(true);

        Start();
        Assert.False(DM.Options.music);
        Assert.False(DM.Options.sfx);
        Assert.True(DM.Options.shadows);
        // One more click turning music back on shows the restarted menu holds the saved state.
        Program.Click("MainMenu.OnOpenOptions", 0);
        Program.Click("OptionsMenu._musicToggle", 0);
        Assert.True(DM.Options.music);
    }

    private static void Back() {
        // Escape is held for a tenth of a second so an update sees it down, then released, and the
        // UI gets a second to react.
        Engine.SetKey(KeyCode.Escape, true);
        Program.Run(0.1f);
        Engine.SetKey(KeyCode.Escape, false);
        Program.Run(1);
    }
}
