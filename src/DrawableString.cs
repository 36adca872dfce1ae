/*
 * Draws a string in a bitmap font at a fixed spot and changes its alpha by one step per call, so
 * every duration is counted in calls. Nothing is drawn until startDrawing. drawFade is a single
 * fading pass that disarms itself when it ends. drawFadeInFadeOut moves through the three
 * fadeState stages, and reset makes it ready to run again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace FullVirusPanic
{
    public class DrawableString
    {
        BitmapFont font;
        string str;
        int dur;
        int i = 0;
        bool start = false;
        Color col;
        int X, Y;


        int fadeInDur = 50;
        int fadeOutDur = 50;

        int fadeIni = 0;
        int fadeOuti = 0;
        int fadeState = 0; //0 for fade in, 1 for hold, 2 for fade out

        public DrawableString(string s, int duration, int x, int y, BitmapFont f, Color c)
        {
            str = s;
            dur = duration;
            font = f;
            col = c;
            X = x;
            Y = y;
        }

        public void startDrawing() {
            start=true;
        }
        public void drawFade()
        {
            if (start && i < dur)
            {
                i++;
                // Full alpha for the first half, then alpha is (dur-i)*255/dur/2. Example with dur
                // 100: at i=50, 12750/100/2 gives 63, and at i=99 it gives 1.
                if (i < dur / 2)
                {
                    font.DrawString(X, Y, new Color(col.R, col.G, col.B), str);
                }
                else
                {
                    font.DrawString(X, Y, new Color(col.R, col.G, col.B, (byte)((dur - i) * 255 / dur / 2)), str);
                }
            }
            else if (start)
            {
                // After dur calls it stops and clears the counter, so startDrawing can run it
                // again.
                i = 0;
                start = false;
            }
        }

        public void drawFadeInFadeOut()
        {
            // Fade-in over 50 calls: alpha goes 5, 10 and so on up to 255, and then the hold stage
            // begins.
            if (start && fadeIni < fadeInDur && fadeState == 0)
            {
                fadeIni += 1;
                font.DrawString(X, Y, new Color(col.R, col.G, col.B, (byte)((fadeIni) * 255 / fadeInDur)), str);
                if (fadeIni == fadeInDur)
                {
                    fadeState = 1;
                }
            }
            else if (start && i < dur && fadeState == 1)
            {
                i++;
                font.DrawString(X, Y, col, str);
                if (i == dur)
                {
                    fadeState = 2;
                }
            }
            else if (start && fadeOuti < fadeOutDur && fadeState == 2)
            {
                fadeOuti += 1;
                font.DrawString(X, Y, new Color(col.R, col.G, col.B, (byte)((fadeOutDur - fadeOuti) * 255 / fadeOutDur)), str);
            }
        }
        public void reset()
        {
            fadeState = 0;
            fadeIni = 0;
            fadeOuti = 0;
            i = 0;
            start = false;
        }
    }
}
