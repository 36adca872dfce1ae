/*
 * Drives the whole game from the player's side. Each test starts a fresh game through GameHarness,
 * holds or releases keys, steps whole frames, then reads the game's static and private state. Play
 * leaves the game on its play screen after three releases of Player1A. Spawn, Grow and Sweep place
 * viruses and launch the defender so that a column, row or hit happens on a known frame. Many
 * waits are 42 frames because a new virus enters at -17 and moves one pixel a frame to the top row
 * at 25.
 */
using System;
using System.IO;
using System.Reflection;
using FullVirusPanic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

/// <summary>One test for each thing the player does and sees, through the started game.</summary>
public class PlayTests : GameHarness
{
    [Fact]
    public void StartOpensTitleAndWritesDefaultSettings()
    {
        Start();
        // The game opens an 800 by 600 window on state 0. With no files in the fresh folder, it
        // writes settings.xml with Space as Player1A and starts the all-time high score at zero.
        Assert.Equal(800, game.Window.ClientBounds.Width);
        Assert.Equal(600, game.Window.ClientBounds.Height);
        Assert.Equal(0, VirusAttackGame.state);
        Assert.Equal(Keys.Space, Settings.Load("settings.xml").Player1A);
        Assert.Equal(0, VirusAttackGame.allTimeHighScore.highScore);
    }

    [Fact]
    public void ReleasingPlayer1AWalksTheScreens()
    {
        Start();
        // A held key does not advance the screen; state moves from 0 to 1 only on the frame the
        // key comes back up.
        Hold(Keys.Space);
        Frames(3);
        Assert.Equal(0, VirusAttackGame.state);
        Hold();
        Frames(1);
        Assert.Equal(1, VirusAttackGame.state);
        Release(Keys.Space);
        Assert.Equal(2, VirusAttackGame.state);
        Release(Keys.Space);
        Assert.Equal(3, VirusAttackGame.state);
    }

    [Fact]
    public void DefenderSpinsReversesNudgesAndBounces()
    {
        Play();
        Defender.Rotation = 0;
        Frames(1);
        Assert.Equal(0.03f, Defender.Rotation, 4);
        // Spin is 0.03 a frame. Release takes one held frame and one released frame: the held
        // frame takes 0.03 to 0.06, so only a flip on the release frame itself, plus one more
        // frame, brings it back to 0.
        Release(Keys.Space);
        Frames(1);
        Assert.Equal(0f, Defender.Rotation, 4);

        // W, A, S and D nudge the defender two pixels a frame on each axis: one frame of D and W
        // gives 402,298, and two of A and S give 398,302.
        Defender.Pos = new Vector2(400, 300);
        Hold(Keys.D, Keys.W);
        Frames(1);
        Assert.Equal(new Vector2(402, 298), Defender.Pos);
        Hold(Keys.A, Keys.S);
        Frames(2);
        Assert.Equal(new Vector2(398, 302), Defender.Pos);
        Hold();

        // Facing left at speed 10 from x 30, the defender stops at the left bound 25, and on the
        // next frame it moves right again, so the wall reversed it.
        Defender.Pos = new Vector2(30, 300);
        Defender.Rotation = (float)Math.PI - 0.03f;
        Defender.currentSpeed = 10;
        Frames(1);
        Assert.Equal(25, Defender.Pos.X);
        Defender.Rotation = (float)Math.PI - 0.03f;
        Frames(1);
        Assert.True(Defender.Pos.X > 25);
        // With no speed, a position past the bottom right corner is pulled back to 775,575, which
        // is 25 in from the 800 by 600 edges.
        Defender.currentSpeed = 0;
        Defender.Pos = new Vector2(790, 590);
        Frames(1);
        Assert.Equal(new Vector2(775, 575), Defender.Pos);
    }

    [Fact]
    public void HoldingPlayer1BChargesAndReleasingLaunches()
    {
        Play();
        Hold(Keys.Down);
        Frames(10);
        Assert.Equal(255, Defender.color.R);
        Assert.Equal(233, Defender.color.G);
        Vector2 before = Defender.Pos;
        Hold();
        Frames(1);
        // Launch speed is 0.17 for each charged frame, so ten frames give 1.7, and 0.2 comes off
        // every frame after: 1.5 on the release frame and 1.3 on the next.
        Assert.Equal(10 * 0.17f - 0.2f, Defender.currentSpeed, 3);
        Frames(1);
        Assert.Equal(10 * 0.17f - 0.4f, Defender.currentSpeed, 3);
        Assert.NotEqual(before, Defender.Pos);

        // The cue Sound.Play hands back is the one playing, so Sound.Stop stops it.
        Cue charge = Sound.Play("charge");
        // The sound check runs here because the game is in play with its audio up.
        Assert.True(charge.IsPlaying);
        Sound.Stop(charge);
        Assert.True(charge.IsStopped);
    }

