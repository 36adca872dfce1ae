/*
 * Drives the player's defender sprite, which spins all the time, builds a charge while B is held
 * and on release dashes the way it faces, slowing every frame. Each update first runs the grow,
 * hold and shrink cycle while the score flags a size-up, then reads input, then moves, tints and
 * clamps the sprite. The methods share currentSpeed, storedCharge, maxCharge, rotationSpeed and
 * several frame counters. knockBack sets straightMovei to zero, which holds the heading fixed for
 * straightMoveDur updates and blocks launching. Timed effects started by flags on score are
 * cleared here when they run out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace FullVirusPanic {
    public class Defender : DrawableSprite {

        /// <summary>
        /// The counters below rise by one per update call, so every duration is measured in
        /// updates.
        /// </summary>
        public int currentFrameNum;
        public int frameTimeri;
        public int fati;
        public int turboi;
        /// <summary>
        /// Grows while B is held and is capped at maxCharge. It is zeroed on launch and during
        /// knockback, and turbo pins it at maxCharge.
        /// </summary>
        private float storedCharge;
        public float currentSpeed;
        private bool charging;
        public Score score;
        /// <summary>
        /// The heading, cos and sin of the rotation, refreshed each update except during knockback,
        /// when the old heading is kept.
        /// </summary>
        private double directionX;
        private double directionY;

        // for fatty virus
        private Texture2D[] textureArray = new Texture2D[11];
        /// <summary>
        /// Lets the spin speed come back after shrinking: with rotationSpeed 0.03 this holds 0.01,
        /// the sprite spins at 0.02 while large, and 0.03 returns at frame 0.
        /// </summary>
        private float tempFatSpinDiff;

        #region constants

        /// <summary>
        /// Must not exceed textureArray's length of 11, or loading and indexing would run past the
        /// array.
        /// </summary>
        public int totalNumOfFrames = 11;
        public int frameTimerDur = 7;
        public int fatDur = 700;
        public int turboDur = 350;
        private float chargeRate = 0.17f;
        private float maxChargeFatDeduction = 5f;
        /// <summary>
        /// The charge cap is 20, lowered to 15 while the defender is at full size.
        /// </summary>
        private float maxCharge = 20f;
        private float decel = 0.2f;
        /// <summary>
        /// Starting equal to straightMoveDur means no knockback is in progress.
        /// </summary>
        private int straightMovei = 100;
        private int straightMoveDur = 100;
        private float fatSpinSpeed = 0.02f;
        #endregion


        //start defender at top middle
        public Defender(Game game)
            : base(game) {
                init(new Vector2(0, 0));
        }

        public Defender(Game game, Vector2 position)
            : base(game) {
                init(position);
        }

        // animations were imoprted wrong, so actual frame quantity is 11ish not 17
        public void init(Vector2 position) {
            Pos = position;
            color = Color.White;
            mHorizontalSpeed = 0;
            mVerticalSpeed = 0;
            mHorizontalSpeedCoef = 1;
            mVerticalSpeedCoef = 1;
            rotationSpeed = 0.03f;
            clockWise = true;

            // for defender
            currentSpeed = 0;
            score = new Score();
            currentFrameNum = 0;
            frameTimeri = 0;
            fati = 0;
            turboi = 0;
            storedCharge = 0;
            straightMovei = straightMoveDur;
            tempFatSpinDiff = 0f;
            resetTexture();
        }

        public override void loadGraphics() {
            mSpriteBatch = new SpriteBatch(VirusAttackGame.Graphics.GraphicsDevice);
            // for fatty
            for (int i = 0; i < totalNumOfFrames; i++) {
                // Names run from def_grow_1 to def_grow_11 and go into slots 0 to 10.
                textureArray[i] = VirusAttackGame.Content.Load<Texture2D>("graphics/Defender/def_grow_" + (i + 1));
            }
            // reset to original texture
            resetTexture();

            base.loadGraphics();
        }


        private void resetTexture() {
            // used it because loadGraphics gets called in every parent class
            if (textureArray[0] != null) {
                texture = textureArray[0];
                RotationOrigin = new Vector2(texture.Width / 2f, texture.Height / 2f);
                CalcHull();
                boundingSphere.Center = new Vector3(pos, 0);
                // The radius is half the texture's diagonal, so a 40 by 30 texture gives 25.
                boundingSphere.Radius = (float)Math.Sqrt(texture.Width * texture.Width + texture.Height * texture.Height) / 2;

            }
        }
        public override void update() {

            if (score.justSizeUp) {
                fatDefender();
            }
            CheckKeyboardInput(VirusAttackGame.KeyState);

            UpdateSprite();

            base.update();
        }
        // size up and size down
        private void fatDefender() {
            // keep updating size until max size is reached
            if (currentFrameNum != totalNumOfFrames - 1 && fati == 0) {
                frameTimeri++;

                // This is tied to the frame index, not to a single call, so it fires on every call
                // while frame 1 is showing.
                if (currentFrameNum == 1) {
                    Sound.Play("grow2");
                }

                if (frameTimeri == frameTimerDur) {
                    frameTimeri = 0;
                    currentFrameNum++;
                    texture = textureArray[currentFrameNum];

                    // reached max size
                    if (currentFrameNum == totalNumOfFrames - 1) {
                        CalcHull();
                        VirusAttackGame.drawString_goFatty.startDrawing();

                        tempFatSpinDiff = rotationSpeed - fatSpinSpeed;
                        rotationSpeed = fatSpinSpeed;
                    }
                }

            }
            // at max size until fatDur
            else if (fati < fatDur) {
                fati++;
                // if this is the first frame of max size. 
                if (fati == 1) {
                    // decrease max charge
                    maxCharge = maxCharge - maxChargeFatDeduction;
                }


            } else {
                // True only on the calls made before the first shrink step.
                if (currentFrameNum == totalNumOfFrames - 1) {
                    Sound.Play("shrink2");
                }
                frameTimeri++;
                if (frameTimeri == frameTimerDur) {
                    frameTimeri = 0;
                    currentFrameNum--;
                    texture = textureArray[currentFrameNum];

                    // Back at the base frame, the spin speed and cap are restored and the flag and
                    // counters cleared, so a later size-up starts from the beginning.
                    if (currentFrameNum == 0) {
                        rotationSpeed += tempFatSpinDiff;
                        maxCharge = maxCharge + maxChargeFatDeduction;

                        score.justSizeUp = false;
                        frameTimeri = 0;
                        fati = 0;
                        CalcHull();
                    }
                }
            }


        }

        public override void draw() {
            mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Drawing at pos with RotationOrigin at the texture centre makes pos the sprite's
            // centre.
            mSpriteBatch.Draw(texture, new Rectangle((int)pos.X, (int)pos.Y, texture.Width, texture.Height),
                            new Rectangle(0, 0, texture.Width, texture.Height), color, Rotation, RotationOrigin, SpriteEffects.None, 0);

            mSpriteBatch.End();

            base.draw();
        }

        /// <summary>
        /// Scales the current dash speed, so 0.5 halves it.
        /// </summary>
        public void multSpeed(float f) {
            currentSpeed = currentSpeed * f;
        }

        private void CheckKeyboardInput(KeyboardState keyState) {

            keyState = Keyboard.GetState();

            // Releasing A reverses the spin direction.
            if (GameKeyHelper.player1AOnRelease) {
                clockWise = !clockWise;
                Sound.Play("changedirection");
            }
            if (GameKeyHelper.player1BHeldDown) {
                // At 0.17 per update the cap of 20 is reached after about 118 updates.
                storedCharge += chargeRate;
                if (storedCharge > maxCharge) {
                    storedCharge = maxCharge;
                }
                if (storedCharge == 2 * chargeRate) {
                    Sound.Play("charge");
                }
                charging = true;
            } else if (GameKeyHelper.player1BOnRelease && straightMovei >= straightMoveDur) {
                currentSpeed = storedCharge;
                charging = false;
                storedCharge = 0;
                mHorizontalSpeedCoef = 1;
                mVerticalSpeedCoef = 1;
                // The release sound plays only above half the cap, for example above 10.
                if (currentSpeed > maxCharge / 2) {
                    Sound.Play("whitebloodcellrelease");
                }


            }

            if (currentSpeed > 0) {
                // Speed falls by 0.2 per update, so a full dash at 20 fades over about 100
                // updates.
                currentSpeed -= decel;
            }

            // player2
            Keys[] pk = keyState.GetPressedKeys();
            for (int i = 0; i < pk.Length; i++) {
                if (pk[i] == Keys.A) {
                    pos.X += -2;
                }
                if (pk[i] == Keys.D) {
                    pos.X += 2;
                }

                if (pk[i] == Keys.W) {
                    pos.Y += -2;
                }
                if (pk[i] == Keys.S) {
                    pos.Y += 2;
                }
            }
            // game
            if (keyState.IsKeyDown(Keys.Escape)) {
                game.Exit();
            }



        }


        private void UpdateSprite() {


            if (clockWise) {
                Rotation += rotationSpeed;

            } else {
                Rotation -= rotationSpeed;

            }
            // For the first 33 updates of a knockback (100 / 3 in integer division), the spin gets
            // an extra push that fades: 0.66 radians at step 0, 0.02 at step 32.
            if (straightMovei < straightMoveDur / 3) {
                if (clockWise) {
                    rotation += 0.02f * (straightMoveDur / 3 - straightMovei);
                } else {
                    rotation -= 0.02f * (straightMoveDur / 3 - straightMovei);
                }

            }

            // The % operator keeps the sign, so the rotation stays between -2π and 2π.
            Rotation %= MathHelper.TwoPi;

            // During knockback the stored heading is reused and the charge is discarded. Speeds
            // are cut to whole numbers, so 0.6 × 3 = 1.8 moves 1 pixel.
            if (straightMovei < straightMoveDur) {
                mHorizontalSpeed = (int)(directionX * currentSpeed);
                mVerticalSpeed = (int)(directionY * currentSpeed);
                straightMovei++;
                storedCharge = 0;
            } else {
                directionX = Math.Cos(rotation);
                directionY = Math.Sin(rotation);
                mHorizontalSpeed = (int)(directionX * currentSpeed);
                mVerticalSpeed = (int)(directionY * currentSpeed);

            }


            // The turbo message starts once, at turboi 0. Then the charge is held at the cap for
            // turboDur (350) updates, and the flag is cleared at the end.
            if (score.justTurboBoost) {
                if (turboi == 0) {
                    VirusAttackGame.drawString_turbo.startDrawing();
                }
                if (turboi < turboDur) {
                    turboi++;
                    storedCharge = maxCharge;
                    if (turboi == turboDur) {
                        score.justTurboBoost = false;
                        turboi = 0;
                    }
                }
            }

            // The coefficients flip to -1 on bounces and knockback, which reverses travel on that
            // axis.
            this.Pos = new Vector2(this.pos.X + this.mHorizontalSpeed * this.mHorizontalSpeedCoef, this.pos.Y + this.mVerticalSpeed * this.mVerticalSpeedCoef);

            color = Color.White;
            if (charging) {
                // Green and blue fade as the charge rises: half of a 20 cap gives (255, 127, 127).
                color = new Color(255, (byte)(255.0f - (storedCharge / maxCharge * 255.0f)), (byte)(255 - (storedCharge / maxCharge * 255.0f)));
            }
            // Random colours during knockback take the place of the charge tint, and turbo red
            // shows only when no knockback is running.
            if (straightMovei < straightMoveDur) {
                color = new Color(VirusAttackGame.ran.Next(255), VirusAttackGame.ran.Next(255), VirusAttackGame.ran.Next(255));
            } else if (score.justTurboBoost && turboi < turboDur) {
                color = Color.Red;
            }

            CheckBoundaryCollision();
        }

        /// <summary>
        /// Holds the position 25 pixels inside the window and reverses the axis coefficient on
        /// contact. This caller ignores the returned flag.
        /// </summary>
        private bool CheckBoundaryCollision() {
            bool collision = false;

            int rightBound = game.Window.ClientBounds.Width - 25;
            int leftBound = 25;

            int bottomBound = game.Window.ClientBounds.Height - 25;
            int topBound = 25;

            if (pos.X > rightBound) {
                mHorizontalSpeedCoef *= -1;
                pos.X = rightBound;
                collision = true;
            } else if (pos.X < leftBound) {
                mHorizontalSpeedCoef *= -1;
                pos.X = leftBound;
                collision = true;
            }

            if (pos.Y > bottomBound) {
                mVerticalSpeedCoef *= -1;
                pos.Y = bottomBound;
                collision = true;
            } else if (pos.Y < topBound) {
                mVerticalSpeedCoef *= -1;
                pos.Y = topBound;
                collision = true;
            }
            return collision;
        }

        /// <summary>
        /// Reverses travel, sets the speed to the cap and restarts the fixed-heading phase. Both
        /// coefficients flip again if knockBack is called twice.
        /// </summary>
        public void knockBack() {
            mHorizontalSpeedCoef *= -1;
            mVerticalSpeedCoef *= -1;
            currentSpeed = maxCharge;
            straightMovei = 0;
        }



        protected void ChangeSpriteFrame() {


        }

        /// <summary>
        /// Adds to the spin speed directly. When the defender shrinks back, tempFatSpinDiff is
        /// added on top of any change made here.
        /// </summary>
        public void addRotationSpeed (float f){
            rotationSpeed += f;
        }

    }
}
