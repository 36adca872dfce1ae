/*
 * Builds the shared game objects and loads their graphics, fonts and music. Each frame it drives a
 * screen state machine held in state: 0 title, 1 story, 2 instructions, 3 play, 4 game over, 5
 * credits. The keyboard is read once per update, and GameKeyHelper's release flags move the early
 * screens forward. During play the update order is defender, virus spawner, background pulse, red
 * cell, viruses, score, level check. The spawner sets the danger flags that the pulse reads
 * immediately after it. Much of the state is public static so other game objects can read and
 * change it.
 */
using System;
using System.Xml.Schema;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FullVirusPanic
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class VirusAttackGame : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Shared random source; here it picks the virus type for each spawn.
        /// </summary>
        public static Random ran = new Random();
        static Settings settings = new Settings();
        public static Settings Settings
        {
            get { return settings; }
        }
        /// <summary>
        /// Current difficulty, from 1 to 4. updateLevel raises it as the score grows, and resetGame
        /// sets it back to 1.
        /// </summary>
        public static int panicLevel = 1;
        /// <summary>
        /// Number of gameplay updates between spawns. It drops to 25, 20 and 15 as the level rises,
        /// and virusSpawnI counts up to it.
        /// </summary>
        public static int virusSpawnRate = 30;
        public static int virusSpawnI = 0;
        /// <summary>
        /// Column and half-row counts read by the spawner: 18 chain roots on each edge, and a chain
        /// of 7 reaches the centre.
        /// </summary>
        public static int numOfVirusColumns = 18;
        public static int numOfVirusRowsHalf = 7;
        public static int numberOfTypesOfVirus = 4;

        /// <summary>
        /// Screen state: 0 title, 1 story, 2 instructions, 3 play, 4 game over, 5 credits. Nothing
        /// in this class enters state 4; Update only leaves it.
        /// </summary>
        public static int state = 0;

        static GraphicsDeviceManager graphics;
        public static ContentManager Content
        {
            get { return content; }
        }

        static ContentManager content;
        public static GraphicsDeviceManager Graphics
        {
            get { return graphics; }
        }

        
        /// <summary>
        /// keyState holds this update's keyboard and prevKeyState the previous one, so a key
        /// combination can be caught on the frame it becomes pressed.
        /// </summary>
        static KeyboardState keyState;
        static KeyboardState prevKeyState;
        public static AllVirusList VirusList
        {
            get { return virusList; }
        }
        public static Defender Defender
        {
            get { return defender; }
        }
        public static RedBloodCell RedBloodCell
        {
            get { return redBloodCell; }
        }
        public static KeyboardState KeyState
        {
            get { return keyState; }
        }     
        Cue musicCue;
        bool musicPlaying;
        SoundBank musicSoundBank;
        WaveBank musicWaveBank;
        AudioEngine musicAudioEngine;
        private SpriteBatch mSpriteBatch;

        static Defender defender;
        static RedBloodCell redBloodCell;
        static AllVirusList virusList;
        static VirusSpawner spawner;

        Texture2D backgroundTexture;
        Texture2D titleScreenTexture;
        Texture2D storyScreenTexture;
        Texture2D instructionScreenTexture;
        Texture2D creditScreenTexture;
        Texture2D gameoverTexture;
        Texture2D[] virusTexture = new Texture2D[10];
        Texture2D[] explodingTextureArray = new Texture2D[30];
        Texture2D scorex2Texture;
        Texture2D scorex4Texture;
        Texture2D scorex8Texture;

        /// <summary>
        /// Background tint during play. bgAlertUpdate pulses it darker and back, with bgColi
        /// counting the darkening half and bgColj the brightening half.
        /// </summary>
        public static Color bgColor = Color.White;
        public static int bgColi = 0;
        public static int bgColj = 0;

        int popupIScorex2;
        /// <summary>
        /// popupICombo steps from 1 to popupDurCombo in Draw while the finished-combo text rises
        /// and fades; 0 means no popup is showing.
        /// </summary>
        int popupDurScorex2 = 60;
        int popupICombo;
        int popupDurCombo = 60;

        public static HighScore allTimeHighScore;
        double Elapsed = 0;
        int iFrames = 0;
        int iFPS = 0;
        XNAFont fontRenderer;
        BitmapFont fvpFont36;
        BitmapFont fvpFont48;
        BitmapFont fvpFont48_purple;
        BitmapFont fvpFont48_skyblue;
        BitmapFont fvpFont72_red;
        BitmapFont fvpFont36_yellow;

        DrawableString drawString_lvl1;
        DrawableString drawString_lvl2;
        DrawableString drawString_lvl3;
        DrawableString drawString_lvl4;

        public static DrawableString drawString_goFatty;
        public static DrawableString drawString_turbo;
        DrawableString drawString_pause;
        /// <summary>
        /// Set on each gameplay update by the spawner and read by bgAlertUpdate to choose the
        /// pulse.
        /// </summary>
        public static bool dangerVirusIsClose = false;
        public static bool dangerRedPathBlocked = false;

        /// <summary>
        /// Three separate reasons to halt gameplay: the window lost focus, the player toggled
        /// pause, or the window is minimized. Any one of them stops play updates and shows the
        /// pause text.
        /// </summary>
        bool gameDeactive = false;
        bool playerPaused = false;
        bool minimized = false;

        public VirusAttackGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            // Initialize and LoadContent use this manager until LoadContent replaces it with a
            // new one.
            content = new ContentManager(Services);


        }
        protected override void Initialize()
        {
            // MonoGame sizes the window only in base.Initialize, and the code below reads its size.
            Window.BeginScreenDeviceChange(false);
            Window.EndScreenDeviceChange(Window.ScreenDeviceName, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            // The fonts are built here, before any graphics device content exists.
            // LoadContent must call Reset on each font before it can draw.
            settings = new Settings();
            fvpFont36 =new BitmapFont(content, "graphics/font/FVPFont36/FVPFont36.xml");
            fvpFont48 =new BitmapFont(content, "graphics/font/FVPFont48/FVPFont48.xml");
            fvpFont72_red = new BitmapFont(content, "graphics/font/FVPFont_72/FMPFont_72_RedOutLine.xml");
            fvpFont36_yellow = new BitmapFont(content, "graphics/font/FVPFont36_yellow/FVPFont36_yellow.xml");
            fvpFont48_purple = new BitmapFont(content, "graphics/font/FVPFont48_purple/FVPFont48_purple.xml");
            fvpFont48_skyblue = new BitmapFont(content, "graphics/font/FVPFont48_skyblue/FVPFont48_skyblue.xml");

            // Centres the 72-point level banners; at 800 by 600 this gives (160, 248).
            int cx = Window.ClientBounds.Width / 2 - 240;
            int cy = Window.ClientBounds.Height / 2 - 52;
            drawString_lvl1 = new DrawableString("panic level 1", 140, cx, cy, fvpFont72_red, Color.White);
            drawString_lvl2 = new DrawableString("panic level 2", 140, cx, cy, fvpFont72_red, Color.White);
            drawString_lvl3 = new DrawableString("panic level 3", 140, cx, cy, fvpFont72_red, Color.White);
            drawString_lvl4 = new DrawableString("panic level 4", 140, cx, cy, fvpFont72_red, Color.White);
            // The shorter banners get their own x: at 800 wide, 238 for go fatty go and 263 for
            // turbo mode, which the pause text also reuses.
            cx = Window.ClientBounds.Width / 2 - 162;
            drawString_goFatty = new DrawableString("go fatty go!", 70, cx, cy, fvpFont48_purple, Color.White);
            cx = Window.ClientBounds.Width / 2 - 137;
            drawString_turbo = new DrawableString("turbo mode!", 70, cx, cy, fvpFont48_purple, Color.White);
            drawString_pause = new DrawableString("paused", 20, cx, cy, fvpFont72_red, Color.Yellow);

            // A missing or unreadable settings file is replaced with defaults, which are written
            // back.
            try
            {
                settings = Settings.Load(@"settings.xml");
            }
            catch (Exception)
            {
                settings = new Settings();
                settings.Save(@"settings.xml");
            }
            Sound.Initialize();

            musicAudioEngine = new AudioEngine(@"gamemusic.xgs");
            musicWaveBank = new WaveBank(musicAudioEngine, @"Music Wave Bank.xwb");
            musicSoundBank = new SoundBank(musicAudioEngine, @"Music Sound Bank.xsb");

            defender = new Defender(this, new Vector2(400, 300));
            redBloodCell = new RedBloodCell(this);
            spawner = new VirusSpawner(this);
            virusList = new AllVirusList();
            //Initialize your best scores
            try
            {
                // Without a readable high-score file the record starts fresh. It is written only
                // when leaving the game over screen.
                allTimeHighScore = HighScore.Load(@"highScore.xml");
            }
            catch (Exception)
            {
                allTimeHighScore = new HighScore();
            }
            // A fixed time step makes every per-update counter here (spawn timer, background
            // pulse) advance at a steady rate.
            this.IsFixedTimeStep = true;
            graphics.ApplyChanges();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The textures below load through this new manager, which UnloadContent later unloads.
            content = new ContentManager(this.Services);
            defender.loadGraphics();
            redBloodCell.loadGraphics();

            //Load my "Virus" graphics here
            virusTexture[0] = Content.Load<Texture2D>("graphics/VIRUS/virus_1");
            virusTexture[1] = Content.Load<Texture2D>("graphics/VIRUS/virus_2");
            virusTexture[2] = Content.Load<Texture2D>("graphics/VIRUS/virus_3");
            virusTexture[3] = Content.Load<Texture2D>("graphics/VIRUS/virus_4");
            virusTexture[4] = Content.Load<Texture2D>("graphics/VIRUS/virus_5");
            virusTexture[5] = Content.Load<Texture2D>("graphics/VIRUS/virus_6");
            virusTexture[6] = Content.Load<Texture2D>("graphics/VIRUS/virus_7");
            virusTexture[7] = Content.Load<Texture2D>("graphics/VIRUS/virus_8");
            virusTexture[8] = Content.Load<Texture2D>("graphics/VIRUS/virus_9");
            // Index 9 holds the dead-virus image after the nine live types. The whole array is
            // passed to every spawn.
            virusTexture[9] = Content.Load<Texture2D>("graphics/virus_dead");

            // The files are numbered from 1, hence i + 1.
            for (int i = 0; i < explodingTextureArray.Length; i++)
            {
                explodingTextureArray[i] = Content.Load<Texture2D>("graphics/virusExplode/virus_explode_" + (i + 1));
            }

            mSpriteBatch = new SpriteBatch(Graphics.GraphicsDevice);
            backgroundTexture = Content.Load<Texture2D>("graphics/background");
            titleScreenTexture = Content.Load<Texture2D>("graphics/titleScreen");
            storyScreenTexture = Content.Load<Texture2D>("graphics/story");
            instructionScreenTexture = Content.Load<Texture2D>("graphics/instructions");
            creditScreenTexture = Content.Load<Texture2D>("graphics/credit");
            gameoverTexture = Content.Load<Texture2D>("graphics/gameover");
            scorex2Texture = Content.Load<Texture2D>("graphics/scorex2");
            scorex4Texture = Content.Load<Texture2D>("graphics/scorex4");
            scorex8Texture = Content.Load<Texture2D>("graphics/scorex8");
            fontRenderer = XNAFont.LoadFont(
            graphics.GraphicsDevice,
            "graphics/font/test.dds.xml",
            Content.Load<Texture2D>("graphics/font/test"));

            fvpFont36.Reset(graphics.GraphicsDevice);
            fvpFont48.Reset(graphics.GraphicsDevice);
            fvpFont48_purple.Reset(graphics.GraphicsDevice);
            fvpFont48_skyblue.Reset(graphics.GraphicsDevice);
            fvpFont72_red.Reset(graphics.GraphicsDevice);
            fvpFont36_yellow.Reset(graphics.GraphicsDevice);
        }

        protected override void UnloadContent()
        {
            content.Unload();
            mSpriteBatch.Dispose();
        }

        protected override void Update(GameTime gameTime)
        {
            // Elapsed is set back to 0 rather than reduced by 1, so the fraction past the full
            // second is dropped.
            Elapsed += gameTime.ElapsedGameTime.TotalSeconds;
            iFrames++;
            //Every second this if statement stores the number of frames, then resets the frames to zero.
            if (Elapsed >= 1)
            {
                iFPS = iFrames;
                iFrames = 0;
                Elapsed = 0;
            }
            // The old state must be saved before the new one is read, or the combination test
            // below would compare a state with itself.
            prevKeyState = keyState;
            keyState = Keyboard.GetState();
            // The helper is fed before the state switch so its release flags reflect this frame.
            GameKeyHelper.update(KeyState);
            // Fires only on the frame where RightAlt and Enter are both down and were not both
            // down before, so holding them toggles only once.
            if (keyState.IsKeyDown(Keys.RightAlt) && keyState.IsKeyDown(Keys.Enter) && !(prevKeyState.IsKeyDown(Keys.RightAlt) && prevKeyState.IsKeyDown(Keys.Enter)))
            {
                graphics.ToggleFullScreen();
            }
            switch (state)
            {
                case 0:
                    // Each A release advances one screen: title to story, story to instructions,
                    // instructions to play.
                    if (GameKeyHelper.player1AOnRelease)
                        state = 1;
                    break;
                case 1:
                    if (GameKeyHelper.player1AOnRelease)
                        state = 2;
                    break;
                case 2:
                    if (GameKeyHelper.player1AOnRelease)
                        state = 3;
                    break;
                case 3:
                    minimizeCheck();
                    // minimizeCheck runs first so a minimize this frame already stops gameplay.
                    if (!gameDeactive && !playerPaused && !minimized)
                    {
                        //Alternative to making an event here
                        if (!musicPlaying)
                        {
                            // Music starts on the first unhalted gameplay frame and then keeps
                            // playing until resetGame stops it and clears musicPlaying.
                            musicCue = musicSoundBank.GetCue(@"music1");
                            musicCue.Play();
                            musicPlaying = true;
                        }
                        //Normal Gameplay

                        //Updating
                        defender.update();
                        //Only spawn one every virusSpawnRate updates
                        virusSpawnI++;
                        // Equality test: the counter must restart at 0 whenever the rate drops, as
                        // updateLevel does. Otherwise a count already above the new rate would
                        // never match again.
                        if (virusSpawnI == virusSpawnRate)
                        {
                            virusSpawnI = 0;
                            int type = ran.Next(numberOfTypesOfVirus);
                            spawner.spawnVirus(virusTexture, explodingTextureArray, type);
                        }
                        // The spawner runs before bgAlertUpdate because it sets the danger flags
                        // the pulse reads.
                        spawner.update();

                        bgAlertUpdate();

                        redBloodCell.update();
                        virusList.updateAllVirus();
                        defender.score.update(defender.currentSpeed>1);
                        updateLevel();
                    }
                    else
                    {
                        // Called on every halted update.
                        drawString_pause.startDrawing();
                    }
                    // Each release toggles pause and pauses or resumes the music with it. This
                    // runs even while another halt reason is active.
                    if (GameKeyHelper.pauseOnRelease && !playerPaused)
                    {
                        playerPaused = true;
                        musicCue.Pause();

                    }else if (GameKeyHelper.pauseOnRelease && playerPaused)
                    {
                        playerPaused = false;
                        musicCue.Resume();
                    }
                    break;
                case 4:
                    if (GameKeyHelper.player1AOnRelease)
                    {
                        state = 5;
                        // The record only ever rises, but the file is saved on every exit from the
                        // game over screen, changed or not.
                        if (defender.score.ScorePoints > allTimeHighScore.highScore)
                        {
                            allTimeHighScore.highScore = defender.score.ScorePoints;
                        }
                        allTimeHighScore.Save(@"highScore.xml");
                    }
                    break;
                case 5:
                    if (GameKeyHelper.player1AOnRelease)
                    {
                        // Back to the title, with all play state reset for the next run.
                        state = 0;
                        resetGame();
                    }
                    break;
            }
            // Escape quits from any screen.
            if(keyState.IsKeyDown(Keys.Escape))
            {
                Exit();
            }
            base.Update(gameTime);
            Sound.Update();
           
        }
        void minimizeCheck()
        {
            // A client height of 0 is taken to mean the window is minimized.
            if (Window.ClientBounds.Height == 0)
            {
                // Music is paused only on the transition into minimized. On the way out it is
                // resumed, unless the player had paused it.
                if (!minimized)
                {
                    if(musicPlaying)
                        musicCue.Pause();
                    
                }
                minimized = true;
            }
            else
            {
                if (minimized)
                {
                    if(musicPlaying && !playerPaused)
                        musicCue.Resume();
                }
                minimized = false;
            }
        }
        /// <summary>
        /// Pulses the background grey in a loop whose depth and speed depend on the danger level.
        /// bgColi walks up while darkening, then bgColj walks down while brightening, and reaching
        /// 0 restarts the cycle. Blocked path: steps of 10, 255 down to 165, back up from 155, a
        /// 20-update cycle. Virus close: steps of 2, 255 to 197, then 195 up, 60 updates.
        /// Otherwise: half a step per count, 255 to 231, then 230 up, 100 updates.
        /// </summary>
        static void bgAlertUpdate()
        {
            if (dangerRedPathBlocked)
            {
                if (bgColi < 10)
                {
                    var brightness = (byte)(255 - bgColi * 10);
                    bgColor = new Color(brightness, brightness, brightness);
                    bgColi++;
                    if (bgColi == 10)
                    {
                        bgColj = 10;
                    }
                }
                else
                {
                    // bgColj may still hold up to 50 from the calmer pulses. Clamping it to 10
                    // keeps 255 - bgColj * 10 from going below 0 before the byte cast.
                    bgColj = Math.Min(bgColj, 10);
                    if (bgColj > 0)
                    {
                        var brightness = (byte)(255 - bgColj * 10);
                        bgColor = new Color(brightness, brightness, brightness);
                        bgColj--;
                        if (bgColj == 0)
                        {
                            bgColi = 0;
                        }
                    }
                    else
                    {
                        // Reached when switching modes left bgColi at or above 10 with bgColj at
                        // 0; this restarts the cycle.
                        bgColi = 0;
                        bgColj = 0;
                    }
                }
                
            }
            else if (dangerVirusIsClose)
            {
                // If this mode is entered with bgColi at 30 or more from the idle pulse, it skips
                // straight to the brightening half.
                if (bgColi < 30)
                {
                    var brightness = (byte)(255 - bgColi * 2);
                    bgColor = new Color(brightness, brightness, brightness);
                    bgColi++;
                    if (bgColi == 30)
                    {
                        bgColj = 30;
                    }
                }
                else
                {
                    if (bgColj > 0)
                    {
                        var brightness = (byte)(255 - bgColj * 2);
                        bgColor = new Color(brightness, brightness, brightness);
                        bgColj--;
                        if (bgColj == 0)
                        {
                            bgColi = 0;
                        }
                    }
                    else
                    {
                        bgColi = 0;
                        bgColj = 0;
                    }
                }
   
            }
            // This is a separate if, but its condition excludes both branches above, so exactly
            // one pulse runs per call.
            if (!dangerVirusIsClose && !dangerRedPathBlocked)
            {
                if (bgColi < 50)
                {
                    var brightness = (byte)(255 - bgColi / 2);
                    bgColor = new Color(brightness, brightness, brightness);
                    bgColi++;
                    if (bgColi == 50)
                    {
                        bgColj = 50;
                    }
                }
                else
                {
                    if (bgColj > 0)
                    {
                        var brightness = (byte)(255 - bgColj / 2);
                        bgColor = new Color(brightness, brightness, brightness);
                        bgColj--;
                        if (bgColj == 0)
                        {
                            bgColi = 0;
                        }
                    }
                    else
                    {
                        bgColi = 0;
                        bgColj = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Raises the panic level by one when the score passes 1000, 5000 or 10000 for the current
        /// level. The highest level is checked first and only one branch runs, so a large score
        /// jump climbs just one level per update. Each rise shortens the spawn interval, adds 0.02
        /// rotation speed to the defender and starts that level's banner.
        /// </summary>
        void updateLevel()
        {
            if (panicLevel == 3 && defender.score.ScorePoints > 10000)
            {
                // Restarts the spawn counter, because the spawn check in Update fires only on
                // exact equality with the rate.
                virusSpawnI = 0;
                virusSpawnRate = 15;
                panicLevel++;

                defender.addRotationSpeed(.02f);
                drawString_lvl4.startDrawing();
            }
            else if (panicLevel == 2 && defender.score.ScorePoints > 5000)
            {
                virusSpawnI = 0;
                virusSpawnRate = 20;
                panicLevel++;
                defender.addRotationSpeed(.02f);
                drawString_lvl3.startDrawing();
            }
            else if (panicLevel == 1 && defender.score.ScorePoints > 1000)
            {
                virusSpawnI=0;
                virusSpawnRate = 25;
                panicLevel++;
                defender.addRotationSpeed(.02f);
                drawString_lvl2.startDrawing();
            }
            else
            {
                // Runs on every update with no level change, at any level.
                drawString_lvl1.startDrawing();    
            }
            
        }
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            // Losing focus halts gameplay through gameDeactive and pauses any music that has
            // started.
            gameDeactive = true;
            if (musicPlaying)
                musicCue.Pause();
            base.OnDeactivated(sender, args);
        }
        protected override void OnActivated(object sender, EventArgs args)
        {
            gameDeactive = false;

            // Regaining focus resumes the music unless the player paused it.
            if (musicPlaying && !playerPaused)
                musicCue.Resume();
            base.OnActivated(sender, args);
        }
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.White);
            switch (state)
            {
                case 0:
                    drawScreen(titleScreenTexture,Color.White);
                    break;
                case 1:
                    drawScreen(storyScreenTexture, Color.White);
                    break;
                case 2:
                    drawScreen(instructionScreenTexture, Color.White);
                    break;
                case 4:
                    // Greys the red cell for the game over scene; redBloodCell.init sets it back
                    // to white on reset.
                    RedBloodCell.color = Color.DarkGray;
                    break;
            }
            if (state == 3 || state == 4)
            {
                // Play and game over share one scene: the tinted background, then score, red cell,
                // viruses and defender, drawn back to front.
                drawScreen(backgroundTexture, bgColor);
                //Draw my stuff here
                int x = Window.ClientBounds.Width / 2 - defender.score.ScorePoints.ToString().Length * 25 / 2;
                int y = Window.ClientBounds.Height / 2 - 26;
                // Alpha 50 keeps the score faint behind the sprites.
                fvpFont36.DrawString(x,y,new Color(255,255,255,50),defender.score.ScorePoints.ToString());
                redBloodCell.draw();
                virusList.drawAllVirus();
                
                defender.draw();
                // Shows a live combo readout while the defender is moving and more than one hit
                // has been chained.
                if(defender.currentSpeed>0 && defender.score.comboHitCount>1)
                {
                    fvpFont36_yellow.DrawString(10,Window.ClientBounds.Height/2-34-68,new Color(230,230,230),defender.score.comboHitCount.ToString()+" hit combo at "+defender.score.multiplyer.ToString()+"X");
                    fvpFont36_yellow.DrawString(10, Window.ClientBounds.Height / 2 - 34, new Color(230, 230, 230), defender.score.comboScore.ToString());
                }
                // The score's justFinishedCombo flag is consumed here, so the popup starts once
                // per finished combo, and only in states 3 or 4 where this code runs.
                if (defender.score.justFinishedCombo && defender.score.lastComboHitCount>1)
                {
                    defender.score.justFinishedCombo = false;
                    popupICombo = 1;
                }
                if (popupICombo > 0)
                {
                    // Incremented before drawing. The text rises by popupICombo / 3 pixels and
                    // fades with alpha (60 - i) * 255 / 60: 246 at i = 2, down to 4 at i = 59,
                    // then it resets at 60. Its timing follows drawn frames, not updates.
                    popupICombo++;
                    fvpFont36_yellow.DrawString(10, Window.ClientBounds.Height / 2 - 34 - 68 - popupICombo / 3, new Color((byte)230, (byte)230, (byte)230,(byte)(((popupDurCombo-popupICombo)*255)/popupDurCombo)), defender.score.lastComboHitCount.ToString() + " hit combo at " + defender.score.lastMultiplyer.ToString() + "X");
                    fvpFont36_yellow.DrawString(10, Window.ClientBounds.Height / 2 - 34 - popupICombo / 3, new Color((byte)230, (byte)230, (byte)230,(byte)(((popupDurCombo-popupICombo)*255)/popupDurCombo)), defender.score.lastComboScore.ToString());
                }
                if (popupICombo == popupDurCombo)
                {
                    popupICombo = 0;
                }
                // The banners are drawn after the scene so they appear on top.
                drawString_lvl1.drawFadeInFadeOut();
                drawString_lvl2.drawFadeInFadeOut();
                drawString_lvl3.drawFadeInFadeOut();
                drawString_lvl4.drawFadeInFadeOut();
                drawString_goFatty.drawFade();
                drawString_turbo.drawFade();
                drawString_pause.drawFade();
            }
            if(state == 4)
            {
                // The game over image is drawn over the scene, which no longer updates in this
                // state.
                drawScreen(gameoverTexture, Color.White);
            }
            if(state == 5)
            {
                drawScreen(creditScreenTexture, Color.White);
                fontRenderer.OutputText("Score: "+defender.score.ScorePoints.ToString(), 0, 555, Color.Black);
                fontRenderer.OutputText("Highest-Combo: "+defender.score.highestComboScore.ToString(), 400, 0, Color.Black);
                fontRenderer.OutputText("All-Time-Hi-Score: "+allTimeHighScore.highScore.ToString(), 350, 555, Color.Black);
            }
            base.Draw(gameTime);

         
        }

        /// <summary>
        /// Stretches a texture over the whole client area, tinted by col. Each call opens and
        /// closes its own batch.
        /// </summary>
        private void drawScreen(Texture2D texture, Color col)
        {
            mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            mSpriteBatch.Draw(texture, new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), col);
            mSpriteBatch.End();
        }
        /// <summary>
        /// Puts play back to its starting values. It stops the music, restores the level and spawn
        /// timing, rebuilds the level banners at the current window size, re-inits the defender and
        /// red cell, and replaces the spawner and the virus list.
        /// </summary>
        private void resetGame()
        {
            if (musicPlaying)
            {
                musicCue.Stop(AudioStopOptions.AsAuthored);
                musicPlaying = false;
            }
            panicLevel = 1;
            virusSpawnRate = 30;
            virusSpawnI = 0;
            int cx = Window.ClientBounds.Width / 2 - 240;
            int cy = Window.ClientBounds.Height / 2 - 52;
            drawString_lvl1 = new DrawableString("panic level 1", 140, cx, cy, fvpFont72_red, Color.White);
            drawString_lvl2 = new DrawableString("panic level 2", 140, cx, cy, fvpFont72_red, Color.White);
            drawString_lvl3 = new DrawableString("panic level 3", 140, cx, cy, fvpFont72_red, Color.White);
            drawString_lvl4 = new DrawableString("panic level 4", 140, cx, cy, fvpFont72_red, Color.White);
            
            defender.init(new Vector2(400,300));
            redBloodCell.init();
            // A new spawner also rebuilds the static chain arrays in VirusSpawner.
            spawner = new VirusSpawner(this);
            // The old viruses are destroyed before the list is replaced.
            virusList.destroyAll();
            virusList = new AllVirusList();

        }

    }
}