    /// <summary>
    /// Steps frames and returns the lowest red component the pulsing background reaches over them,
    /// so a deeper pulse shows as a smaller number.
    /// </summary>
    byte Darkest(int frames)
    {
        byte darkest = 255;
        for (int i = 0; i < frames; i++)
        {
            Frames(1);
            darkest = Math.Min(darkest, VirusAttackGame.bgColor.R);
        }
        return darkest;
    }

    [Fact]
    public void VirusesSpawnAndChainsGrowToSevenWhileTheBackgroundPulsesDeeper()
    {
        Play();
        // With the spawn rate at 30, the first virus appears on the thirtieth frame of play and
        // not before.
        Frames(29);
        Assert.Equal(0, VirusCount());
        Frames(1);
        Assert.Equal(1, VirusCount());
        Frames(100);
        // After the first pulses, the background's darkest red is 230; later it drops to 195 with
        // a virus close and 155 with the path blocked.
        Assert.Equal(230, Darkest(100));

        // A column the random spawns have left empty.
        int column = Array.FindIndex(VirusSpawner.topRoots, c => c.count() == 0);
        VirusChain chain = VirusSpawner.topRoots[column];
        VirusCell first = Spawn(column, 0);
        int before = chain.count();
        // A virus enters above the screen at -17 and heads for the top row at 25, one pixel a
        // frame.
        Assert.Equal(-17, first.Pos.Y);
        Assert.Equal(25, first.destination.Y);
        // A cell moves only along the axes where it is off its target.
        Frames(42);
        first.destination.Y += 3;
        // Three pixels off on Y take exactly three frames to close, and X stays where it is.
        Frames(3);
        Assert.Equal(first.destination, first.Pos);
        first.destination.Y -= 3;
        Frames(3);
        Grow(column, 6);
        // Each later spawn pushes the first virus down one 42-pixel row; with before at 1 in an
        // empty column, five more rows put it at 25 + 5 * 42 = 235.
        Assert.Equal(25 + (6 - before) * 42, first.destination.Y);
        Frames(60);
        // Six in a column set only dangerVirusIsClose; at seven the game reports
        // dangerRedPathBlocked instead and clears the close flag.
        Assert.True(VirusAttackGame.dangerVirusIsClose);
        Assert.False(VirusAttackGame.dangerRedPathBlocked);
        Assert.Equal(195, Darkest(60));
        Grow(column, 7);
        Frames(42);
        Assert.False(VirusAttackGame.dangerVirusIsClose);
        Assert.True(VirusAttackGame.dangerRedPathBlocked);
        Assert.Equal(155, Darkest(20));
        // A full chain of seven refuses another spawn and keeps its count.
        Assert.False(chain.spawn(Field<Texture2D[]>(game, "virusTexture"), Field<Texture2D[]>(game, "explodingTextureArray"), 0));
        Assert.Equal(7, chain.count());
    }

    [Fact]
    public void DefenderKillsTheVirusItTouches()
    {
        Play();
        // The later spawn pushes the older virus down to 67; once the hit virus is gone, the older
        // one closes back up to the top row at 25.
        VirusCell older = Spawn(3, 1);
        Frames(42);
        VirusCell hit = Spawn(3, 1);
        Frames(42);
        Defender.currentSpeed = 10;
        Defender.Rotation = (float)Math.PI / 2;
        // Placed 28 pixels below the newer virus with speed, the defender touches it on this
        // frame.
        Defender.Pos = hit.Pos + new Vector2(0, 28);
        Frames(1);
        Assert.True(hit.isDead);
        Assert.Equal(1, VirusSpawner.topRoots[3].count());
        Assert.Equal(25, older.destination.Y);
        // Speed is 10 less one frame's 0.2, cut to 93% by the hit, so 9.8 * 0.93 = 9.114, and the
        // one hit adds 10 to the combo.
        Assert.Equal((10 - 0.2f) * 0.93f, Defender.currentSpeed, 3);
        Assert.Equal(10, Defender.score.comboScore);
        Frames(34);
        // The dead virus fades rather than vanishing; 34 frames on, its alpha is 127.
        Assert.Equal(127, hit.color.A);
        // The frame the faded virus drops out of the list, the viruses after it still move.
        VirusCell later = Spawn(5, 1);
        Frames(40);
        // Forty frames after entering at -17 it stands at 23, so it moved on every frame.
        Assert.Equal(-17 + 40, later.Pos.Y);
    }

