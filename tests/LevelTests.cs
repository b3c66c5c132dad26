/*
 * Plays the level in the desktop player and reads the described screen, the log and the prefs
 * file. The tests cover modes, wave growth, clicks and swipes on birds, lives lost at the glass,
 * bombs, game over and high scores, pause, combos and the birds and bombs of each wave. Each test
 * starts on the Menu scene with the random seed at 1, so throws and counts repeat between runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void EachModeOpensTheLevel()
    {
        StartClassic();
        Assert.Contains("Flurry: event New Game mode=Classic", Player.Log);
        Assert.Contains("button \"Pause\"", Screen);
        // Restart keeps the prefs file but resets the game's statics and reloads the menu, so the
        // second mode starts from a new scene.
        Restart();
        StartNoBombs();
        Assert.Contains("Flurry: event New Game mode=NoBombs", Player.Log);
        Assert.Contains("button \"Pause\"", Screen);
    }

    [Fact]
    public void WavesThrowMoreBirdsAsTheyGoOn()
    {
        StartNoBombs();
        // At 1.5 s the first wave has thrown one bird; three seconds later, further waves have
        // added at least two more.
        Player.Wait(1.5f);
        Assert.Single(Flying("bird"));
        Player.Wait(3);
        Assert.True(Flying("bird").Count >= 3);
    }

    [Fact]
    public void AClickOnABirdKillsItWithFeathersAndASound()
    {
        StartNoBombs();
        ClickABird();
        Assert.Equal(1, Score);
        Assert.Empty(Flying("bird"));
        Assert.Contains("play Hit", Player.Log);
        Assert.NotNull(GameObject.Find("Feathers(Clone)"));
    }

    [Fact]
    public void ASwipeScoresTheBirdsOnItsPointsAndBetweenThem()
    {
        StartNoBombs();
        Assert.True(WaitFor(() => Flying("bird").Any(OnScreen), 5));
        // Index 2 is where the bird will be two frames from now; the swipe crosses that point
        // level, from 60 px left of it to 60 px right.
        var bird = Ahead("bird").First(b => OnScreen(b[0]))[2];
        Player.Swipe(new Vector2(bird.x - 60, bird.y), new Vector2(bird.x + 60, bird.y));
        Assert.Equal(1, Score);
        Assert.Contains("play Slice", Player.Log);

        // With two birds on screen, one swipe runs from the first bird's point one frame ahead to
        // the second's point two frames ahead. Both are scored: 1 + 2 = 3.
        Assert.True(WaitFor(() => Flying("bird").Count(OnScreen) == 2, 6));
        var birds = Ahead("bird").Where(b => OnScreen(b[0])).ToList();
        Player.Swipe(birds[0][1], birds[1][2]);
        Assert.Equal(3, Score);
    }

    [Fact]
    public void EachBirdThatReachesTheGlassCostsALifeAndTheFifthEndsTheGame()
    {
        StartNoBombs();
        Assert.True(WaitFor(() => Flying("bird").Any(), 2));
        // The throw time is taken once a bird is in flight; the first red life should follow about
        // three seconds later.
        var thrown = Time.time;
        Assert.True(WaitFor(() => RedLives == 1, 4));
        Assert.InRange(Time.time - thrown, 2.8f, 3.1f);
        // The crack is placed on the glass at z 16, inside the x and y bounds checked below.
        var crack = GameObject.FindGameObjectWithTag("crash").transform.position;
        Assert.Equal(16, crack.z);
        Assert.InRange(crack.x, -5.8f, 5.8f);
        Assert.InRange(crack.y, 5.5f, 12.5f);
        Assert.Contains("play GlassCrack", Player.Log);

        // Game Lost is not logged at four red lives; it comes with the fifth bird to reach the
        // glass, which makes five GlassCrack sounds.
        Assert.True(WaitFor(() => RedLives == 4, 10));
        Assert.DoesNotContain("Flurry: event Game Lost", Player.Log);
        Assert.True(WaitFor(() => Player.Log.Contains("Flurry: event Game Lost"), 5));
        Assert.Equal(5, Count("play GlassCrack"));
    }

    [Fact]
    public void ABirdThatFallsShortIsTakenBackWithoutCostingALife()
    {
        StartNoBombs();
        // The first prerendered bird is moved next to the camera and sent off with Go; it is
        // expected to fall back before reaching the glass.
        var bird = GameObject.FindGameObjectsWithTag("bird")[0];
        bird.transform.position = new Vector3(0, 0, 0.5f);
        bird.GetComponent<Bird>().Go(0, 2, 1, 1);
        Player.Wait(0.5f);
        Assert.Single(Flying("bird"));
        Player.Wait(1.5f);
        // Once back, the bird is kinematic again and parked at y -5, and no life is lost.
        Assert.True(bird.rigidbody.isKinematic);
        Assert.Equal(-5, bird.transform.position.y);
        Assert.Equal(0, RedLives);
    }

    [Fact]
    public void AClickOnABombEndsTheGame()
    {
        StartClassic();
        // Birds are shot for up to 15 s so that lives last until a bomb flies on screen.
        Assert.True(ShootBirdsUntil(() => Flying("bomb").Any(OnScreen), 15));
        var bomb = Ahead("bomb").First(b => OnScreen(b[0]))[1];
        Player.Click(bomb.x, bomb.y);
        Assert.Contains("Flurry: event Game Lost", Player.Log);
        Assert.Contains("play Explosion", Player.Log);
        Assert.DoesNotContain("button \"Pause\"", Screen);
    }

    [Fact]
    public void GameOverShowsTheScoreReplayAndMenuAndSavesTheHighScore()
    {
        StartClassic();
        ClickABird();
        // BombAhead puts a bomb under the screen centre, so the click at 400,240 hits it and ends
        // the game.
        BombAhead();
        Player.Click(400, 240);
        Assert.Contains("Flurry: event Game Lost", Player.Log);
        // The score and high score are saved on the loss itself. The Replay button comes later: it
        // is absent after 1 s and the game-over screen is shown by 3.5 s.
        Assert.Contains("CurrentScore=1", File.ReadAllLines(PrefsFile));
        Assert.Contains("HighScoreClassic=1", File.ReadAllLines(PrefsFile));
        Player.Wait(1);
        Assert.DoesNotContain("button \"Replay\"", Screen);
        Player.Wait(2.5f);
        Assert.Contains("guitexture \"GameOver\" at 200,46 400x100", Screen);
        Assert.Contains("label \"Score: 1\"", Screen);
        Assert.Contains("button \"Menu\"", Screen);

        // 400,276 is Replay: the new round reads Best 1 from the prefs and starts at Score 0.
        Player.Click(400, 276);
        Assert.Contains("label \"Best: 1\"", Screen);
        Assert.Contains("label \"Score: 0\"", Screen);
        BombAhead();
        Player.Click(400, 240);
        Player.Wait(2);
        // 740,420 is Menu on the game-over screen.
        Player.Click(740, 420);
        Assert.Contains("button \"Classic\"", Screen);
    }

    [Fact]
    public void PauseStopsTimeUntilContinueAndOffersReplayMenuAndSound()
    {
        StartNoBombs();
        Assert.True(WaitFor(() => Flying("bird").Any(), 2));
        // 30,450 is the Pause button.
        Player.Click(30, 450);
        Assert.Contains("Flurry: event Paused", Player.Log);
        var birds = Flying("bird");
        Player.Wait(2);
        // Time is stopped: after two seconds of pause, the birds are at the same points.
        Assert.Equal(birds, Flying("bird"));
        Assert.Contains("texture \"Paused\"", Screen);

        // 60,420 toggles sound while paused; turning it off saves Sound=0 at once.
        Player.Click(60, 420);
        Assert.Contains("button \"NoSound\"", Screen);
        Assert.Contains("Sound=0", File.ReadAllLines(PrefsFile));

        // 310,241 continues the game; later, 490,241 replays it, which logs a second New Game
        // event.
        Player.Click(310, 241);
        Assert.NotEqual(birds, Flying("bird"));
        Assert.Contains("button \"Pause\"", Screen);

        Player.Click(30, 450);
        Player.Click(490, 241);
        Assert.Equal(2, Player.Log.Count(l => l.StartsWith("Flurry: event New Game")));
        Assert.Contains("button \"Pause\"", Screen);

        Player.Click(30, 450);
        Player.Click(740, 420);
        Assert.Contains("button \"Classic\"", Screen);
    }

    [Fact]
    public void AClickOnEmptySkyChangesNothing()
    {
        StartNoBombs();
        Assert.True(WaitFor(() => Flying("bird").Any(), 2));
        // 100,100 is empty sky: no score, the one bird still flies and no life is lost.
        Player.Click(100, 100);
        Assert.Equal(0, Score);
        Assert.Single(Flying("bird"));
        Assert.Equal(0, RedLives);
    }
}

public class LevelRuleTests : GameTest
{
    [Fact]
    public void ThreeHitsWithinASecondGiveTheComboBonus()
    {
        StartNoBombs();
        // Three birds on screen let three clicks land within a second. That is 1 point each plus a
        // combo bonus of 4: 3 + 4 = 7.
        Assert.True(WaitFor(() => Flying("bird").Count(OnScreen) >= 3, 10));
        ClickABird();
        ClickABird();
        ClickABird();
        Assert.Equal(7, Score);
        Assert.Contains("label \"Combo 3\"", Screen);
    }

    [Fact]
    public void AThirdHitMoreThanASecondAfterTheFirstIsNoCombo()
    {
        StartNoBombs();
        Assert.True(WaitFor(() => Flying("bird").Count(OnScreen) >= 3, 10));
        ClickABird();
        ClickABird();
        // The one-second wait breaks the combo, so each Hit adds one point with no bonus and the
        // score equals the number of Hit sounds.
        Player.Wait(1);
        ClickABird();
        Assert.InRange(Count("play Hit"), 3, 4);
        Assert.Equal(Count("play Hit"), Score);
        Assert.DoesNotContain("Combo", Screen);
    }

    [Fact]
    public void TheHighScoreIsKeptPerModeAndOnlyWhenHigher()
    {
        StartClassic();
        ClickABird();
        BombAhead();
        Player.Click(400, 240);
        // The second Classic game scores 0, which sets CurrentScore to 0 and leaves
        // HighScoreClassic at 1; NoBombs has no high score yet, so it shows no Best label.
        Restart();
        StartClassic();
        BombAhead();
        Player.Click(400, 240);
        Assert.Contains("CurrentScore=0", File.ReadAllLines(PrefsFile));
        Assert.Contains("HighScoreClassic=1", File.ReadAllLines(PrefsFile));
        Restart();
        StartNoBombs();
        Assert.DoesNotContain("Best", Screen);
    }

    [Fact]
    public void ABombOnTheRayOfABirdIsSpared()
    {
        StartClassic();
        // The bird is put at the same x and y as the bomb BombAhead places at (0, 9, 3). The
        // centre click scores the bird, and the bomb does not end the game.
        GameObject.FindGameObjectsWithTag("bird")[0].transform.position = new Vector3(0, 9, 6);
        BombAhead();
        Player.Click(400, 240);
        Assert.Equal(1, Score);
        Assert.DoesNotContain("Flurry: event Game Lost", Player.Log);
    }

    [Fact]
    public void WavesThrowTheirBirdsAndBombsByMode()
    {
        StartClassic();
        // Each entry reads "wave:birds,bombs". In Classic, wave 5 throws one bomb and no bird; in
        // NoBombs, no line for wave 4 is logged.
        Assert.Equal(new[] { "1:1,0", "2:1,0", "3:2,0", "4:2,0", "5:0,1", "6:1,1", "7:7,0" }, Waves());
        Restart();
        StartNoBombs();
        Assert.Equal(new[] { "1:1,0", "2:1,0", "3:2,0", "5:2,0", "6:1,0", "7:7,0" }, Waves());
    }

    /// <summary>
    /// Plays up to the seventh wave, shooting the birds on screen; for each wave number that the game logs
    /// after throwing a wave, the birds and the bombs thrown since the one before.
    /// </summary>
    private static List<string> Waves()
    {
        var waves = new List<string>();
        // seen is how many log lines have been read, so each line is counted once over the
        // repeated calls of the condition.
        int birds = 0, bombs = 0, seen = 0;
        var flying = new List<GameObject>();
        ShootBirdsUntil(() =>
        {
            // A bomb counts as thrown when it first shows up non-kinematic; Except against the
            // previous call's list keeps it from being counted again.
            var nowFlying = GameObject.FindGameObjectsWithTag("bomb").Where(b => !b.rigidbody.isKinematic).ToList();
            bombs += nowFlying.Except(flying).Count();
            flying = nowFlying;
            foreach (var line in Player.Log.Skip(seen))
            {
                // Each log line ending in BirdSound counts as one bird thrown.
                if (line.EndsWith("BirdSound")) birds++;
                // A line of one digit is a wave number: the counts since the previous wave are
                // recorded and then reset.
                if (line.Length == 1 && char.IsDigit(line[0]))
                {
                    waves.Add(string.Format("{0}:{1},{2}", line, birds, bombs));
                    birds = bombs = 0;
                }
            }
            seen = Player.Log.Count;
            // Play stops once wave 7 is logged, or after 25 seconds.
            return waves.Any(w => w.StartsWith("7:"));
        }, 25);
        return waves;
    }
}
