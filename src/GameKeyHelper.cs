/*
 * Turns the three keys bound in VirusAttackGame.Settings into static flags for held, pressed this
 * frame and released this frame. update must be called once per frame with the current keyboard
 * state. The just-pressed and just-released flags last only until the next update. Bindings are
 * read on every call, so a changed binding takes effect the next frame.
 */
using Microsoft.Xna.Framework.Input;

namespace FullVirusPanic
{
    public class GameKeyHelper
    {
        private static bool player1AjustReleased = false;
        public static bool player1AOnRelease { get { return player1AjustReleased; } }
        private static bool player1AisDown = false;
        public static bool player1AHeldDown { get { return player1AisDown; } }
        private static bool player1AjustPressed = false;
        public static bool play1AOnPress { get { return player1AjustPressed; } }
        private static bool player1AisUp = false;

        private static bool player1BjustReleased = false;
        public static bool player1BOnRelease { get { return player1BjustReleased; } }
        private static bool player1BisDown = false;
        public static bool player1BHeldDown { get { return player1BisDown; } }
        private static bool player1BjustPressed = false;
        public static bool play1BOnPress { get { return player1BjustPressed; } }
        private static bool player1BisUp = false;


        private static bool pauseJustReleased = false;
        public static bool pauseOnRelease { get { return pauseJustReleased; } }
        private static bool pauseIsDown = false;
        public static bool pauseHeldDown { get { return pauseIsDown; } }
        private static bool pauseJustPressed = false;
        public static bool pauseOnPress { get { return pauseJustPressed; } }
        private static bool pauseIsUp = false;



        public static void update(KeyboardState keyState)
        {
            updateKey(keyState, VirusAttackGame.Settings.Player1A, ref player1AisDown, ref player1AisUp, ref player1AjustPressed, ref player1AjustReleased);
            updateKey(keyState, VirusAttackGame.Settings.Player1B, ref player1BisDown, ref player1BisUp, ref player1BjustPressed, ref player1BjustReleased);
            updateKey(keyState, VirusAttackGame.Settings.Pause, ref pauseIsDown, ref pauseIsUp, ref pauseJustPressed, ref pauseJustReleased);
        }
        /// <summary>
        /// isUp and isDown remember the previous state. For example, when a key goes down after an
        /// up frame, justPressed is set and isUp is cleared; the next held frame sets nothing; on
        /// release justReleased is set. Both start false, so a key already held at startup only
        /// counts as pressed after it has been released once.
        /// </summary>
        private static void updateKey(KeyboardState keyState, Keys key, ref bool isDown, ref bool isUp, ref bool justPressed, ref bool justReleased)
        {
            // Cleared on every call so each edge flag is true for only one frame.
            justReleased = false;
            justPressed = false;
            if (keyState.IsKeyDown(key))
            {
                isDown = true;
            }
            if (keyState.IsKeyUp(key))
            {
                isUp = true;
            }
            if (isDown && keyState.IsKeyUp(key))
            {
                justReleased = true;
                isDown = false;
            }
            if (isUp && keyState.IsKeyDown(key))
            {
                justPressed = true;
                isUp = false;
            }
        }
    }
}
