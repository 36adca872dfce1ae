/*
 * Static wrapper over an XACT audio engine, wave bank and sound bank. Initialize must run before
 * Play. Update should be called each frame so the engine can progress, and Shutdown disposes the
 * banks and then the engine, in reverse order of creation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FullVirusPanic
{
    public static class Sound
    {
        private static AudioEngine engine;
        private static WaveBank wavebank;
        private static SoundBank soundbank;

        /// <summary>
        /// Gets a new cue on each call and returns it so the caller can stop it later.
        /// </summary>
        public static Cue Play(string name)
        {
            Cue cue = soundbank.GetCue(name);
            cue.Play();
            return cue;
        }

        public static void Stop(Cue cue)
        {
            // Stops at once, with no release or fade.
            cue.Stop(AudioStopOptions.Immediate);
        }

        public static void Initialize()
        {
            engine = new AudioEngine("gameaudio.xgs");
            wavebank = new WaveBank(engine, "Wave Bank.xwb");
            soundbank = new SoundBank(engine, "Sound Bank.xsb");
        }

        public static void Update()
        {
            engine.Update();
        }

        public static void Shutdown()
        {
            soundbank.Dispose();
            wavebank.Dispose();
            engine.Dispose();
        }
    }
}
