using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The program as the start joins it: the scene of GameScene, driven through the commands a player
/// types.
/// </summary>
public class ProgramTests : SceneTest {
    // games that end by themselves in the stand-ins (see the README)
    private static readonly int[] CompeteGames = { 0, 1, 5, 6, 8, 12, 15, 19, 23, 26 };
    private const int Sailing = 1;

    [Fact]
    public void StartOpensTheMainMenuAndTheEncryptedSaveOfTheLeftAppComesBackOnTheNextStart() {
        Start();
        Assert.StartsWith("[MainMenu]", Program.Screen());
        Assert.DoesNotContain("Profile", File.ReadAllText(DataFile()));

        // the input ends: the user leaves the app, which saves
        Console.SetIn(new StringReader("wait 6\nclick MainMenu.OnOpenOptions\nclick OptionsMenu.OnDebug\nclick DebugMenu.OnUnlockAllGames\n"));
        Program.Main();
        Start();

        Assert.All(DM.Games, game => Assert.False(game.locked));
    }

    [Fact]
    public void OpeningAMenuFinishesTheOneBelowAndClosingItInitsThatOneAgain() {
        Start();
        Program.Click("MainMenu.OnOpenTraining", 0);
        Program.Run(1);
        Assert.False(GM.UI.GetMenu<MainMenu>().IsActive);
        Assert.True(GM.UI.GetMenu<TrainingMenu>().IsActive);

        Program.Click("TrainingMenu.OnBack", 0);
        Program.Run(1);
        Assert.False(GM.UI.GetMenu<TrainingMenu>().IsActive);
        Assert.True(GM.UI.GetMenu<MainMenu>().IsActive);
    }

    [Fact]
    public void ATrainingGameStartedFromTheTrainingMenuRunsToItsScoreScreen() {
        StartTraining(Sailing);
        Program.Run(25);
        Assert.Contains("[ScoreHUD]", Program.Screen());
        Assert.Equal((int)GM.GetGame(Sailing).GetScore(), DM.Profile.score); // registered as a whole number

        Program.Click("ScoreHUD.OnContinue", 0);
        Program.Run(1);
        Assert.True(GM.UI.GetMenu<TrainingMenu>().IsActive);
    }

    [Fact]
    public void AModalOpenedDuringAGamePausesItUntilTheLastModalCloses() {
        StartTraining(Sailing);
        Program.Run(8);
        GM.UI.OpenModal<AchievementsModal>();
        GM.UI.OpenModal<ConfirmationModal>();
        Assert.True(GM.PauseState.isPaused);
        Assert.Equal(0, Time.timeScale);

        GM.UI.CloseModal();
        Assert.True(GM.PauseState.isPaused);
        GM.UI.CloseModal();
        Assert.False(GM.PauseState.isPaused);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void CompeteModePlaysItsTenGamesAndRegistersTheTotalToProfileAndLeaderboard() {
        Start();
        OpenDebugMenu();
        foreach (int game in CompeteGames) {
            Program.Click("DebugSelectButton._toggle", game);
        }
        Program.Click("DebugMenu.OnSelectCompeteGames", 0);
        Program.Click("DebugMenu.OnBack", 0);
        Program.Click("OptionsMenu.OnBack", 0);
        Program.Run(1);

        Program.Click("MainMenu.OnPlayGauntlet", 0);
        for (int second = 0; second < 600 && !GM.UI.GetHUD<CompeteScoreHUD>().IsActive; second++) {
            Program.Run(1);
        }

        int total = GM.CompeteMode.GetScore();
        Assert.True(total > 0);
        Assert.Equal(total, DM.Profile.score);
        Assert.Equal(total, DM.Profile.highScore);
        Assert.All(CompeteGames, game => Assert.False(DM.Games[game].locked));
        GM.Leaderboards.LoadLeaderboard();
        Program.Run(0.1f);
        Assert.Equal(total.ToString("N0"), Assert.Single(GM.Leaderboards.GetWorldLeaderboard()).score);

        // a modal over a modal opens and closes while the first one stops the game's time
        Program.Click("CompeteScoreHUD.OnShare", 0);
        // signs in to Twitter
        Program.Click("ShareScoreModal.OnShareTwitter", 0);
        for (int i = 0; i < 2; i++) {
            Program.Click("ShareScoreModal.OnShareTwitter", 0);
            Program.Run(1);
            Program.Click("ComposerModal.OnClose", 0);
            Program.Run(1);
        }
        Program.Click("ShareScoreModal.OnClose", 0);
        Program.Run(1);
        Assert.False(GM.UI.GetModal<ShareScoreModal>().IsActive);
        Assert.False(GM.UI.GetModal<ComposerModal>().IsActive);
    }

    [Fact]
    public void BackClosesAMenuAndAtTheMainMenuAsksToQuitSavingFirst() {
        Start();
        Program.Click("MainMenu.OnOpenProfile", 0);
        // the menu takes input once its animation is over
        Program.Run(2);
        Back();
        Assert.True(GM.UI.GetMenu<MainMenu>().IsActive);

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

        GM.Profile.RegisterScore(100, 0, 3);
        Assert.Equal(2, GM.Profile.Level);
        // the scene unlocks the first special avatar at level 2
        Assert.Equal(6, Assert.Single(DM.UnlockedAvatars));
        // a score out of compete mode is no game's best
        Assert.Equal(0, DM.Games[3].highScore);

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
        Program.Click("AvatarMenu.OnChoose", 0);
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
        Program.Click("ConfirmationModal.No", 0);
        Program.Run(1);
        Assert.All(DM.Games, game => Assert.False(game.locked));

        Program.Click("OptionsMenu.OnReset", 0);
        Program.Click("ConfirmationModal.Yes", 0);
        Assert.All(DM.Games, game => Assert.True(game.locked));
    }

    private static void Back() {
        Engine.SetKey(KeyCode.Escape, true);
        Program.Run(0.1f);
        Engine.SetKey(KeyCode.Escape, false);
        Program.Run(1);
    }
}
