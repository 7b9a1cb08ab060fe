#region File Information
//-----------------------------------------------------------------------------
// MainMenu.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements.
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using rotary;
using LOA;
#endregion
namespace Screen_Manager
{
    /// <summary>
    /// Main menu screen that starts with a single play button and then shows a rotary menu. The
    /// item chosen there sets up the shared Globals (players, factions, colours, AI difficulty,
    /// grid type, board) and jumps to another screen by name. Alongside the menu runs a
    /// click-target mini-game: fireballs and bears start at X -50 at a random height on separate
    /// timers. Clicking a fireball explodes it and raises the score, and clicking a bear resets the
    /// score to zero. Update moves from play button to rotary menu to a selection or back, and
    /// shows a resume button when an unfinished board exists. Draw renders everything in several
    /// sprite batch passes.
    /// </summary>
    class MainMenu : Screen
    {
        #region Fields

        private Nullable<int> exitConfirmationResult = null;
        #endregion
        #region Fields

        Texture2D playButton;
        /// <summary>
        /// Set in LoadContent to 720,432 with size 512x148, so it covers x 720–1231 and y 432–579.
        /// It is both the play button's draw destination and its click hit area.
        /// </summary>
        Rectangle rectanglePlay;

        private Vector2 position;
        /// <summary>
        /// Screen position handed to the rotary menu's constructor; it is not read anywhere else in
        /// this class.
        /// </summary>
        private Vector2 RotaryMenuPosition = new Vector2(345, 200);
        rotary.RotaryMenu rotaryMenu;
        /// <summary>
        /// True while the play button is showing. Once it is false, every Update re-enables the
        /// rotary menu, so after a selection the menu is showing again when this screen next
        /// updates.
        /// </summary>
        bool playEnabled = true;

        /// <summary>
        /// Created in LoadContent at (800, 550). It is drawn only while Enabled, but Update polls
        /// it every frame.
        /// </summary>
        FITG.Components.ThreeStateButton resumeButton;

        /// <summary>
        /// Pool of bear targets, which reuse the Fireball type. Entries are recycled once invisible
        /// instead of being removed. timerbear counts down in seconds: the first bear comes after 1
        /// s, then one every 3 s.
        /// </summary>
        private List<Fireball> bears = new List<Fireball>();
        double timerbear = 1;

        MouseState newMouseState;
        /// <summary>
        /// Holds the previous frame's mouse state, so a click counts only on the frame the left
        /// button goes from released to pressed.
        /// </summary>
        MouseState oldMouseState;
        /// <summary>
        /// Cursor position with Y shifted up by 65, used only as the origin of explosions. Hit
        /// tests use the raw mouse coordinates.
        /// </summary>
        private Vector2 mousePosition;

        /// <summary>
        /// Pool of fireball targets, recycled the same way as bears.
        /// </summary>
        private List<Fireball> mFireballs = new List<Fireball>();
        /// <summary>
        /// Spawn point shared by fireballs and bears. X stays at -50, and Y is re-rolled just
        /// before each spawn.
        /// </summary>
        private Vector2 Position = new Vector2(-50, 0);
        /// <summary>
        /// Countdown in seconds to the next fireball spawn. Its reload value depends on the current
        /// score.
        /// </summary>
        private double timer = 1;

        /// <summary>
        /// One particle system shared by fireball hits and bear hits.
        /// </summary>
        Particle explosion;

        Random randNum = new Random();
        /// <summary>
        /// Mini-game score. A fireball hit adds one, a bear hit sets it back to zero, and it is
        /// drawn every frame as "Score: n".
        /// </summary>
        int count = 0;
        string explosionSound;
        private Random IndexRand = new Random();
        #endregion

        /// <summary>
        /// Font for the tilted message and the score. It is loaded separately from the base class's
        /// spriteFont.
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// Set when the player backs out of the rotary menu while the resume button was showing and
        /// a board exists. The next play press uses it to show the resume button again.
        /// </summary>
        bool resumePlay;