    [Fact]
    public void ColourCombosExplodeTurboAndFatten()
    {
        // Five type-3 viruses along the top row, swept in one launch, fill the turbo count: the
        // defender turns red and turbo time starts.
        Play();
        for (int c = 2; c < 7; c++)
            Spawn(c, 3);
        Sweep(2, 14);
        Assert.True(Defender.score.justTurboBoost);
        Assert.True(Defender.turboi > 0);
        Assert.Equal(Color.Red, Defender.color);

        // This virus lands first in column 5 and is pushed to the second row, at 67, by the red
        // spawned above it.
        VirusCell near = Spawn(5, 0);
        Frames(42);
        VirusCell[] reds = { Spawn(2, 0), Spawn(3, 0), Spawn(4, 0), Spawn(5, 0) };
        Sweep(2, 12);
        // The fourth red of the sweep explodes while the third does not, the virus below the
        // exploding one dies with it, and speed stays above 15.
        Assert.False(reds[2].isExploding);
        Assert.True(reds[3].isExploding);
        Assert.True(near.isDead);
        Assert.True(Defender.currentSpeed > 15);
        Assert.Equal(50, Defender.score.comboScore);

        Frames(100);
        for (int c = 2; c < 8; c++)
            Spawn(c, 1);
        // Six type-1 viruses give the size-up; 80 frames later the defender is at frame 10 and
        // spins 0.02 a frame instead of 0.03.
        Sweep(2, 16);
        Assert.True(Defender.score.justSizeUp);
        Frames(80);
        Assert.Equal(10, Defender.currentFrameNum);
        float r = Defender.Rotation;
        Frames(1);
        Assert.Equal(0.02f, Math.Abs(Defender.Rotation - r), 4);
    }

    [Fact]
    public void ComboIsShownWhileMovingThenBanked()
    {
        Play();
        VirusCell last = null;
        for (int c = 2; c < 5; c++)
            last = Spawn(c, 2);
        Sweep(2, 10);
        Assert.True(last.isDead);
        Assert.Equal(2, Defender.score.multiplyer);
        Assert.Equal(60, Defender.score.comboScore);
        Assert.Equal(3, Defender.score.comboHitCount);
        // Once speed has fallen to 1 or below and one more frame runs, the 60 is in the score,
        // kept as the last and highest combo with its multiplier, and the combo popup timer is
        // running.
        while (Defender.currentSpeed > 1)
            Frames(1);
        Frames(1);
        Assert.Equal(60, Defender.score.ScorePoints);
        Assert.Equal(60, Defender.score.lastComboScore);
        Assert.Equal(2, Defender.score.lastMultiplyer);
        Assert.True(Field<int>(game, "popupICombo") > 0);
        Assert.Equal(60, Defender.score.highestComboScore);
    }

    [Fact]
    public void ScoreThresholdsRaisePanicLevels()
    {
        Play();
        // The totals reach 1001, 5001 and 10001, and each step lifts the panic level by one and
        // cuts the spawn interval by 5 frames, from 30 to 25, 20 and 15.
        int[] points = { 1001, 4000, 5000 };
        int[] rates = { 25, 20, 15 };
        for (int i = 0; i < 3; i++)
        {
            Defender.score.addToScore(points[i], 3);
            Frames(1);
            Assert.Equal(i + 2, VirusAttackGame.panicLevel);
            Assert.Equal(rates[i], VirusAttackGame.virusSpawnRate);
        }
        float r = Defender.Rotation;
        Frames(1);
        // At level 4 the spin is 0.03 plus 0.02 for each of the three levels above the first.
        Assert.Equal(0.03f + 3 * 0.02f, Defender.Rotation - r, 4);
    }

    [Fact]
    public void VirusTouchingTheRedCellEndsPlay()
    {
        Play();
        VirusCell v = Spawn(8, 0);
        Frames(42);
        Vector2 defender = Defender.Pos;
        // The red cell placed 31 pixels right of a landed virus touches it, which moves play to
        // state 4; afterwards the cell and the defender stay still and the cell turns dark grey.
        VirusAttackGame.RedBloodCell.Pos = v.Pos + new Vector2(31, 0);
        Frames(1);
        Assert.Equal(4, VirusAttackGame.state);
        Vector2 cell = VirusAttackGame.RedBloodCell.Pos;
        Frames(30);
        Assert.Equal(cell, VirusAttackGame.RedBloodCell.Pos);
        Assert.Equal(defender, Defender.Pos);
        Assert.Equal(Color.DarkGray, VirusAttackGame.RedBloodCell.color);
    }

