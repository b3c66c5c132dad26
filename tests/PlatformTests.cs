/*
 * Checks what depends on the platform: the analytics key for iOS and for Android, and the order of
 * analytics events over one game. It also checks the InnerActive banner set-up calls at an Android
 * start, and the back key, which opens the exit dialog in the menu and leaves a game for the menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlatformTests : GameTest
{
    [Fact]
    public void AnalyticsStartWithThePlatformsKeyAndLogTheGamesEvents()
    {
        // The desktop player starts no analytics session.
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("Flurry: session started"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        Restart();
        Assert.Contains("Flurry: session started with YOUR_FLURRY_IOS_API_KEY", Player.Log);
        Application.platform = RuntimePlatform.Android;
        Restart();
        Assert.Contains("Flurry: session started with YOUR_FLURRY_ANDROID_API_KEY", Player.Log);

        StartClassic();
        Player.Click(30, 450);
        Player.Click(310, 241);
        BombAhead();
        Player.Click(400, 240);
        Application.Quit();
        // Substring(8) drops the eight-character "Flurry: " prefix.
        Assert.Equal(new[] { "session started with YOUR_FLURRY_ANDROID_API_KEY", "event New Game mode=Classic", "event Paused", "event Game Lost", "session ended" },
            Player.Log.Where(l => l.StartsWith("Flurry: ")).Select(l => l.Substring(8)));
        Assert.True(Player.Quit);
    }

    [Fact]
    public void TheBackKeyTogglesTheExitDialogWhoseYesQuits()
    {
        Application.platform = RuntimePlatform.Android;
        Restart();
        // Each log line is cut to the method name between the last dot and "("; only names
        // starting with set or ending in Ad are kept, in log order.
        Assert.Equal(new[] { "requestInneractiveAd", "setAdType", "setPosition", "setRefreshInterval", "displayAd" },
            Player.Log.Select(l => l.Split('(')[0].Split('.').Last()).Where(m => m.StartsWith("set") || m.EndsWith("Ad")));
        Player.Wait(1);
        Player.Key(KeyCode.Escape);
        Assert.Contains("window \"Cut the Birds 3D\" at 185,180 430x120", Screen);
        Assert.Contains("label \"Are you sure you want to exit?\"", Screen);
        // After a second Escape the window is still shown.
        Player.Key(KeyCode.Escape);
        Assert.Contains("window", Screen);

        // 500,268 closes the dialog; 300,268 quits the game, which also ends the analytics
        // session.
        Player.Click(500, 268);
        Assert.DoesNotContain("window", Screen);
        Player.Wait(0.5f);
        Player.Key(KeyCode.Escape);
        Player.Click(300, 268);
        Assert.True(Player.Quit);
        Assert.Contains("Flurry: session ended", Player.Log);
    }

    [Fact]
    public void TheBackKeyLeavesAGameForTheMenu()
    {
        Application.platform = RuntimePlatform.Android;
        Restart();
        StartClassic();
        Player.Wait(1);
        Player.Key(KeyCode.Escape);
        Assert.Contains("button \"Classic\"", Screen);
    }
}