        string[] funnyMessages = {"Prepare to get your socks rocked off!","Fun in the Gulf brought to you by the letter Y!",
            "Does this game make sense to you?","Yo yo welcome to mah gamez!","Don't make me come over there...",
            "Oily animals...lol!", "The Gulf contains 643 quadrillion gallons...\n of oil!", "Better than FAED!",
            "I'm afraid I can't let you do that!","First you will be baked,\nthen there will be cake!",
            "Funny messages? Of course not!","-100% zombies!","C3H5(NO3)3!",
            "13375p34k fr33!","This game will offend your mother!", "BUBBLES\nBUBBLES EVERYWHERE",
            "The bears put up a fight!","Delicious hot schmoes!","Not a genetic lifeform!","Or a disk operating system!"};
        /// <summary>
        /// The current message, picked at random in Initialize from funnyMessages.
        /// </summary>
        string funnyMessage;
        /// <summary>
        /// Alternates between -4 and -6 degrees, converted to radians, once per second, giving the
        /// message a wobble. tiltToggle chooses which angle comes next.
        /// </summary>
        float funnyMessageRotation;
        /// <summary>
        /// Game time of the last tilt flip. A zero TimeSpan means the clock has not started yet.
        /// </summary>
        TimeSpan funnyMessageTimer;
        bool tiltToggle = false;
        /// <summary>
        /// Builds the rotary menu disabled, so the play button shows first. The trial flag chooses
        /// which menu set it gets. LoadContent runs here, so resumeButton and the textures already
        /// exist before the first Update, which uses resumeButton without a null check.
        /// </summary>
        public MainMenu(GraphicsDevice device, Game g, bool isTrial)
            : base(device, g, "MainMenu")
        {
            game = g;

            explosion = new Particle(g);
            position = new Vector2(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width + 200, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height + 200);
            rotaryMenu = new rotary.RotaryMenu(g, RotaryMenuPosition);
            rotaryMenu.Enabled = false;
            resumePlay = false;
            if (isTrial) rotaryMenu.InitializeTrialMenu();
            else rotaryMenu.InitializeFullMenu();

            LoadContent();
        }

        /// <summary>
        /// Picks a new random message and zeroes the tilt clock, so the first Update after this
        /// restarts the one-second flip timing.
        /// </summary>
        public override bool Initialize()
        {
            // Seeded with the current millisecond (0–999), so different runs usually pick
            // different messages.
            Random rand = new Random(DateTime.Now.Millisecond);
            // The upper bound of Next is exclusive, so every index from 0 to Length-1 can be
            // chosen.
            funnyMessage = funnyMessages[rand.Next(0, funnyMessages.Length)];
            funnyMessageTimer = new TimeSpan();
            return base.Initialize();
        }

        /// <summary>
        /// Loads the fonts and play button texture, creates a new resume button, and loads content
        /// for any targets already in the pools. The pools are empty when this runs from the
        /// constructor; targets spawned later load their own content in ShootFireball and
        /// Shootbear.
        /// </summary>
        public override void LoadContent()
        {
            spriteFont = game.Content.Load<SpriteFont>("Fonts/destruccion26"); ;
            playButton = game.Content.Load<Texture2D>("Textures/Game/playButton");
            rectanglePlay = new Rectangle(720, 432, 512, 148);
            base.LoadContent();
            explosion.LoadContent();
            font = game.Content.Load<SpriteFont>("Fonts/font");
            foreach (Fireball Shoot in mFireballs)
            {

                Shoot.LoadContent(game.Content);
            }

            foreach (Fireball bear in bears)
            {

                bear.LoadContent(game.Content);
            }

            // Replaced on every LoadContent call, so any Enabled state set on an earlier instance
            // is lost.
            resumeButton = new FITG.Components.ThreeStateButton(game.Content,
                Globals.ButtonResumePrefix,
                new Vector2(800, 550));
        }