    [Fact]
    public void AfterGameOverTheHighScoreIsSavedAndTheGameResets()
    {
        Play();
        // A score of 500 against the fresh folder's zero is saved on the next release, which shows
        // state 5. The release after that returns to the title with viruses, score, position,
        // level, spawn rate and music back at their start values.
        Defender.score.addToScore(500, 3);
        Frames(1);
        VirusAttackGame.RedBloodCell.Pos = Spawn(8, 0).Pos + new Vector2(31, 0);
        Frames(1);
        Assert.Equal(4, VirusAttackGame.state);
        Release(Keys.Space);
        Assert.Equal(5, VirusAttackGame.state);
        Assert.Equal(500, HighScore.Load("highScore.xml").highScore);
        Release(Keys.Space);
        Assert.Equal(0, VirusAttackGame.state);
        Assert.Equal(0, VirusCount());
        Assert.Equal(0, Defender.score.ScorePoints);
        Assert.Equal(new Vector2(400, 300), Defender.Pos);
        Assert.Equal(1, VirusAttackGame.panicLevel);
        Assert.Equal(30, VirusAttackGame.virusSpawnRate);
        Assert.False(Field<bool>(game, "musicPlaying"));
        Assert.True(Field<Cue>(game, "musicCue").IsStopped);
    }

    [Fact]
    public void PauseAndLostFocusFreezePlayAndMusic()
    {
        Play();
        // One frame of play starts the music, so there is a cue to pause.
        Frames(1);
        Cue music = Field<Cue>(game, "musicCue");
        Release(Keys.P);
        // Frames while paused leave the spawn counter alone, and neither frame of the second P
        // release advances it; play resumes on the frame after.
        int spawnI = VirusAttackGame.virusSpawnI;
        Frames(5);
        Assert.True(music.IsPaused);
        Release(Keys.P);
        Assert.Equal(spawnI, VirusAttackGame.virusSpawnI);
        Frames(1);
        Assert.Equal(spawnI + 1, VirusAttackGame.virusSpawnI);
        Assert.False(music.IsPaused);

        // MonoGame's platform holds the window's active flag. Setting it false through reflection
        // acts as lost focus, freezing play and pausing the music until it is set back.
        object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
        PropertyInfo active = platform.GetType().GetProperty("IsActive");
        active.SetValue(platform, false);
        Frames(5);
        Assert.Equal(spawnI + 1, VirusAttackGame.virusSpawnI);
        Assert.True(music.IsPaused);
        active.SetValue(platform, true);
        Frames(1);
        Assert.Equal(spawnI + 2, VirusAttackGame.virusSpawnI);
        Assert.False(music.IsPaused);
    }

    [Fact]
    public void MusicStartsOnTheFirstPlayFrame()
    {
        Play();
        // The cue field is still null when the play screen first shows; the first update in play
        // starts music1.
        Assert.Null(Field<Cue>(game, "musicCue"));
        Frames(1);
        Cue music = Field<Cue>(game, "musicCue");
        Assert.Equal("music1", music.Name);
        Assert.True(music.IsPlaying);
    }

    [Fact]
    public void EscapeQuitsAndRightAltEnterTogglesFullScreen()
    {
        Start();
        bool exiting = false;
        game.Exiting += (s, e) => exiting = true;
        // RightAlt with Enter over two frames switches to full screen, and Escape raises the
        // Exiting event on the next update.
        Hold(Keys.RightAlt, Keys.Enter);
        Frames(2);
        Assert.True(VirusAttackGame.Graphics.IsFullScreen);
        Hold(Keys.Escape);
        Frames(1);
        Assert.True(exiting);
    }

    [Fact]
    public void CollisionIntersectsStrictlyAndTouchesAtEdges()
    {
        Rectangle a = new Rectangle(0, 0, 10, 10);
        Rectangle overlap = new Rectangle(9, 9, 10, 10);
        Rectangle edge = new Rectangle(10, 0, 10, 10);
        Rectangle corner = new Rectangle(10, 10, 10, 10);
        Rectangle apart = new Rectangle(11, 0, 10, 10);
        // Intersects needs a shared area, so rectangles meeting at an edge or a corner do not
        // count, while Touches counts them; a one-pixel gap fails both.
        Assert.True(Collision.Intersects(a, overlap) && Collision.Touches(a, overlap));
        Assert.False(Collision.Intersects(a, edge) || Collision.Intersects(a, corner));
        Assert.True(Collision.Touches(a, edge) && Collision.Touches(a, corner));
        Assert.False(Collision.Intersects(a, apart) || Collision.Touches(a, apart));
    }
}
