using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveDataTests {
    [Fact]
    public void StoredModelLoadsBackIntoAFreshModel() {
        DataModel saved = new DataModel();
        saved.version = "1.2";
        saved.Profile = new ProfileModel { name = "Ann", level = 4, score = 1200, highScore = 900, fbID = "fb1", avatar = 3 };
        saved.Options = new OptionsModel { music = false, shadows = true, FBToken = "token" };
        saved.Games[5].highScore = 77;
        saved.Games[5].locked = false;
        saved.TotalChallenges = 2;
        saved.SentChallenges.Add(new ChallengeModel { id = "c1", challenger = true, score = 50, opponentName = "Bo", games = new List<int> { 1, 7, 9 } });
        saved.CompletedChallenges.Add(new ChallengeModel { id = "c2", opponentScore = 40 });
        saved.UnlockedAvatars.Add(6);
        saved.PendingAchievements.Add(11);

        DataModel loaded = new DataModel();
        loaded.LoadDataModel(saved.StoreDataModel());

        Assert.Equal("1.2", loaded.version);
        Assert.Equal("Ann", loaded.Profile.name);
        Assert.Equal(4, loaded.Profile.level);
        Assert.Equal(1200, loaded.Profile.score);
        Assert.Equal(900, loaded.Profile.highScore);
        Assert.Equal("fb1", loaded.Profile.fbID);
        Assert.Equal(3, loaded.Profile.avatar);
        Assert.False(loaded.Options.music);
        Assert.True(loaded.Options.shadows);
        Assert.Equal("token", loaded.Options.FBToken);
        Assert.Equal(28, loaded.Games.Count);
        Assert.Equal(77, loaded.Games[5].highScore);
        Assert.False(loaded.Games[5].locked);
        Assert.True(loaded.Games[4].locked);
        Assert.Equal(2, loaded.TotalChallenges);
        ChallengeModel sent = Assert.Single(loaded.SentChallenges);
        Assert.Equal("c1", sent.id);
        Assert.True(sent.challenger);
        Assert.Equal(50, sent.score);
        Assert.Equal("Bo", sent.opponentName);
        Assert.Equal(new List<int> { 1, 7, 9 }, sent.games);
        Assert.Empty(loaded.ReceivedChallenges);
        Assert.Equal(40, Assert.Single(loaded.CompletedChallenges).opponentScore);
        Assert.Equal(new List<int> { 6 }, loaded.UnlockedAvatars);
        Assert.Equal(new List<int> { 11 }, loaded.PendingAchievements);
    }

    [Fact]
    public void LoadingPartialJsonKeepsTheFieldsItLacks() {
        DataModel data = new DataModel();
        data.Profile = new ProfileModel { name = "Ann", level = 4 };
        data.TotalChallenges = 5;
        data.UnlockedAvatars.Add(1);
        data.Games[0].highScore = 30;

        data.LoadDataModel("{\"Profile\":{\"level\":7},\"UnlockedAvatars\":[2,3]}");

        Assert.Equal(7, data.Profile.level);
        Assert.Equal("Ann", data.Profile.name);
        Assert.Equal(5, data.TotalChallenges);
        Assert.Equal(new List<int> { 2, 3 }, data.UnlockedAvatars);
        Assert.Equal(28, data.Games.Count);
        Assert.Equal(30, data.Games[0].highScore);
    }
}