        public override void Shutdown()
        {
            base.Shutdown();
        }
        /// <summary>
        /// Draws in separate batches, each over the previous one: the menu layer, then score and
        /// fireballs with additive blending, then bears with normal blending, then explosions with
        /// additive blending, then the resume button, then the base screen.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            // The play button shows only while playEnabled is true and the menu is off. On the
            // frame a selection disables the menu, playEnabled is false, so neither branch draws.
            if (playEnabled && !rotaryMenu.Enabled)
                spriteBatch.Draw(playButton, rectanglePlay, Microsoft.Xna.Framework.Color.White);
            else if (rotaryMenu.Enabled)
            {
                spriteBatch.DrawString(font, funnyMessage, new Vector2(200, 80), Color.White, funnyMessageRotation, Vector2.Zero, 1.0f, SpriteEffects.None, 1);
                rotaryMenu.Draw(gameTime, spriteBatch);
            }
            spriteBatch.End();


            // Additive blending makes the score text and fireballs brighten whatever is behind
            // them instead of covering it.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            spriteBatch.DrawString(font, "Score: " + count.ToString(), new Vector2(560, 80), Color.Cornsilk, 0, Vector2.Zero, 1.7f, SpriteEffects.None, 0);
            foreach (Fireball Shoot in mFireballs)
            {
                Shoot.Draw(spriteBatch);
            }
            spriteBatch.End();
            spriteBatch.Begin();
            foreach (Fireball bear in bears)
            {
                bear.Draw(spriteBatch);
            }
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            explosion.Draw(spriteBatch);
            spriteBatch.End();


            // The resume button is hidden unless one of the Enable/Disable calls in Update left it
            // enabled.
            if (resumeButton.Enabled)
            {
                spriteBatch.Begin();
                resumeButton.Draw(spriteBatch);
                spriteBatch.End();
            }

            base.Draw(spriteBatch, gameTime);
        }

        /// <summary>
        /// Runs the menu state machine and then the mini-game. The whole method does nothing while
        /// the gamer services Guide is visible. In that case timers do not count down and
        /// oldMouseState is not refreshed.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // The first Update after Initialize stamps the current time, so the first tilt flip
            // happens one second later.
            if (funnyMessageTimer == new TimeSpan())
                funnyMessageTimer = gameTime.TotalGameTime;
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                // Flips the tilt once more than 1000 ms have passed since the last flip. While
                // paused, the timestamp is not reset, so the flip happens on the first unpaused
                // frame.
                if (gameTime.TotalGameTime > funnyMessageTimer + TimeSpan.FromMilliseconds(1000))
                {
                    if (Globals.gameState != Globals.GameState.Paused)
                    {
                        if (tiltToggle)
                            funnyMessageRotation = MathHelper.ToRadians(-6);
                        else
                            funnyMessageRotation = MathHelper.ToRadians(-4);
                        tiltToggle = !tiltToggle;
                        funnyMessageTimer = gameTime.TotalGameTime;
                    }
                }

                // Viewing the menu always clears campaign mode. The Campaign choice sets it again
                // just before leaving this screen.
                if (Globals.player1.IsCampaigning)
                {
                    Globals.player1.IsCampaigning = false;
                }

                // A 10x10 zone in the top-left corner. The achievement is incremented on every
                // frame the mouse stays inside it.
                Rectangle lurkerRectangle = new Rectangle(0, 0, 10, 10);
                if (lurkerRectangle.Contains(LOA.Globals.MousePosition))
                {
                    LOA.Achievements.IncrementAchievement("Lurker");
                }

                if (!playEnabled)
                    rotaryMenu.Enabled = true;

