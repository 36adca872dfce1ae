/*
 * Moves a tinted, animated sprite one fixed step per axis toward a destination, loops its frames
 * while alive, and on death either fades out or plays an explosion before removing itself from the
 * game's virus list. The constructor sets textures, hull, bounding sphere and a private
 * SpriteBatch, then init tints by type. Each update moves, tests contact with the red blood cell,
 * runs the alive, fading or exploding branch, then calls the base update. killself starts the
 * death path; which death branch runs depends on isExploding at each update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FullVirusPanic
{
    public class VirusCell : DrawableSprite
    {
        public int type;
        public Vector2 destination;
        public Vector2 prevDest;
        public Texture2D[] textureArray;
        public int currentFrameNum;
        public int totalNumOfFrames;
        public int frameTimeri;
        public int frameTimerDur = 6;
        public bool isDead;
        public int deadTimeri;
        public int deadTimerDur = 70;

        public Texture2D[] explodingTextureArray;
        public bool isExploding;
        public int explodingFramei;
        public int explodingFrameTotal = 30;


        public VirusCell(Game game, Texture2D[] vtexture, Texture2D[] expTexArray, int type, Vector2 position)
            : base(game)
        {
            textureArray = vtexture;
            texture = textureArray[0];
            explodingTextureArray = expTexArray;
            // The last texture is left out of the living loop and serves as the dead frame; with 5
            // textures, frames 0 to 3 cycle and texture 4 shows while fading.
            totalNumOfFrames = textureArray.Length - 1;
            RotationOrigin = new Vector2(texture.Width / 2f, texture.Height / 2f);

            CalcHull();
            boundingSphere.Center = new Vector3(pos, 0);
            // Half the texture's diagonal, so the sphere covers the sprite at any rotation; a 30
            // by 40 texture gives radius 25.
            boundingSphere.Radius = ((float)Math.Sqrt((texture.Width * texture.Width) + (texture.Height * texture.Height))) / 2f;

            mSpriteBatch = new SpriteBatch(VirusAttackGame.Graphics.GraphicsDevice);
            this.type = type;
            Pos = position;
            destination = position;
            prevDest = destination;
            // Runs after type is assigned because init chooses the tint from it.
            init();
        }

        private void init()
        {
            // A type other than 0 to 3 keeps whatever color the base class holds.
            if (type == 0)
            {
                color = Color.Red;
            }
            if (type == 1)
            {
                color = Color.Violet;
            }
            if (type == 2)
            {
                color = Color.Gold;
            }
            if (type == 3)
            {
                color = Color.SkyBlue;
            }
            mHorizontalSpeed = 1;
            mVerticalSpeed = 1;
            mHorizontalSpeedCoef = 1;
            mVerticalSpeedCoef = 1;
            clockWise = true;
        }

        public override void loadGraphics()
        {
            base.loadGraphics();
        }

        public override void update()
        {
            // Each axis off its target moves a fixed step of speed times coef per update, whatever
            // the remaining distance.
            if (Pos.Y != destination.Y || Pos.X != destination.X)
            {
                // With speed 1 and coefficients 1, moving from (10,10) to (13,10) gives a step of
                // (+1,0) each update.
                float xD = destination.X - pos.X;
                if (xD > 0)
                {
                    xD = mHorizontalSpeed;
                }
                else if (xD < 0)
                {
                    xD = -mHorizontalSpeed;
                }
                float yD = destination.Y - pos.Y;
                if (yD > 0)
                {
                    yD = mVerticalSpeed;
                }
                else if (yD < 0)
                {
                    yD = -mVerticalSpeed;
                }

                // The coefficient scales the signed step, so the actual move per axis is speed
                // times coefficient.
                Pos = new Vector2(pos.X + (xD*mHorizontalSpeedCoef), pos.Y + (yD*mVerticalSpeedCoef));
            }

            //check intersection
            if (DrawableSprite.intersectRotating(this, VirusAttackGame.RedBloodCell))
            {
                // A cell that is only fading after death cannot end the game; a live or exploding
                // one sets state 4.
                if (!isDead || isExploding)
                {
                    VirusAttackGame.state = 4;
                }
                
            }
            if (isDead)
            {
                if (isExploding)
                {
                    // Indexes reach explodingFrameTotal minus 1, so the explosion array needs at
                    // least 30 textures.
                    if (explodingFramei < explodingFrameTotal)
                    {
                        if (explodingFramei > 15)
                        {
                            frameTimerDur = 2;
                        }
                        else if (explodingFramei < 3)
                        {
                            frameTimerDur = 2;
                        }
                        frameTimeri++;
                        if (frameTimeri >= frameTimerDur)
                        {
                            frameTimeri = 0;
                            texture = explodingTextureArray[explodingFramei];
                            RotationOrigin = new Vector2(texture.Width / 2f, texture.Height / 2f);
                            // Past frame 10 each new frame has an even chance of a random tint;
                            // Next(255) yields 0 to 254 per channel.
                            if ((explodingFramei > 10) && (VirusAttackGame.ran.Next(2) == 0))
                            {
                                color = new Color(VirusAttackGame.ran.Next(255), VirusAttackGame.ran.Next(255), VirusAttackGame.ran.Next(255));
                            }
                            else
                            {
                                color = Color.White;
                            }
                            explodingFramei++;
                        }
                    }
                    else
                    {
                        // After removal the SpriteBatch is disposed, so draw must not run for this
                        // cell again.
                        VirusAttackGame.VirusList.removeVirus(this);
                        VirusAttackGame.VirusList.removeExplodingVirus(this);
                        mSpriteBatch.Dispose();
                    }
                }
                else
                {
                    if (deadTimeri < deadTimerDur)
                    {
                        deadTimeri++;
                        texture = textureArray[textureArray.Length - 1];
                        // Alpha falls linearly in integer steps; at deadTimeri 35 of 70 it is
                        // (35*255)/70 = 127, and 0 at 70.
                        color = new Color(color.R, color.G, color.B, (byte)((((deadTimerDur - deadTimeri) * 255) / deadTimerDur)));
                    }
                    else
                    {
                        VirusAttackGame.VirusList.removeVirus(this);
                        mSpriteBatch.Dispose();
                    }
                }
            }
            else
            {
                updateFrame();
            }
            base.update();
        }

        private void updateFrame()
        {
            frameTimeri++;
            if (frameTimeri >= frameTimerDur)
            {
                frameTimeri = 0;
                currentFrameNum++;
                // Wraps before reaching the dead frame, keeping it out of the living loop.
                if (currentFrameNum == totalNumOfFrames)
                {
                    currentFrameNum = 0;
                }
                texture = textureArray[currentFrameNum];
            }
        }


        public override void draw()
        {
            // NonPremultiplied blending applies the straight alpha set during the fade.
            mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            mSpriteBatch.Draw(
                texture,
                new Rectangle(
                    (int)pos.X,
                    (int)pos.Y,
                    texture.Width,
                    texture.Height),
                new Rectangle(0, 0, texture.Width, texture.Height),
                color,
                Rotation,
                RotationOrigin,
                SpriteEffects.None,
                0f);
            mSpriteBatch.End();
            base.draw();
        }

        public void killself()
        {
            isDead = true;
            // Setting the destination to the current position stops further movement.
            destination = pos;
        }
    }
}
