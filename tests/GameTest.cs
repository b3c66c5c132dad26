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
        // Deleting a file that is not there does not throw, so the first test and every later one
        // start alike.
        File.Delete(PrefsFile);
        // Networks is static and some tests narrow it, so it is put back before each test. Because
        // tests share these statics, parallel runs are turned off for the assembly.
        AdServer.Networks = new[] { "mydas", "inneractive", "jumptap" };
        Application.platform = RuntimePlatform.LinuxPlayer;
        // With a fixed seed, wave timings and bird paths repeat, so the frame counts and ranges
        // the tests assert stay valid.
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
        // With no Score label the group value is empty and int.Parse throws, so read this only
        // while a game is shown.
        get { return int.Parse(Regex.Match(Screen, "label \"Score: (\\d+)\"").Groups[1].Value); }
    }

    protected static int RedLives
    {
        get { return Regex.Matches(Screen, "texture \"LifeRed\"").Count; }
    }

    /// <summary>The screen points of the objects in flight with that tag.</summary>
    protected static List<Vector2> Flying(string tag)
    {
        // Multiline lets ^ match at the start of each described line. Only integer coordinates are
        // matched.
        return Regex.Matches(Screen, "^" + tag + " at (-?\\d+),(-?\\d+)", RegexOptions.Multiline)
            .Select(m => new Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value)))
            .ToList();
    }

    protected static bool OnScreen(Vector2 point)
    {
        // Strict bounds, so a point on the edge counts as off screen.
        return point.x > 0 && point.x < 800 && point.y > 0 && point.y < 410;
    }

    /// <summary>Waits up to the given seconds, a frame at a time, until the condition holds.</summary>
    protected static bool WaitFor(Func<bool> condition, float seconds)
    {
        // Counts 30 steps per second: 5 seconds gives 150 steps, and then one last check after the
        // final step.
        for (var i = 0; i < seconds * 30; i++)
        {
            if (condition()) return true;
            Player.Step();
        }
        return condition();
    }

    /// <summary>
    /// Where each object in flight with that tag will be 0, 1, 2 and 3 frames from now, seen over one more
    /// frame: as a player aims ahead of a moving bird.
    /// </summary>
    protected static List<Vector2[]> Ahead(string tag)
    {
        var before = Flying(tag);
        Player.Step();
        // Pairs birds by index, so the count and order must not change over the one step. Worked
        // example: x at 100 then 110 gives 110, 120, 130, 140.
        return Flying(tag).Select((p, i) => Enumerable.Range(0, 4).Select(f => new Vector2(p.x + (p.x - before[i].x) * f, p.y + (p.y - before[i].y) * f)).ToArray()).ToList();
    }

    /// <summary>Clicks a bird in flight that is on screen, waiting for one up to the given seconds.</summary>
    protected static void ClickABird(float seconds = 5)
    {
        Assert.True(WaitFor(() => Flying("bird").Count(OnScreen) > 0, seconds), "no bird on screen");
        // Aims at the point one frame ahead of the position read after Ahead's step.
        var bird = Ahead("bird").First(b => OnScreen(b[0]))[1];
        Player.Click(bird.x, bird.y);
    }

    /// <summary>Plays on, clicking each bird on screen, until the condition holds or the seconds pass.</summary>
    protected static bool ShootBirdsUntil(Func<bool> condition, float seconds)
    {
        // Time.time is game time, which only Step advances, so the limit counts frames played, not
        // wall time.
        var end = Time.time + seconds;
        while (!condition() && Time.time < end)
        {
            // A bird is already on screen here, so ClickABird clicks without waiting.
            if (Flying("bird").Any(OnScreen)) ClickABird();
            else Player.Step();
        }
        return condition();
    }

    /// <summary>Puts a bomb at rest straight ahead of the camera, under the centre of the screen.</summary>
    protected static void BombAhead()
    {
        // Throws if no bomb exists. Only the first bomb found is moved.
        GameObject.FindGameObjectsWithTag("bomb")[0].transform.position = new Vector3(0, 9, 3);
    }

    protected static int Count(string logLine)
    {
        // Matches whole lines only, not prefixes.
        return Player.Log.Count(l => l == logLine);
    }
}