                if (playEnabled)
                {
                    // && binds tighter than ||, so this fires either when the button is clicked or
                    // when player one makes a menu-selection input anywhere.
                    if ((rectanglePlay.Contains(Globals.MousePosition)
                        && UserAction.LeftMouseJUSTClicked()
                        || UserAction.MenuSelectionMade(Globals.player1.Index)
                        ))
                    {
                        playEnabled = false;
                        rotaryMenu.Enabled = true;
                        LOA.Audio.PlaySound("Sounds/Effects/MenuSelection");
                        // Resume is offered again only if the player backed out earlier with
                        // resume showing and the board still exists with no result from
                        // CheckForVictory.
                        if (resumePlay && Globals.GameBoard != null && Globals.GameBoard.CheckForVictory() == null)
                        {
                            EnableResumeMenuButton();
                            resumePlay = false;
                        }
                    }
                }
                else
                {
                    if (rotaryMenu.Enabled)
                    {
                        if (UserAction.EscapeKeyJUSTPressed() || UserAction.BButtonJUSTPressed(Globals.player1.Index) || UserAction.ExitMenu(Globals.player1.Index))
                        {
                            // handle case where menu was entered
                            //  via game board
                            if (resumeButton.Enabled && Globals.GameBoard != null)
                            {
                                resumePlay = true;
                            }
                            DisableResumeGameButton();

                            rotaryMenu.Enabled = false;
                            LOA.Audio.PlaySound("Sounds/Effects/MenuBack");
                            playEnabled = true;
                        }
                    }
                }

                // Determine whether or not to draw resume button
                if (Globals.GameBoard != null && Globals.GameBoard.CheckForVictory() != null)
                    DisableResumeGameButton();

