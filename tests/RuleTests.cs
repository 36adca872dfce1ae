/*
 * Checks the rules under play, one class at a time: Score's colour counters, multiplier and
 * banking, GameKeyHelper's one-update flags, sprite outlines and their collision tests, chain
 * spacing, the defender's charge and size cycle, the red cell's path, the saved files and the
 * panic level. Some tests call a class directly with made-up input, and others start the game
 * through GameHarness and step frames to watch the rule act. The banking and key tests run without
 * starting a game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FullVirusPanic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>The rules play rests on, grouped by the class that holds them.</summary>
public class RuleTests : GameHarness
{
    [Fact]
    public void ScoreColourThresholdsFireOnceAndReset()
    {
        Start();
        Score score = new Score();
        // Red fires every fourth hit, size-up every sixth, gold doubles the multiplier every third
        // and turbo fires every fifth. The flags and multiplier are cleared after each hit so each
        // hit is judged alone, and two rounds per colour show each counter starts over.
        int[] thresholds = { 4, 6, 3, 5 };
        for (int type = 0; type < 4; type++)
        {
            for (int hit = 1; hit <= 2 * thresholds[type]; hit++)
            {
                score.addToScore(10, type);
                bool fired = type == 0 ? score.justExplodeRed : type == 1 ? score.justSizeUp : type == 3 ? score.justTurboBoost : score.multiplyer > 1;
                Assert.Equal(hit % thresholds[type] == 0, fired);
                score.justExplodeRed = score.justSizeUp = score.justTurboBoost = false;
                score.multiplyer = 1;
            }
        }
    }

    [Fact]
    public void ScoreGoldDoublesMultiplierAndComboSoFar()
    {
        Start();
        Score score = new Score();
        score.addToScore(10, 0);
        score.addToScore(10, 2);
        score.addToScore(10, 2);
        score.addToScore(10, 2);
        Assert.Equal(2, score.multiplyer);
        // One red is followed by three golds. The third gold doubles the 30 already in the combo
        // to 60 and scores its own 10 at the new multiplier, 80 in all; three more golds double
        // the multiplier again to 4.
        Assert.Equal(30 * 2 + 10 * 2, score.comboScore);
        score.addToScore(10, 2);
        score.addToScore(10, 2);
        score.addToScore(10, 2);
        Assert.Equal(4, score.multiplyer);
    }

    [Fact]
    public void ScoreBanksOnTheFirstStillFrameAndKeepsTheHighestCombo()
    {
        Score score = new Score();
        // update(true) is a moving frame and leaves the combo open; the first update(false) banks
        // it.
        score.update(true);
        score.addToScore(10, 0);
        score.addToScore(10, 0);
        score.addToScore(10, 0);
        score.update(true);
        Assert.Equal(0, score.ScorePoints);
        score.update(false);
        Assert.Equal(30, score.ScorePoints);
        Assert.True(score.justFinishedCombo);
        Assert.Equal(3, score.lastComboHitCount);
        Assert.Equal(0, score.comboScore);
        // The highest combo is raised one frame after banking, not on the banking frame itself.
        Assert.Equal(0, score.highestComboScore);
        score.update(false);
        Assert.Equal(30, score.highestComboScore);
        // The still frame reset the red counter, so one more red starts again from one.
        score.addToScore(10, 0);
        Assert.False(score.justExplodeRed);
        score.update(true);
        // A combo of 20 banks on top for 60 but is below 30, so the highest combo stays at 30.
        score.addToScore(20, 1);
        score.update(false);
        score.update(false);
        Assert.Equal(30, score.highestComboScore);
        Assert.Equal(60, score.ScorePoints);
    }

    [Fact]
    public void KeyHelperReportsPressHoldAndReleaseForOneUpdate()
    {
        // The helper keeps the previous key state in private statics; clearing them here means the
        // first poll sees nothing held before.
        foreach (FieldInfo f in typeof(GameKeyHelper).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            f.SetValue(null, false);
        // A key already held at the first poll never reports a press, only its release.
        GameKeyHelper.update(new KeyboardState(Keys.Space));
        Assert.False(GameKeyHelper.play1AOnPress);
        Assert.True(GameKeyHelper.player1AHeldDown);
        GameKeyHelper.update(new KeyboardState());
        // A release shows for one update only and is gone on the next.
        Assert.True(GameKeyHelper.player1AOnRelease);
        GameKeyHelper.update(new KeyboardState());
        Assert.False(GameKeyHelper.player1AOnRelease);

        // Player1B and pause report a press only on the update they go down, then held while down,
        // then a release on the update they come up.
        GameKeyHelper.update(new KeyboardState(Keys.Down, Keys.P));
        Assert.True(GameKeyHelper.play1BOnPress && GameKeyHelper.pauseOnPress);
        GameKeyHelper.update(new KeyboardState(Keys.Down, Keys.P));
        Assert.False(GameKeyHelper.play1BOnPress || GameKeyHelper.pauseOnPress);
        Assert.True(GameKeyHelper.player1BHeldDown && GameKeyHelper.pauseHeldDown);
        GameKeyHelper.update(new KeyboardState());
        Assert.True(GameKeyHelper.player1BOnRelease && GameKeyHelper.pauseOnRelease);
        Assert.False(GameKeyHelper.player1AOnRelease);
    }

    [Fact]
    public void SpriteHullIsTheOpaqueOutline()
    {
        Play();
        VirusCell v = Spawn(2, 0);
        Texture2D texture = Field<Texture2D>(v, "texture");
        // The texture is read back as packed pixels whose top byte is alpha, and an alpha above 20
        // counts as opaque.
        uint[] data = new uint[texture.Width * texture.Height];
        texture.GetData(data);
        Func<int, int, bool> opaque = (x, y) => data[x + y * texture.Width] >> 24 > 20;
        // Neighbours outside the texture do not count as transparent.
        Func<int, int, bool> clear = (x, y) => x >= 0 && y >= 0 && x < texture.Width && y < texture.Height && !opaque(x, y);
        List<Point> hull = Field<List<Point>>(v, "hull");
        int outline = 0;
        for (int x = 0; x < texture.Width; x++)
            for (int y = 0; y < texture.Height; y++)
            {
                bool edge = opaque(x, y) && (clear(x - 1, y - 1) || clear(x, y - 1) || clear(x + 1, y - 1) || clear(x - 1, y)
                    || clear(x + 1, y) || clear(x - 1, y + 1) || clear(x, y + 1) || clear(x + 1, y + 1));
                if (edge)
                    outline++;
                // Every pixel is checked both ways: each opaque pixel with a clear pixel among its
                // eight neighbours is in the hull, and no other pixel is.
                Assert.Equal(edge, hull.Contains(new Point(x, y)));
            }
        // More than 50 outline pixels keep the check from passing on an empty hull.
        Assert.True(outline > 50);
    }

    [Fact]
    public void SpritesIntersectOnTheirOutlinesAndNearOnCentreDistance()
    {
        Play();
        VirusCell a = Spawn(2, 0);
        VirusCell b = Spawn(4, 0);
        // Centres 20 apart overlap whatever the rotation of one sprite.
        a.Pos = new Vector2(200, 300);
        b.Pos = new Vector2(220, 300);
        Assert.True(DrawableSprite.intersectRotating(a, b));
        b.Rotation = (float)Math.PI / 2;
        Assert.True(DrawableSprite.intersectRotating(a, b));
        // Bounding spheres overlap, outlines do not.
        b.Pos = new Vector2(240, 300);
        Assert.False(DrawableSprite.intersectRotating(a, b));
        b.Pos = new Vector2(200, 400);
        Assert.False(DrawableSprite.intersectRotating(a, b));
        // Proximity holds only for a centre distance below the limit: 100 apart is not near, and
        // 99 is.
        Assert.False(DrawableSprite.proximity(a, b, 100));
        b.Pos = new Vector2(200, 399);
        Assert.True(DrawableSprite.proximity(a, b, 100));
    }

    [Fact]
    public void ChainRefusesSpawnsWhileMovingAndClosesTheGapOnAKill()
    {
        Play();
        VirusChain chain = VirusSpawner.topRoots[6];
        Texture2D[] textures = Field<Texture2D[]>(game, "virusTexture");
        Texture2D[] exploding = Field<Texture2D[]>(game, "explodingTextureArray");
        VirusCell oldest = Spawn(6, 0);
        // A chain refuses a spawn while its newest virus is still moving into place.
        Assert.False(chain.spawn(textures, exploding, 0));
        Frames(42);
        VirusCell middle = Spawn(6, 0);
        Frames(42);
        VirusCell newest = Spawn(6, 0);
        Frames(42);
        // Killing the newest virus moves each older one up a row: the middle one to the top at 25
        // and the oldest to 67, one 42-pixel row below.
        chain.kill(newest);
        Assert.True(newest.isDead);
        Assert.Equal(25, middle.destination.Y);
        Assert.Equal(67, oldest.destination.Y);
    }

    [Fact]
    public void DefenderChargeIsCappedAndKnockBackLocksTheLaunch()
    {
        Play();
        Hold(Keys.Down);
        // Charge stops at 20 however long Player1B is held, and the defender is red; one frame
        // after release it is at 19.8.
        Frames(130);
        Assert.Equal(Color.Red, Defender.color);
        Hold();
        Frames(1);
        Assert.Equal(19.8f, Defender.currentSpeed, 3);

        Defender.Pos = new Vector2(400, 300);
        Defender.Rotation = -0.03f;
        Defender.currentSpeed = 5;
        // The spin takes the -0.03 rotation to zero first, so this frame's move is straight right,
        // to 404.
        Frames(1);
        Assert.Equal(404, Defender.Pos.X);
        Defender.knockBack();
        // knockBack gives the next frame the full 20 less 0.2 and sends the defender left, to 385.
        Frames(1);
        Assert.Equal(19.8f, Defender.currentSpeed, 3);
        Assert.Equal(385, Defender.Pos.X);
        // During the knock-back, charging does nothing: the speed only keeps losing 0.2 over the
        // 20 held frames and the release frame, 19.8 - 4.2 = 15.6.
        Hold(Keys.Down);
        Frames(20);
        Hold();
        Frames(1);
        Assert.Equal(19.8f - 21 * 0.2f, Defender.currentSpeed, 3);
    }

    [Fact]
    public void DefenderFatCycleSlowsSpinLowersTheCapAndRestoresBoth()
    {
        Play();
        // No virus in the defender's way.
        VirusAttackGame.virusSpawnRate = int.MaxValue;
        // Setting justSizeUp starts the fat cycle; at frame 10 the base spin is 0.02, and a full
        // charge tops out at 15, so 14.8 after one frame.
        Defender.score.justSizeUp = true;
        Frames(80);
        Assert.Equal(10, Defender.currentFrameNum);
        float r = Defender.Rotation;
        Frames(1);
        Assert.Equal(0.02f, Defender.Rotation - r, 4);
        // The 0.02 added during the cycle survives it: once justSizeUp clears, the defender is
        // back at frame 0 and spins 0.03 + 0.02 = 0.05, and the charge cap is 20 again.
        Defender.addRotationSpeed(0.02f);
        Hold(Keys.Down);
        Frames(130);
        Hold();
        Frames(1);
        Assert.Equal(14.8f, Defender.currentSpeed, 3);
        while (Defender.score.justSizeUp)
            Frames(1);
        Assert.Equal(0, Defender.currentFrameNum);
        r = Defender.Rotation;
        Frames(1);
        Assert.Equal(0.05f, Defender.Rotation - r, 4);
        Hold(Keys.Down);
        Frames(130);
        Hold();
        Frames(1);
        Assert.Equal(19.8f, Defender.currentSpeed, 3);
    }

    [Fact]
    public void RedBloodCellCrossesRightToLeftAndWraps()
    {
        Play();
        RedBloodCell cell = VirusAttackGame.RedBloodCell;
        // The red cell starts off screen at 900,300 and moves left one pixel a frame; from -99 it
        // reaches -100, and on the next frame it wraps back to 900.
        Assert.Equal(new Vector2(900, 300), cell.Pos);
        Frames(1);
        Assert.Equal(899, cell.Pos.X);
        cell.Pos = new Vector2(-99, 300);
        Frames(1);
        Assert.Equal(-100, cell.Pos.X);
        Frames(1);
        Assert.Equal(new Vector2(900, 300), cell.Pos);
    }

    [Fact]
    public void SettingsRoundTripAndBrokenOrCustomFilesAtStart()
    {
        // A settings file that is not XML gives the default keys, with Down as Player1B.
        File.WriteAllText("settings.xml", "not xml");
        Start();
        Assert.Equal(Keys.Down, Settings.Load("settings.xml").Player1B);

        Settings custom = new Settings();
        custom.Player1A = Keys.Enter;
        custom.Save("settings.xml");
        Start();
        // With Player1A saved as Enter, Space no longer leaves the title and Enter does.
        Release(Keys.Space);
        Assert.Equal(0, VirusAttackGame.state);
        Release(Keys.Enter);
        Assert.Equal(1, VirusAttackGame.state);
    }

    [Fact]
    public void HighScoreLoadsFallsBackAndIsKeptWhenHigher()
    {
        // High score XML that is cut off loads as zero.
        File.WriteAllText("highScore.xml", "<HighScore><highScore>oops");
        Start();
        Assert.Equal(0, VirusAttackGame.allTimeHighScore.highScore);

        HighScore saved = new HighScore();
        saved.highScore = 900;
        saved.Save("highScore.xml");
        Play();
        Assert.Equal(900, VirusAttackGame.allTimeHighScore.highScore);
        // A game that ends on 500 does not replace the saved 900.
        Defender.score.addToScore(500, 3);
        Frames(1);
        VirusAttackGame.state = 4;
        Release(Keys.Space);
        Assert.Equal(900, HighScore.Load("highScore.xml").highScore);
    }

    [Fact]
    public void LevelRisesOneStepAFrameAndOnlyPastEachThreshold()
    {
        Play();
        // Exactly 1000 points does not raise the level; the threshold must be passed.
        Defender.score.addToScore(1000, 3);
        Frames(1);
        Assert.Equal(1, VirusAttackGame.panicLevel);
        // A jump to 10001 clears every threshold at once, yet the level climbs one step a frame to
        // 4, where the spawn rate is 15, and goes no higher.
        Defender.score.addToScore(9001, 3);
        Frames(1);
        Assert.Equal(2, VirusAttackGame.panicLevel);
        Frames(1);
        Assert.Equal(3, VirusAttackGame.panicLevel);
        Frames(1);
        Assert.Equal(4, VirusAttackGame.panicLevel);
        Assert.Equal(15, VirusAttackGame.virusSpawnRate);
        Frames(1);
        Assert.Equal(4, VirusAttackGame.panicLevel);
    }
}
