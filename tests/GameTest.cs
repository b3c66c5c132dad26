using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game afresh on the example's Menu scene for each test, as a new start of the app would:
/// an empty PlayerPrefs file, the game's statics as at launch, a desktop player, the ad stand-in on a
/// loopback port behind HTTP_PROXY. Random numbers repeat from run to run.
/// </summary>
public abstract class GameTest
{
    protected static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "cut-the-birds-tests.txt");

    static GameTest()
    {
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + AdServer.Start(0));
        Scenes.Register();
    }

    protected GameTest()
    {
        File.Delete(PrefsFile);
        AdServer.Networks = new[] { "mydas", "inneractive", "jumptap" };
        Application.platform = RuntimePlatform.LinuxPlayer;
        UnityEngine.Random.seed = 1;
        Restart();
    }

    /// <summary>The app started again: the PlayerPrefs file is kept, the game's statics are new.</summary>
    protected static void Restart()
    {
        PlayerPrefs.FileName = PrefsFile;
        Common.Started = false;
        Common.Sound = true;
        Player.Start(Constants.Scenes.Menu);
    }

    protected static string Screen
    {
        get { return Player.Describe(); }
    }

    protected static void StartClassic()
    {
        Player.Click(168, 192);
    }

    protected static void StartNoBombs()
    {
        Player.Click(632, 192);
    }

    protected static int Score
    {
        get { return int.Parse(Regex.Match(Screen, "label \"Score: (\\d+)\"").Groups[1].Value); }
    }

    protected static int RedLives
    {
        get { return Regex.Matches(Screen, "texture \"LifeRed\"").Count; }
    }

    /// <summary>The screen points of the objects in flight with that tag.</summary>
    protected static List<Vector2> Flying(string tag)
    {
        return Regex.Matches(Screen, "^" + tag + " at (-?\\d+),(-?\\d+)", RegexOptions.Multiline)
            .Select(m => new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value)))
            .ToList();
    }

    protected static bool OnScreen(Vector2 point)
    {
        return point.x > 0 && point.x < 800 && point.y > 80 && point.y < 400;
    }

    /// <summary>Waits up to the given seconds, a frame at a time, until the condition holds.</summary>
    protected static bool WaitFor(Func<bool> condition, float seconds)
    {
        for (var i = 0; i < seconds * 30; i++)
        {
            if (condition()) return true;
            Player.Step();
        }
        return condition();
    }

    /// <summary>Clicks a bird in flight that is on screen, waiting for one up to the given seconds.</summary>
    protected static Vector2 ClickABird(float seconds = 5)
    {
        Assert.True(WaitFor(() => Flying("bird").Any(OnScreen), seconds), "no bird on screen");
        var bird = Flying("bird").First(OnScreen);
        Player.Click(bird.x, bird.y);
        return bird;
    }

    protected static int Count(string logLine)
    {
        return Player.Log.Count(l => l == logLine);
    }
}