                #region RotaryMenu
                if (rotaryMenu.Enabled )
                {
                    // A non-empty ActiveMenuItem means the rotary menu reported a choice. It is
                    // cleared after the switch, so each choice is acted on once.
                    if (rotaryMenu.ActiveMenuItem != "" && rotaryMenu.ActiveMenuItem != null)
                    {
                        // Seeded with the seconds part of total game time (0–59), so choices made
                        // in the same second roll the same values. Piece indices reset to 0 for
                        // every choice, and QuickPlay then overrides them.
                        Random rand = new Random(gameTime.TotalGameTime.Seconds);
                        Globals.player1.PieceIndex = 0;
                        Globals.player2.PieceIndex = 0;
                        switch (rotaryMenu.ActiveMenuItem)
                        {
                            case "Tutorial":
                                {
                                    Globals.FirstTime = false;
                                    Globals.gameState = Globals.GameState.Playing;
                                    Globals.gameType = Globals.GameType.SinglePlayerLocal;
                                    ScreenManager.JumpToScreenByName("GameScreen");
                                    Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                                    Globals.gridType = Globals.GridType.EightByEight;
                                    Globals.tutorialState = Globals.TutorialState.One;
                                    Globals.BoardArrangement = Globals.ArrangementType.Standard;
                                    Globals.player1.Color = Color.Black;
                                    Globals.player1.Faction = Globals.FactionType.Conservation;
                                    Globals.player1.IsAI = false;
                                    Globals.player2.Color = Color.White;
                                    Globals.player2.Faction = Globals.FactionType.Oil;
                                    Globals.player2.IsAI = true;
                                    Globals.CurrentPlayer = Globals.player1;

                                    // The tutorial board is stored both as the general GameBoard
                                    // and, cast back, as TutorialBoard.
                                    Globals.GameBoard = new Tutorial(game);
                                    Globals.GameBoard.Initialize();
                                    Globals.GameBoard.LoadContent();
                                    Globals.TutorialBoard = (Tutorial)Globals.GameBoard;
                                }
                                break;
                            case "QuickPlay":
                                {
                                    Globals.FirstTime = false;
                                    Globals.gameState = Globals.GameState.Playing;
                                    Globals.player1.IsCampaigning = false;
                                    Globals.BoardArrangement = Globals.ArrangementType.QuickPlay;
                                    Globals.tutorialState = Globals.TutorialState.Zero;
                                    Globals.gridType = Globals.GridType.EightByEight;
                                    Globals.gameType = Globals.GameType.SinglePlayerLocal;
                                    // Next(4) gives 0–3. Each call uses its own Random instance.
                                    Globals.player1.PieceIndex = new Random().Next(4);
                                    Globals.player2.PieceIndex = new Random().Next(4);
                                    ScreenManager.JumpToScreenByName("GameScreen");
                                    Globals.FactionType p1 = Globals.FactionType.Conservation;
                                    Globals.FactionType p2 = Globals.FactionType.Oil;
                                    // Next(1, 5) yields 1–4, so every case is reachable; for
                                    // example, 3 selects Hard.
                                    switch (rand.Next(1, 5))
                                    {
                                        case 1:
                                            Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                                            break;
                                        case 2:
                                            Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                                            break;
                                        case 3:
                                            Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                                            break;
                                        case 4:
                                            Globals.AIdifficulty = Globals.AIDifficulty.Impossible;
                                            break;
                                    }
                                    // Factions are always a mirrored pair: Conservation against
                                    // Oil, or Nature against Rogue, with either side for player
                                    // one. The default values before the switch cover a result
                                    // outside 1–4.
                                    switch (rand.Next(1, 5))
                                    {
                                        case 1:
                                            {
                                                p1 = Globals.FactionType.Conservation;
                                                p2 = Globals.FactionType.Oil;
                                                break;
                                            }
                                        case 2:
                                            {
                                                p1 = Globals.FactionType.Nature;
                                                p2 = Globals.FactionType.Rogue;
                                                break;
                                            }
                                        case 3:
                                            {
                                                p1 = Globals.FactionType.Oil;
                                                p2 = Globals.FactionType.Conservation;
                                                break;
                                            }
                                        case 4:
                                            {
                                                p1 = Globals.FactionType.Rogue;
                                                p2 = Globals.FactionType.Nature;
                                                break;
                                            }
                                    }
                                    // 0 makes player one Black and 1 makes player two Black. The
                                    // player with Black moves first, as set just below.
                                    switch (rand.Next(0, 2))
                                    {
                                        case 0:
                                            Globals.player1.Color = Color.Black;
                                            Globals.player2.Color = Color.White;
                                            break;
                                        case 1:
                                            Globals.player2.Color = Color.Black;
                                            Globals.player1.Color = Color.White;
                                            break;
                                    }
                                    Globals.player1.Faction = p1;
                                    Globals.player1.IsAI = false;
                                    Globals.player2.Faction = p2;
                                    Globals.player2.IsAI = true;
                                    if (Globals.player1.Color == Color.Black)
                                        Globals.CurrentPlayer = Globals.player1;
                                    else
                                        Globals.CurrentPlayer = Globals.player2;

                                    Globals.GameBoard = new Board(game);
                                    Globals.GameBoard.Initialize();
                                    Globals.GameBoard.LoadContent();
                                    break;
                                }
                            case "CustomGame":
                                {
                                    Globals.tutorialState = Globals.TutorialState.Zero;
                                    ScreenManager.JumpToScreenByName("CustomGameScreen");

                                }
                                break;
                            case "Campaign":
                                {

                                    // Reads the gamertag of the profile signed in at
                                    // PlayerIndex.One.
                                    Globals.player1.GamerTag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
                                    Globals.player1.IsCampaigning = true;
                                    Globals.BoardArrangement = Globals.ArrangementType.Standard;
                                    Globals.tutorialState = Globals.TutorialState.Zero;
                                    Globals.gridType = Globals.GridType.EightByEight;

                                    // Player one's faction comes from the sub-item name. The
                                    // opponent always gets the mirrored faction: Conservation↔Oil
                                    // and Nature↔Rogue. The board itself is not created here; the
                                    // level select screen comes next.
                                    Globals.player1.Faction = Globals.GetFactionByName(rotaryMenu.MenuSubItemChosen);
                                    switch (Globals.player1.Faction)
                                    {
                                        case Globals.FactionType.Conservation:
                                            {
                                                Globals.player2.Faction = Globals.FactionType.Oil;
                                                break;
                                            }
                                        case Globals.FactionType.Nature:
                                            {
                                                Globals.player2.Faction = Globals.FactionType.Rogue;
                                                break;
                                            }
                                        case Globals.FactionType.Oil:
                                            {
                                                Globals.player2.Faction = Globals.FactionType.Conservation;
                                                break;
                                            }
                                        case Globals.FactionType.Rogue:
                                            {
                                                Globals.player2.Faction = Globals.FactionType.Nature;
                                                break;
                                            }
                                    }
                                    Globals.player1.AssignMaxCampaignLevel();
                                    ScreenManager.JumpToScreenByName("CampaignLevelSelect");
                                }
                                break;
                            case "Multiplayer":
                                {
                                    Globals.FirstTime = false;
                                    switch (rotaryMenu.MenuSubItemChosen)
                                    {
                                        case "Local":
                                            {
                                                Globals.gameState = Globals.GameState.Playing;
                                                Globals.gameType = Globals.GameType.TwoPlayerLocal;
                                                Globals.tutorialState = Globals.TutorialState.Zero;
                                                Globals.gridType = Globals.GridType.EightByEight;

                                                // Seeded the same way as rand, so its first value
                                                // from Next(1, 5) matches what rand would give
                                                // first.
                                                Random rnd = new Random(gameTime.TotalGameTime.Seconds);
                                                int num = rnd.Next(1, 5);

                                                Globals.FactionType p1 = Globals.FactionType.Conservation;
                                                Globals.FactionType p2 = Globals.FactionType.Oil;
                                                switch (num)
                                                {
                                                    case 1:
                                                        p1 = Globals.FactionType.Conservation;
                                                        p2 = Globals.FactionType.Oil;
                                                        break;
                                                    case 2:
                                                        p1 = Globals.FactionType.Nature;
                                                        p2 = Globals.FactionType.Rogue;
                                                        break;
                                                    case 3:
                                                        p1 = Globals.FactionType.Oil;
                                                        p2 = Globals.FactionType.Conservation;
                                                        break;
                                                    case 4:
                                                        p1 = Globals.FactionType.Rogue;
                                                        p2 = Globals.FactionType.Nature;
                                                        break;
                                                }
                                                num = rnd.Next(0, 2);
                                                // Here 1 makes player one Black, the reverse of
                                                // QuickPlay's mapping. Whoever holds Black becomes
                                                // CurrentPlayer.
                                                if (num == 1)
                                                {
                                                    Globals.player1.Color = Color.Black;
                                                    Globals.player2.Color = Color.White;
                                                    Globals.CurrentPlayer = Globals.player1;
                                                }
                                                else
                                                {
                                                    Globals.player1.Color = Color.White;
                                                    Globals.player2.Color = Color.Black;
                                                    Globals.CurrentPlayer = Globals.player2;
                                                }

                                                Globals.player1.Faction = p1;
                                                Globals.player1.IsAI = false;
                                                Globals.player2.Faction = p2;
                                                Globals.player2.IsAI = false;
                                                Globals.gameType = Globals.GameType.TwoPlayerLocal;

                                                ScreenManager.JumpToScreenByName("GameScreen");

                                                Globals.GameBoard = new Board(game);
                                                Globals.GameBoard.Initialize();
                                                Globals.GameBoard.LoadContent();
                                            }
                                            break;
                                        // Networked play goes to the lobby with fixed sides:
                                        // player one White and Conservation, player two Black and
                                        // Oil. Player two is CurrentPlayer. No board is built
                                        // here.
                                        case "The Network":
                                            {
                                                Globals.gameType = Globals.GameType.Networked;
                                                Globals.gameState = Globals.GameState.Lobby;
                                                Globals.gridType = Globals.GridType.EightByEight;

                                                ScreenManager.JumpToScreenByName("NetworkScreen");
                                                Globals.tutorialState = Globals.TutorialState.Zero;

                                                Globals.player1.Color = Color.White;
                                                Globals.player2.Color = Color.Black;
                                                Globals.CurrentPlayer = Globals.player2;
                                                Globals.player1.Faction = Globals.FactionType.Conservation;
                                                Globals.player1.IsAI = false;
                                                Globals.player2.Faction = Globals.FactionType.Oil;
                                                Globals.player2.IsAI = false;
                                            }
                                            break;
                                    }
                                }
                                break;
                        }
                        // Disabling the menu here takes effect only until the next Update, where
                        // the !playEnabled check turns it back on.
                        rotaryMenu.ActiveMenuItem = string.Empty;
                        rotaryMenu.Enabled = false;

                    }
                }
                #endregion

