/*
 * Drives the scene's HUDs, toast and texture downloader directly, as the games do, after the
 * Start() each test calls first. Time passes only through Program.Run, and private state is read
 * and written by field name through GameScene.Get and GameScene.Set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The HUDs, the toast and the picture downloader of the scene, used as the games and menus use
/// them.
/// </summary>
public class MenusAndHudsTests : SceneTest {
    [Fact]
    public void TheCrosshairShownAtTheScreenCentreIsReportedThere() {
        Start();
        var crosshair = GM.UI.GetHUD<CrosshairHUD>();
        crosshair.Init();
        crosshair.Show();
        // The expected point is half the screen's width and height, for example (960, 540) on a
        // 1920 by 1080 screen, the centre the other tests touch.
        Assert.Equal(new Vector2(Screen.width / 2, Screen.height / 2), crosshair.GetScreenPosition());
    }

    [Fact]
    public void APowerBarLockedAgainStaysLocked() {
        Start();
        var powerBar = GM.UI.GetHUD<PowerBarHUD>();
        powerBar.Show();
        powerBar.Lock(true);
        Program.Run(1.5f);
        // This second Lock(true) reaches a bar that has been locked for 1.5 s; the assertions
        // check that it stays locked and that the lock's scale is still one.
        powerBar.Lock(true);
        Program.Run(1);
        Assert.True(powerBar.Locked);
        Assert.Equal(Vector3.one, GameScene.Get<RectTransform>(powerBar, "_lock").localScale);
    }

    [Fact]
    public void AResultShownWhileTheLastOneFadesOutStaysOnScreen() {
        Start();
        var results = GM.UI.GetHUD<ResultTextHUD>();
        results.Init();
        results.ShowResult(ResultTextHUD.Result.Good);
        // The Good result runs until isRunning turns false, and only then is Perfect shown.
        // Indexing _textImages by the enum's int value assumes the array follows Result's order.
        while (results.isRunning) {
            Program.Run(0.1f);
        }
        results.ShowResult(ResultTextHUD.Result.Perfect);
        Program.Run(0.7f);
        Assert.True(results.IsActive);
        Assert.Equal(1, GameScene.Get<Image[]>(results, "_textImages")[(int)ResultTextHUD.Result.Perfect].color.a);
    }

    [Fact]
    public void QueuedGesturesSkipThoseWithoutAPromptAndStopAfterTheLast() {
        Start();
        var queue = Engine.Build("QueuedGesturesHUD", typeof(RectTransform), typeof(QueuedGesturesHUD)).GetComponent<QueuedGesturesHUD>();
        var prompts = new GameObject[8];
        for (int i = 0; i < prompts.Length; i++) {
            prompts[i] = Engine.BuildPrefab("Gesture" + i, typeof(RectTransform), typeof(Image), typeof(GestureAnimationHUD));
        }
        GameScene.Set(queue, "_gestures", prompts);

        // a tap has no prompt
        queue.Initialize(new[] { Gesture.Tap, Gesture.SwipeUp }, 3);
        // Of Tap and SwipeUp only the swipe gets a prompt, so the list holds exactly one, parented
        // under the queue.
        var prompt = Assert.Single(GameScene.Get<List<GestureAnimationHUD>>(queue, "_gesturesList"));
        Assert.Same(queue.transform, prompt.transform.parent);
        queue.Show();
        queue.HideCurrentGesture();
        // The second call comes after the only prompt is already hidden; it must return without
        // throwing, and the arrow stays disabled.
        queue.HideCurrentGesture();
        Assert.False(GameScene.Get<Image>(prompt, "_arrowimage").enabled);
    }

    [Fact]
    public void AToastClickedOrReplacedWhileItWaitsToSlideOutLeavesTheNextOneItsTime() {
        Start();
        Toast toast = GM.UI.Toast;
        var position = toast.GetComponent<RectTransform>();
        var message = GameScene.Get<Text>(toast, "_message");

        // clicked: the queued one shows next, for its own time
        toast.Show(new Toast.Notification("first"));
        toast.Show(new Toast.Notification("second"));
        WaitToSlideOut(toast);
        Program.Click("Toast.OnClick", 0);
        Program.Run(1);
        Assert.Equal("second", message.text);
        // -15 is the anchored y the test expects of a toast that is showing.
        Assert.Equal(-15, position.anchoredPosition.y);

        // replaced by a locked game's notice
        WaitToSlideOut(toast);
        toast.Show(new Toast.Notification("locked"), true);
        Program.Run(1);
        Assert.Equal("locked", message.text);
        Assert.Equal(-15, position.anchoredPosition.y);
    }

    [Fact]
    public void APictureReleasedBeforeItsDownloadEndsIsDroppedAndItsOtherHolderStillGetsIt() {
        Start();
        var downloader = Singleton<TextureDownloader>.Instance;
        string url = "https://example.com/alice.png";
        Directory.CreateDirectory(Application.persistentDataPath + "/CachedTextures");
        // The file is named by the URL's MD5 under CachedTextures, so the downloader can serve the
        // URL from disk rather than over the network. The 4 by 4 PNG gives it a real image header.
        File.WriteAllBytes(Application.persistentDataPath + "/CachedTextures/" + TextureDownloader.ComputeMD5(url) + ".png",
            new Texture2D(4, 4, TextureFormat.RGB24, false).EncodeToPNG());
        Texture2D received = null;
        TextureDownloader.OnDownloadTexture first = (success, texture) => { };
        TextureDownloader.OnDownloadTexture second = (success, texture) => received = texture;

        downloader.GetCachedTexture(url, first);
        downloader.GetCachedTexture(url, second);
        // Releasing first before any frame runs must not cancel the load that second still waits
        // on.
        downloader.DestroyTexture(url, first);
        Program.Run(0.1f);
        Assert.NotNull(received);

        downloader.DestroyTexture(url, second);
        downloader.GetCachedTexture(url, first);
        downloader.DestroyTexture(url, first);
        Program.Run(0.1f);
        // After both holders release, a fresh request that is released before it completes must
        // leave no entry behind.
        Assert.Empty(GameScene.Get<IDictionary>(downloader, "m_textureDictionary"));
    }

    // until the toast has held its time and waits half a second to slide out
    private static void WaitToSlideOut(Toast toast) {
        // There is no frame cap: the loop ends only once _hide turns true.
        while (!GameScene.Get<bool>(toast, "_hide")) {
            Program.Run(0.1f);
        }
    }
}
