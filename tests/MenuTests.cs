/*
 * Checks the menu at a fresh start: its layout, and the birds and bombs made ahead of play that
 * are still there after the level loads. It also covers the sound toggle, which is kept in the
 * prefs file across restarts, and a click outside every button, which changes nothing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartShowsTheMenuAndPrerendersBirdsAndBombsThatSurviveALoad()
    {
        var screen = Screen;
        Assert.Contains("texture \"NewGame\" at 238,38 324x72", screen);
        Assert.Contains("button \"Classic\" at 96,120 144x144", screen);
        Assert.Contains("button \"NoBombs\" at 560,120 144x144", screen);
        Assert.Contains("button \"Sound\" at 0,318 216x216", screen);
        foreach (var bird in new[] { "Bird", "VioletBird", "BlueBird", "GreenBird", "RedBird", "YellowBird" })
        {
            // Six kinds of bird, twelve of each: 72 in all, the same count found after the level
            // loads.
            Assert.Equal(12, GameObject.FindGameObjectsWithTag("bird").Count(b => b.name == bird + "(Clone)"));
        }
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("bomb").Length);

        StartNoBombs();
        Assert.Contains("button \"Pause\"", Screen);
        Assert.Equal(72, GameObject.FindGameObjectsWithTag("bird").Length);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("bomb").Length);
    }

    [Fact]
    public void SoundOffIsSavedAndReadAtTheNextStart()
    {
        Player.Click(100, 400);
        Assert.Contains("button \"NoSound\"", Screen);
        Assert.Contains("Sound=0", File.ReadAllLines(PrefsFile));
        // Turning sound off plays no Click.
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("play"));

        Restart();
        Assert.Contains("button \"NoSound\"", Screen);
        StartClassic();
        Player.Wait(2);
        Assert.DoesNotContain(Player.Log, l => l.StartsWith("play"));

        Restart();
        Player.Click(100, 400);
        Assert.Contains("button \"Sound\"", Screen);
        // Turning sound back on plays exactly one sound, the Click.
        Assert.Equal(new[] { "play Click" }, Player.Log.Where(l => l.StartsWith("play")));
        Assert.Contains("Sound=1", File.ReadAllLines(PrefsFile));
    }

    [Fact]
    public void AClickOutsideEveryButtonChangesNothing()
    {
        var before = Screen;
        Player.Click(400, 250);
        Player.Wait(1);
        Assert.Equal(before, Screen);
        Assert.Empty(Player.Log);
        // A click that hits no button saves nothing, so the prefs file the constructor deleted is
        // still absent.
        Assert.False(File.Exists(PrefsFile));
    }
}