                // Update runs even while the button is disabled. Each branch below resets Clicked
                // and disables the button, so one click resumes only once.
                resumeButton.Update(gameTime);
                // When FirstTime is still set, the players and board loaded from file are swapped
                // into Globals before jumping. Tutorial, QuickPlay and Multiplayer clear
                // FirstTime, and after that the board already in memory is resumed.
                if (resumeButton.Clicked && Globals.FirstTime)
                {
                    Globals.player1 = Globals.player1FromFile;
                    Globals.player2 = Globals.player2FromFile;
                    Globals.GameBoard = Globals.GameBoardFromFile;


                    Audio.ResumeMusic();
                    // let's resume our game!!!
                    ScreenManager.JumpToScreenByName("GameScreen");

                    Globals.gameState = Globals.GameState.Playing;

                    resumeButton.Clicked = false;
                    DisableResumeGameButton();

                }

                if (resumeButton.Clicked && !Globals.FirstTime)
                {
                    Audio.ResumeMusic();
                    // let's resume our game!!!
                    ScreenManager.JumpToScreenByName("GameScreen");

                    Globals.gameState = Globals.GameState.Playing;

                    resumeButton.Clicked = false;
                    DisableResumeGameButton();

                }



                // The rotary menu is updated after its selection was handled above, so a choice
                // made in this call is acted on in the next Update.
                rotaryMenu.Update(gameTime);
                base.Update(gameTime);

