using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FullVirusPanic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The game keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game in a folder of its own (settings.xml and highScore.xml land there), steps it
/// one Update and Draw at a time and holds keys through MonoGame's keyboard.
/// </summary>
public abstract class GameHarness : IDisposable
{
    static readonly MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);
    protected readonly string dir = Directory.CreateTempSubdirectory().FullName;
    protected VirusAttackGame game;

    protected GameHarness()
    {
        Directory.SetCurrentDirectory(dir);
    }

    protected static Defender Defender => VirusAttackGame.Defender;

    protected void Start()
    {
        Stop();
        // What a new process starts with.
        VirusAttackGame.state = 0;
        VirusAttackGame.panicLevel = 1;
        VirusAttackGame.virusSpawnRate = 30;
        VirusAttackGame.virusSpawnI = 0;
        game = new VirusAttackGame();
        game.RunOneFrame();
        game.IsFixedTimeStep = false;
    }

    /// <summary>Title, story, instructions, then play.</summary>
    protected void Play()
    {
        Start();
        for (int i = 0; i < 3; i++)
            Release(Keys.Space);
    }

    protected static void Hold(params Keys[] keys)
    {
        setKeys.Invoke(null, new object[] { new List<Keys>(keys) });
    }

    protected void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            game.RunOneFrame();
    }

    protected void Release(Keys key)
    {
        Hold(key);
        Frames(1);
        Hold();
        Frames(1);
    }

    protected static T Field<T>(object o, string name)
    {
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    protected static int VirusCount()
    {
        int n = 0;
        foreach (VirusChain c in VirusSpawner.topRoots)
            n += c.count();
        foreach (VirusChain c in VirusSpawner.botRoots)
            n += c.count();
        return n;
    }

    /// <summary>Spawns a virus into a top chain with the game's own textures; only the test spawns after it.</summary>
    protected VirusCell Spawn(int column, int type)
    {
        VirusAttackGame.virusSpawnRate = int.MaxValue;
        VirusChain chain = VirusSpawner.topRoots[column];
        Assert.True(chain.spawn(Field<Texture2D[]>(game, "virusTexture"), Field<Texture2D[]>(game, "explodingTextureArray"), type));
        return Field<LinkedList<VirusCell>>(chain, "vChain").First.Value;
    }

    /// <summary>Spawns into a top chain a row at a time until it holds length viruses.</summary>
    protected void Grow(int column, int length)
    {
        VirusChain chain = VirusSpawner.topRoots[column];
        while (chain.count() < length)
        {
            if (!chain.isBroken())
                Spawn(column, 0);
            Frames(1);
        }
    }

    /// <summary>Charges fully, then launches the defender along the top row from just left of a column, facing right.</summary>
    protected void Sweep(int column, int frames)
    {
        Hold(Keys.Down);
        Frames(120);
        Defender.Pos = new Vector2(column * 44 + 25 - 45, 25);
        Hold();
        for (int i = 0; i < frames; i++)
        {
            Defender.Rotation = -0.03f;
            Frames(1);
        }
    }

    void Stop()
    {
        Hold();
        // The sounds are freed while their game's OpenAL is up. Left to the static pool or to
        // finalizers, they would stop or delete the next game's sources and buffers that reuse
        // their ids.
        if (game != null)
        {
            Sound.Shutdown();
            foreach (string name in new[] { "musicSoundBank", "musicWaveBank", "musicAudioEngine" })
                Field<IDisposable>(game, name).Dispose();
        }
        Type pool = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
        foreach (string name in new[] { "_playingInstances", "_pooledInstances" })
        {
            List<SoundEffectInstance> list = (List<SoundEffectInstance>)pool.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (SoundEffectInstance instance in list.ToArray())
                instance.Dispose();
            list.Clear();
        }
        game?.Dispose();
        game = null;
        // Disposing a game shuts OpenAL down for good unless the sound system is marked new again.
        typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
    }

    public void Dispose()
    {
        Stop();
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(dir, true);
    }
}
