/*
 * Moves an animated sprite leftward across the middle of the window, from 100 pixels past the
 * right edge to 100 pixels before the left edge, then puts it back at the right and starts over.
 * Each update steps the position toward destination and advances a timer that cycles through the
 * 18 loaded frames. Draw renders the current frame centred on the position. loadGraphics must run
 * before update or draw, because it fills the frame array and creates the sprite batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FullVirusPanic
{
    public class RedBloodCell : DrawableSprite
    {
        /// <summary>
        /// Update compares this X to the position for exact equality, so every step must land on it
        /// exactly. With both speed values at 1 and whole-pixel start and end points, the pass
        /// takes width + 200 steps.
        /// </summary>
        public Vector2 destination;
        public int currentFrameNum = 0;
        /// <summary>
        /// Counts updates since the last frame change. Every frameTimerDur updates the frame
        /// advances, so a full 18-frame loop takes 126 updates.
        /// </summary>
        public int frameTimeri = 0;
        Texture2D[] textureArray = new Texture2D[18];
        public int totalNumOfFrames = 18;
        public int frameTimerDur = 7;
        public RedBloodCell(Game game)
            : base(game)
        {
            destination = new Vector2(-100, game.Window.ClientBounds.Height / 2);
            init();
        }
        public void init()
        {
            
           
            // Starts 100 pixels past the right edge, at half the client height (integer division).
            Pos = new Vector2(game.Window.ClientBounds.Width + 100, game.Window.ClientBounds.Height / 2);
         
            mHorizontalSpeed = 1;
            mVerticalSpeed = 1;
            mHorizontalSpeedCoef = 1;
            mVerticalSpeedCoef = 1;
            color = Color.White;
        }
        public override void loadGraphics()
        {
            mSpriteBatch = new SpriteBatch(VirusAttackGame.Graphics.GraphicsDevice);
            for (int i = 0; i < totalNumOfFrames; i++)
            {
                // The frame files are numbered from 1, so index i loads red_(i + 1).
                textureArray[i] = VirusAttackGame.Content.Load<Texture2D>
                    ("graphics/REDtransport/red_" + (i + 1));
            }
            texture = textureArray[0];
            // With the origin at the texture centre, draw places the middle of the frame at pos.
            this.RotationOrigin = new Vector2(texture.Width / 2f, texture.Height / 2f);
            CalcHull();
            boundingSphere.Center = new Vector3(pos, 0);
            // Half the texture diagonal, so the sphere encloses the whole rectangle at any
            // rotation; for example, a 60 by 80 texture gives radius 50.
            boundingSphere.Radius = (float)Math.Sqrt(texture.Width * texture.Width + texture.Height * texture.Height) / 2;
            base.loadGraphics();
        }
        public override void update()
        {
            if (Pos.X != destination.X)
            {
                // Only the sign of the gap is used. The step size comes from mHorizontalSpeed,
                // scaled by mHorizontalSpeedCoef.
                float dif = destination.X - pos.X;
                if (dif > 0)
                {
                    dif = mHorizontalSpeed;
                }
                else 
                {
                    dif = -mHorizontalSpeed;
                }
                Pos = new Vector2(pos.X + dif * mHorizontalSpeedCoef, pos.Y);
            }
            else 
            {
                // The destination has been reached, so the cell goes back to the right edge for
                // another pass.
                Pos = new Vector2(game.Window.ClientBounds.Width + 100, game.Window.ClientBounds.Height / 2);
                destination = new Vector2(-100, game.Window.ClientBounds.Height / 2);
            }
            updateFrame();
            base.update();
        }
        void updateFrame()
        {
            frameTimeri++;
            // The test is equality, not >=, so the timer must start below frameTimerDur.
            if (frameTimeri == frameTimerDur)
            {
                frameTimeri = 0;
                currentFrameNum++;
                if (currentFrameNum == totalNumOfFrames)
                {
                    currentFrameNum = 0;
                }
                texture = textureArray[currentFrameNum];
            }
        }
        public override void draw()
        {
            mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The source rectangle covers the whole texture, and with RotationOrigin this makes
            // pos the centre of the drawn frame.
            mSpriteBatch.Draw(texture, new Rectangle((int)(pos.X), (int)(pos.Y), texture.Width, texture.Height), new Rectangle(0, 0, texture.Width, texture.Height), color, Rotation, RotationOrigin, SpriteEffects.None, 0.0f);
            mSpriteBatch.End();
            base.draw();
        }

    }
}