                newMouseState = Mouse.GetState();
                mousePosition.X = newMouseState.X;
                // Example: a cursor at (400, 300) puts explosions at (400, 235).
                mousePosition.Y = newMouseState.Y - 65;


                foreach (Fireball f in mFireballs)
                {
                    // A hit needs a fresh left press, or player one's KillAnimals input, while the
                    // 1x1 rectangle at the cursor intersects the target's rectangle. The
                    // explosion's sixth argument is 5–8. The sound name ends in 1–4, for example
                    // "Sounds/Effects/Explosion3".
                    if ((newMouseState.LeftButton == ButtonState.Pressed && oldMouseState.LeftButton == ButtonState.Released || UserAction.KillAnimals(Globals.player1.Index))
                                         && f.me.Intersects(new Rectangle(newMouseState.X, newMouseState.Y, 1, 1)))
                    {
                        explosion.AddExplosion(mousePosition, 15, 50, 1000, gameTime, randNum.Next(5, 9), 3);


                        explosionSound = "Sounds/Effects/Explosion" + randNum.Next(1, 5);
                        Audio.PlaySound(explosionSound);
                        count++;
                        LOA.Achievements.IncrementAchievement("Pokeymans Dun Rite");
                    }
                }
                explosion.UpdateParticles(gameTime);
                foreach (Fireball Shoot in mFireballs)
                {

                    Shoot.Update(gameTime);
                }


                // After each fireball spawn the interval is 0.25 s while the score is 21–150 and 1
                // s otherwise. A score of 21 speeds spawning up, and a score of 151 or a bear hit
                // slows it back down. Spawn Y is 50–799.
                timer -= gameTime.ElapsedGameTime.TotalSeconds;
                if (timer <= 0)
                {
                    if (count > 20 && count <= 150)
                        timer = 0.25;
                    else timer = 1;
                    Position.Y = randNum.Next(50, 800);
                    ShootFireball();
                }


                foreach (Fireball bear in bears)
                {
                    // Hitting a bear plays the wrong-choice sound, makes an explosion with
                    // different arguments, and resets the score. That reset also returns the
                    // fireball interval to 1 s.
                    if ((newMouseState.LeftButton == ButtonState.Pressed && oldMouseState.LeftButton == ButtonState.Released || UserAction.KillAnimals(Globals.player1.Index))
                        && bear.me.Intersects(new Rectangle(newMouseState.X, newMouseState.Y, 1, 1)))
                    {
                        Audio.PlaySound("Sounds/Effects/Wrong");
                        explosion.AddExplosion(mousePosition, 15, 100, 1000, gameTime, 0, 4);
                        count = 0;
                    }
                }
                foreach (Fireball bear in bears)
                {

                    bear.Update(gameTime);
                }


                // The reload value is fixed at 3 s regardless of score. The bear uses the same
                // Position field, with a freshly rolled Y.
                timerbear -= gameTime.ElapsedGameTime.TotalSeconds;
                if (timerbear <= 0)
                {
                    timerbear = 3;
                    Position.Y = randNum.Next(50, 800);
                    Shootbear();
                }

                // Saved only when the Guide is hidden, so the click edge is measured between
                // frames that actually ran.
                oldMouseState = newMouseState;
            }
        }

        /// <summary>
        /// Reuses the first invisible fireball in the pool; only when none is free does it create,
        /// load and add a new one. foundOne stays true when no free entry was found, and that is
        /// what triggers creation. Reused and new fireballs get different vector arguments: (100,0)
        /// and (150,150). seed is 0–2 and is passed as Fire's last argument.
        /// </summary>
        private void ShootFireball()
        {

            bool foundOne = true;
            int seed = randNum.Next(0, 3);
            foreach (Fireball Shoot in mFireballs)
            {
                if (!Shoot.Visible)
                {
                    foundOne = false;
                    Shoot.Fire(Position, new Vector2(100, 0), new Vector2(1, 0), seed);
                    break;
                }


            }
            if (foundOne)
            {
                Fireball Shoot = new Fireball();
                Shoot.LoadContent(game.Content);

                Shoot.Fire(Position, new Vector2(150, 150), new Vector2(1, 0), seed);

                mFireballs.Add(Shoot);
            }
        }

        /// <summary>
        /// Same pooling as ShootFireball, but the last argument to Fire is always 3. The vectors
        /// are (200,0) when reusing and (200,200) when creating.
        /// </summary>
        private void Shootbear()
        {
            bool foundOne = true;
            foreach (Fireball bear in bears)
            {
                if (!bear.Visible)
                {
                    foundOne = false;
                    bear.Fire(Position, new Vector2(200, 0), new Vector2(1, 0), 3);
                    break;
                }


            }
            if (foundOne)
            {
                Fireball bear = new Fireball();
                bear.LoadContent(game.Content);

                bear.Fire(Position, new Vector2(200, 200), new Vector2(1, 0), 3);

                bears.Add(bear);

            }
        }



        /// <summary>
        /// Enables the resume button
        /// </summary>
        public void EnableResumeMenuButton()
        {
            // Called from Update on a play press when resumePlay is set and the board has no
            // victory result.
            resumeButton.Enabled = true;
        }

        /// <summary>
        /// Disables the resume button
        /// </summary>
        public void DisableResumeGameButton()
        {
            // Called when backing out of the menu, after a resume click, and on every frame where
            // the board has a victory result.
            resumeButton.Enabled = false;
        }
    }
}
