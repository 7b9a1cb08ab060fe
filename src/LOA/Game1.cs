/*
 * Hosts the game and drives it frame by frame from the shared Globals.gameState value. Initialize
 * builds the shared state: two players, per-faction lists of piece animations, packet reader and
 * writer, every registered screen and the loaded save. LoadContent then fills the same animation
 * objects with content and starts the company video. Update handles trial unlock and pausing,
 * moves the on-screen pointer with the left thumbstick, and runs the branch for the current state:
 * intro videos, play with turn switching and win detection, game over teardown, or menu input.
 * Draw picks what to render from the same state, using the state saved before a pause so the
 * paused scene stays visible under the PAUSED text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Screen_Manager;
using FITG.Components;


namespace LOA
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor and sized from Globals.ScreenWidth and ScreenHeight; Update
        /// toggles its full-screen mode whenever it differs from Globals.FullScreenEnabled.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        /// <summary>
        /// Board area at offset (131, 75), a square GridSize * TileSize pixels wide; Draw switches
        /// to this viewport so the board draws relative to its own top-left corner.
        /// </summary>
        Viewport GameBoardViewport;
        /// <summary>
        /// Read by Draw to decide whether the cursor texture is drawn; Update sets it false on
        /// Splash and true in other states outside the intro videos, and leaves it unchanged during
        /// the videos.
        /// </summary>
        bool showCursor = false;
        Texture2D cursor;
        /// <summary>
        /// Drawn at (50, 50) on the winner display unless the options overlay is open.
        /// </summary>
        Texture2D CLICK;
        /// <summary>
        /// Both end-of-game buttons sit at the same spot and are bound to GameOver; only the one
        /// matching the result (player 1's colour won or not) is updated and drawn in a frame.
        /// </summary>
        GameStateDependentButton winButton;
        GameStateDependentButton nofriendsButton;
        /// <summary>
        /// Starts true and is cleared the first time the Guide reports the game is no longer a
        /// trial, so the full main menu replaces the trial one once.
        /// </summary>
        bool isTrial = true;

        Player WhoseTurn;
        /// <summary>
        /// Null while nobody has won; set by CheckForWin after each move and cleared by
        /// RestartGame. It triggers the Playing to GameOver switch and chooses between turn text
        /// and winner text in Draw.
        /// </summary>
        public static Color? winner = null;
        Globals.GameState beforeGuide;

        /// <summary>
        /// True when the pause came from focus loss or the Guide rather than the pause button; the
        /// paused branch of Update uses it to resume by itself once the Guide closes and the window
        /// is active again.
        /// </summary>
        bool didLoseFocus = false;
        /// <summary>
        /// Set on the Splash screen to the pad whose A button was pressed; the loop checks pads One
        /// to Four in order, so if several press A in the same frame the highest index wins.
        /// </summary>
        PlayerIndex controllerIndex;

        /// <summary>
        /// Stays false until MasterSave.Load has returned in Initialize, so an exit before the load
        /// has run does not write a save.
        /// </summary>
        bool IsSavingOnExit = false;

        // Stores what state the game was in when it was paused, 
        // so it can return
        Globals.GameState oldGameState;

        // Screens

        VideoScreen videoScreen;

    
       
        Particle particleEngine, funParticle;
        SpriteFont componentFont;

      
        /// <summary>
        /// Creates the device manager and the GamerServicesComponent, which Guide and
        /// Gamer.SignedInGamers in Update depend on. The system mouse is hidden because Draw
        /// renders its own cursor texture at the mouse position.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            Components.Add(new GamerServicesComponent(this));
            // Same sizes are set again in Initialize right before ApplyChanges commits them.
            this.graphics.PreferredBackBufferHeight = Globals.ScreenHeight;
            this.graphics.PreferredBackBufferWidth = Globals.ScreenWidth;
            // Turning off the mouse since we need to support to controller
            this.IsMouseVisible = false;
        }

        protected override void Initialize()
        {
            // Places the pointer at a starting point; after this it moves by mouse or by the
            // thumbstick code in Update.
            Mouse.SetPosition(600, 300);

            // Both players are fresh objects here; MasterSave.Load later in this method reads
            // saved data into the player.
            Globals.player1 = new Player();
            Globals.player2 = new Player();

            // Player 2 holds the first turn until a move is made; the swap in Update's Playing
            // branch alternates from here.
            Globals.CurrentPlayer = Globals.player2;
            
            // Initialize the UserAction class to both mouse and gamepad
            // The third parameter decides if a player connected using a controller.
            UserAction.Initialize(UserAction.InputType.Both, true);

            // Shared pointer position and the timestamp used by other code start from zero.
            Globals.MousePosition = new Point(0, 0);
            Globals.lastTimeFunPressed = 0;

            this.videoScreen = new VideoScreen();

            // With GridSize 8 and TileSize 64, for example, the board viewport is 512 by 512
            // pixels starting at (131, 75).
            GameBoardViewport = new Viewport(131, 75, Globals.GridSize * Globals.TileSize, Globals.GridSize * Globals.TileSize);

            // Add all screens here
            // Pre Intro
            ScreenManager.AddScreen(new PreIntroScreen(GraphicsDevice, this));

            // Splash
            ScreenManager.AddScreen(new SplashScreen(GraphicsDevice, this));

            // Main Menu
            ScreenManager.AddScreen(new MainMenu(GraphicsDevice, this, true));

            // Options
            ScreenManager.AddScreen(new OptionsScreen(GraphicsDevice, this));

            // Custom Game
            ScreenManager.AddScreen(new CustomGameScreen(GraphicsDevice, this));

            // Difficulty
            ScreenManager.AddScreen(new DifficultyScreen(GraphicsDevice, this));

            // Game Type
            ScreenManager.AddScreen(new GameType(GraphicsDevice, this));

            // Different modes of multiplayer
            ScreenManager.AddScreen(new NetworkScreen(GraphicsDevice, this));

            // The GameScreen, in both Custom and Campaign
            ScreenManager.AddScreen(new GameScreen(GraphicsDevice, this));

            // The CreditsScreen
            ScreenManager.AddScreen(new Screen_Manager.CreditsScreen(GraphicsDevice, this));

            // Campaign Character Select
            ScreenManager.AddScreen(new CampaignCharacterSelectScreen(GraphicsDevice, this));

            // Campaign Level Select
            ScreenManager.AddScreen(new CampaignLevelSelectScreen(GraphicsDevice, this));

            // Video exclusive screens
            ScreenManager.AddScreen(new CampaignIntroVideoScreen(GraphicsDevice, this));
            // Screens are registered in the order above; JumpToScreenByName in Update and
            // RestartGame looks them up by name later.
            ScreenManager.AddScreen(new CampaignOutroVideoScreen(GraphicsDevice, this));

            // Busy Screen for Network
            ScreenManager.AddScreen(new BusyNetwork(GraphicsDevice, this));

            // Runs once every screen above has been added.
            ScreenManager.Initialize();

            // These AnimatedTexture objects start without content; LoadContent calls Load on these
            // same instances, so the lists and dictionary built below refer to objects that get
            // their textures later.
            Globals.pieceConservationSprite = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceConservationLighthouse = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceConservationUN = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceConservationSeal = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceNatureSprite = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceNatureBanana = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceNatureMoon = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceNatureTree = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceOilSprite = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceOilCoin = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceOilFire1 = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceOilFire2 = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceRogueSprite = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceRogueBadger = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceRogueLightning = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);
            Globals.pieceRogueTrex = new AnimatedTexture(Vector2.Zero, 0.0f, 1f, 0f);

            // One list per faction, four animations each, in the order they are added below.
            Globals.pieceConservationList = new List<AnimatedTexture>();
            Globals.pieceNatureList = new List<AnimatedTexture>();
            Globals.pieceOilList = new List<AnimatedTexture>();
            Globals.pieceRogueList = new List<AnimatedTexture>();

            Globals.pieceConservationList.Add(Globals.pieceConservationSprite);
            Globals.pieceConservationList.Add(Globals.pieceConservationLighthouse);
            Globals.pieceConservationList.Add(Globals.pieceConservationUN);
            Globals.pieceConservationList.Add(Globals.pieceConservationSeal);

            Globals.pieceNatureList.Add(Globals.pieceNatureSprite);
            Globals.pieceNatureList.Add(Globals.pieceNatureBanana);
            Globals.pieceNatureList.Add(Globals.pieceNatureMoon);
            Globals.pieceNatureList.Add(Globals.pieceNatureTree);

            Globals.pieceOilList.Add(Globals.pieceOilSprite);
            Globals.pieceOilList.Add(Globals.pieceOilCoin);
            Globals.pieceOilList.Add(Globals.pieceOilFire1);
            Globals.pieceOilList.Add(Globals.pieceOilFire2);

            // The Rogue list is filled as sprite, badger, Trex, lightning.
            Globals.pieceRogueList.Add(Globals.pieceRogueSprite);
            Globals.pieceRogueList.Add(Globals.pieceRogueBadger);
            Globals.pieceRogueList.Add(Globals.pieceRogueTrex);
            Globals.pieceRogueList.Add(Globals.pieceRogueLightning);


            // Maps each of the four factions to its animation list so piece code can fetch a
            // faction's animations by FactionType.
            Globals.pieceDictionary = new Dictionary<Globals.FactionType,
                List<AnimatedTexture>>();

            // Creating a dictionary that maps the piece's Faction to the Array that contains
            // its animated sprites.  This way we can generate a List of Pieces from the nested Arrays
            Globals.pieceDictionary[Globals.FactionType.Conservation] = Globals.pieceConservationList;
            Globals.pieceDictionary[Globals.FactionType.Nature] = Globals.pieceNatureList;
            Globals.pieceDictionary[Globals.FactionType.Oil] = Globals.pieceOilList;
            Globals.pieceDictionary[Globals.FactionType.Rogue] = Globals.pieceRogueList;

            // Animation drawn for the selected piece, loaded in LoadContent.
            Globals.pieceSelectedSprite = new AnimatedTexture(Vector2.Zero, 0.0f, 1.0f, 1.0f);

            // Shared reader and writer for network packets.
            Globals.packetReader = new PacketReader();
            Globals.packetWriter = new PacketWriter();

            // Initialize the AI Manager
            ArtificialIntelligence.AIManager.Initialize();

            // Achievements is set up before the save is loaded.
            Achievements.Initialize(this);

            // Read the save file into the player, the settings and the achievements
            MasterSave.Load(MasterSave.FilePath);
            // From here on, OnExiting writes the save back.
            IsSavingOnExit = true;


            // Use this code to go full screen.
            graphics.IsFullScreen = true;
            // ApplyChanges commits full-screen mode and back buffer size; if the loaded
            // Globals.FullScreenEnabled is false, Update toggles back to windowed on its first
            // unpaused frame.
            graphics.PreferredBackBufferWidth = Globals.ScreenWidth;
            graphics.PreferredBackBufferHeight = Globals.ScreenHeight;
            graphics.ApplyChanges();

            // XNA's base Initialize calls LoadContent, so the objects created above exist before
            // their content is loaded.
            base.Initialize();
        }


        /// <summary>
        /// Loads fonts, backgrounds, every piece animation, the end-game buttons and the cursor,
        /// then starts the intro video chain. The AnimatedTexture instances must already exist from
        /// Initialize.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("Fonts/soulmission20");
            Globals.gameBackground = Content.Load<Texture2D>("Textures/Backgrounds/gameBackground");
            Globals.menuBackground = Content.Load<Texture2D>("Textures/Backgrounds/menuBackground");

            // Several entries below share one asset with different numeric arguments.
            Globals.pieceConservationSprite.Load(Content, "Textures/Game/pieceConservationAnimated", 22, 0.5);
            Globals.pieceConservationLighthouse.Load(Content, "Textures/Game/pieceLighthouse", 31, 0.5);
            Globals.pieceConservationSeal.Load(Content, "Textures/Game/pieceSeal", 2, .20);
            Globals.pieceConservationUN.Load(Content, "Textures/Game/pieceSeal", 10, 0.5);


            Globals.pieceNatureSprite.Load(Content, "Textures/Game/pieceNatureAnimated", 24, 0.5);
            Globals.pieceNatureBanana.Load(Content, "Textures/Game/pieceNatureAnimated", 8, .40);
            Globals.pieceNatureMoon.Load(Content, "Textures/Game/pieceMoon", 29, 0.55);
            Globals.pieceNatureTree.Load(Content, "Textures/Game/pieceTree", 8, 0.4);

            Globals.pieceOilSprite.Load(Content, "Textures/Game/pieceOilAnimated", 23, .5);
            Globals.pieceOilFire1.Load(Content, "Textures/Game/pieceOilAnimated", 20, 0.5);
            Globals.pieceOilFire2.Load(Content, "Textures/Game/pieceOilAnimated", 20, 0.5);
            Globals.pieceOilCoin.Load(Content, "Textures/Game/pieceOilAnimated", 16, 0.5);

            Globals.pieceRogueSprite.Load(Content, "Textures/Game/pieceRogueAnimated", 6, 0.5);
            Globals.pieceRogueBadger.Load(Content, "Textures/Game/pieceLightning", 4, 0.4);
            Globals.pieceRogueLightning.Load(Content, "Textures/Game/pieceLightning", 25, .6);
            Globals.pieceRogueTrex.Load(Content, "Textures/Game/pieceTrex", 10, 0.6);


            // Animation drawn for the currently selected piece.
            Globals.pieceSelectedSprite.Load(Content, "Textures/Game/pieceSelectedAnimated", 15, 2);

            componentFont = Content.Load<SpriteFont>("Fonts/ComponentFont");
          
            CLICK = Content.Load<Texture2D>("Textures/Game/CLICK");
            // Y is 10% of the screen height, for example 72 pixels on a 720-pixel screen.
            winButton = new FITG.Components.GameStateDependentButton(Content, Globals.WinButtonPrefix,
                new Vector2(575.0f, .1f * Globals.ScreenHeight), Globals.GameState.GameOver);
            nofriendsButton = new FITG.Components.GameStateDependentButton(Content, Globals.NoFriendsButtonPrefix,
                new Vector2(575.0f, .1f * Globals.ScreenHeight), Globals.GameState.GameOver);
            // Drawn by Draw at the mouse position when showCursor is true.
            cursor = Content.Load<Texture2D>("Textures/Game/cursor");

            // Needed to initialize sounds.
            Audio.Initialize(this);
            
            // Starts the intro chain: Update's CompanyIntro branch moves to GameIntro when this
            // video stops and then plays the game video.
            Globals.gameState = Globals.GameState.CompanyIntro;
            this.videoScreen.loadAndPlay(this, GraphicsDevice, "Video/company");
           
            base.LoadContent();
        }

        /// <summary>
        /// Content loaded through the ContentManager is not released here.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Runs one frame: pause handling, pointer movement and the state branch while not paused;
        /// the resume check while paused; and network and input updates in every frame.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            
            
            // While paused, only the resume logic below and the network and input updates run.
            if (Globals.gameState != Globals.GameState.Paused)
            {
                // Runs until the first frame the Guide reports a full version, then the trial main
                // menu is replaced with one built with false.
                if (isTrial && !Guide.IsTrialMode) 
                {
                    // No longer in trial mode
                    isTrial = false; // This check does not need to be performed anymore

                    // Replace the main menu with the full version
                    Screen_Manager.Screen mainMenu = new Screen_Manager.MainMenu(GraphicsDevice, this, false);
                    Screen_Manager.ScreenManager.ReplaceScreen(ref mainMenu);                   
                }

                // If the game is no longer active, pause the game.
                if (!base.IsActive && (Globals.gameState != Globals.GameState.CompanyIntro && Globals.gameState != Globals.GameState.GameIntro))
                {
                    // Losing focus pauses outside the two intro videos, remembering the state to
                    // return to; didLoseFocus lets the paused branch resume by itself.
                    oldGameState = Globals.gameState;
                    Globals.gameState = Globals.GameState.Paused;
                    didLoseFocus = true;
                }

                // Pausing Game with button
                if (UserAction.Pause(Globals.player1.Index))
                {
                    // A button pause does not set didLoseFocus, so only another pause press
                    // resumes.
                    oldGameState = Globals.gameState;
                    Globals.gameState = Globals.GameState.Paused;
                }

                // Moves the pointer 12 pixels per frame at full stick deflection; a stick X of 0.5
                // shifts it 6 pixels right. Y is subtracted because stick up is positive while
                // screen Y grows downward.
                Mouse.SetPosition((int)(Mouse.GetState().X + UserAction.GetLeftThumbstick(Globals.player1.Index).X * 12),
                    (int)(Mouse.GetState().Y - UserAction.GetLeftThumbstick(Globals.player1.Index).Y * 12));

                // Clamps the pointer to 0 through ScreenWidth and, below, 0 through ScreenHeight,
                // so thumbstick movement cannot push it off screen.
                if (Mouse.GetState().X > Globals.ScreenWidth) Mouse.SetPosition(Globals.ScreenWidth, Mouse.GetState().Y);
                else if (Mouse.GetState().X < 0) Mouse.SetPosition(0, Mouse.GetState().Y);

                if (Mouse.GetState().Y > Globals.ScreenHeight) Mouse.SetPosition(Mouse.GetState().X, Globals.ScreenHeight);
                else if (Mouse.GetState().Y < 0) Mouse.SetPosition(Mouse.GetState().X, 0);


                // 
                // Game is NOT PAUSED
                // 

                // Guide Open
                if (Guide.IsVisible && Globals.gameState != Globals.GameState.Paused && (Globals.gameState != Globals.GameState.CompanyIntro && Globals.gameState != Globals.GameState.GameIntro))
                {
                    // Pauses when the Guide is shown, outside the intro videos, and marks the
                    // pause as automatic so closing the Guide resumes. A pause set earlier in this
                    // frame makes the state branches below match nothing this frame.
                    oldGameState = Globals.gameState;
                    Globals.gameState = Globals.GameState.Paused;
                    didLoseFocus = true; // We need to find out if we pushed pause or guide made us pause the game. 
                }

                // Logo isn't displayed, show mouse
                if (Globals.gameState != Globals.GameState.CompanyIntro && Globals.gameState != Globals.GameState.GameIntro)
                {
                    // The cursor is hidden on Splash and shown in every other state that reaches
                    // this block.
                    if (Globals.gameState != Globals.GameState.Splash)
                    {
                        if (!showCursor)
                            showCursor = true;
                    }
                    else
                    {
                        if (showCursor)
                            showCursor = false;
                    }

                    // With nobody signed in, the game is forced back to Splash and the sign-in
                    // Guide is opened with one pane and online-only off, unless the Guide is
                    // already showing.
                    if (Gamer.SignedInGamers.Count == 0) // No Sign In
                    {
                        Globals.gameState = Globals.GameState.Splash;
                        Screen_Manager.ScreenManager.JumpToScreenByName("Splash");
                        if (!Guide.IsVisible)
                        {
                            Guide.ShowSignIn(1, false);
                        }
                    }
                }

                // Screens update in every unpaused frame, before the state branches below.
                Screen_Manager.ScreenManager.Update(gameTime);

                // Every Cycle, make sure FULLSCREEN = FULLSCREEN GRAPHICS
                if (Globals.FullScreenEnabled != graphics.IsFullScreen)
                {
                    // If toggling throws, the setting is forced to windowed so the mismatch check
                    // stops retrying every frame.
                    try
                    {
                        graphics.ToggleFullScreen();
                    }
                    catch
                    {
                        Console.Error.WriteLine("Graphics card not suitable for making the game full screen.");
                        Globals.FullScreenEnabled = false;
                    }
                }

                #region Video \ Intro

                // The following states override ALL Screen management.
                if (Globals.gameState == Globals.GameState.CompanyIntro)
                {
                    // Any just-pressed input on any of the four pads stops the video, which counts
                    // as finished below.
                    videoScreen.Update(gameTime);

                    // If any key is pressed then skip
                    if (UserAction.AnyKeyWasJUSTPressed(PlayerIndex.One) || UserAction.AnyKeyWasJUSTPressed(PlayerIndex.Two) || UserAction.AnyKeyWasJUSTPressed(PlayerIndex.Three) || UserAction.AnyKeyWasJUSTPressed(PlayerIndex.Four))
                    {
                        // Hide the video if any key is pressed
                        this.videoScreen.stopVideo();
                    }

                    // Stopped covers both a video that played to its end and one that was skipped.
                    if (videoScreen.VideoState == Microsoft.Xna.Framework.Media.MediaState.Stopped)
                    {
                        Globals.gameState = Globals.GameState.GameIntro;

                        // Can use the same video player for this game intro
                        this.videoScreen.loadAndPlay(this, GraphicsDevice, "Video/game");
                    }
                }
                #endregion
                else if (Globals.gameState == Globals.GameState.GameIntro)
                {
                    // Same skip handling as the company video.
                    videoScreen.Update(gameTime);

                    // If any key is pressed then skip
                    if (UserAction.AnyKeyWasJUSTPressed(PlayerIndex.One) || UserAction.AnyKeyWasJUSTPressed(PlayerIndex.Two) || UserAction.AnyKeyWasJUSTPressed(PlayerIndex.Three) || UserAction.AnyKeyWasJUSTPressed(PlayerIndex.Four))
                    {
                        // Hide the video if any key is pressed
                        this.videoScreen.stopVideo();
                    }

                    // After the game video, the state waits here, reopening sign-in whenever the
                    // Guide is closed, until someone signs in.
                    if (videoScreen.VideoState == Microsoft.Xna.Framework.Media.MediaState.Stopped)
                    {
                        if (Gamer.SignedInGamers.Count == 0)// Not signed in.
                        {
                            if (!Guide.IsVisible)
                            {
                                Guide.ShowSignIn(1, false);
                            }
                        }
                        else
                        {
                            // Music starts only if enabled and not already playing, so a track
                            // carried over from before is not restarted.
                            if(Globals.MusicIsEnabled)
                            {
                                if (MediaPlayer.State != MediaState.Playing)
                                    Audio.PlayMusic("Sounds/Music/Parody");
                            }
                            

                            // Leaves the intro chain for the splash screen; from now on the
                            // sign-in check above keeps a signed-out player on Splash.
                            Globals.gameState = Globals.GameState.Splash;
                            Screen_Manager.ScreenManager.JumpToScreenByName("Splash");
                        }
                    }
                }

                #region Gameplay Management

                else if (Globals.gameState == Globals.GameState.Playing)
                {
                    // The board updates only while nobody has won and the options overlay is
                    // closed.
                    if (winner == null)
                    {
                        if (!Screen_Manager.ScreenManager.OptionsEnabled)
                            Globals.GameBoard.Update(gameTime);

                        // PlayerMadeMove is raised by the board; it is checked for a win and
                        // cleared here, so each move gives one win check and at most one turn
                        // swap.
                        if (Globals.GameBoard.PlayerMadeMove)
                        {
                            CheckForWin();
                            if (winner == null)
                            {
                                // When the move wins, the swap is skipped, so CurrentPlayer stays
                                // the player who won; Draw relies on this for the winner text.
                                if (Globals.CurrentPlayer == Globals.player1)
                                    Globals.CurrentPlayer = Globals.player2;
                                else
                                    Globals.CurrentPlayer = Globals.player1;
                            }

                            // Cleared whether or not the move won.
                            Globals.GameBoard.PlayerMadeMove = false;
                        }
                    }

                    // Runs once per win: the state leaves Playing in the same frame, so this block
                    // is not reached again for the same game.
                    if (winner != null)
                    {
                        Globals.gameState = Globals.GameState.GameOver;

                        if (winner == Globals.player1.Color)// If player one won.
                        {
                            if (Globals.tutorialState == Globals.TutorialState.Zero)
                            {
                                Achievements.IncrementAchievement("Game Playa");
                                Achievements.IncrementAchievement("Game Playa");
                            }
                            // The winner's level score is the board's turn count for its colour;
                            // the loser gets 0.
                            Globals.player1.SetLevelScore(Globals.GameBoard.NumberTurnsTaken(Globals.player1.Color));
                            Globals.player2.SetLevelScore(0);

                            if (Globals.player1.IsCampaigning)
                                Globals.player1.AdjustForCampaignWin();
                            // Outcome achievements are counted only outside networked games and
                            // outside the tutorial; the difficulty one depends on
                            // Globals.AIdifficulty.
                            if (Globals.gameType != Globals.GameType.Networked)
                            {
                                if (Globals.tutorialState == Globals.TutorialState.Zero)
                                    Achievements.IncrementAchievement("Game Winna!");
                                switch (Globals.AIdifficulty)
                                {
                                    case Globals.AIDifficulty.Easy:
                                        Achievements.IncrementAchievement("How Do You Like Your Eggs?");
                                        break;
                                    case Globals.AIDifficulty.Medium:
                                        Achievements.IncrementAchievement("This is Still Pink in the Middle...");
                                        break;
                                    case Globals.AIDifficulty.Hard:
                                        Achievements.IncrementAchievement("Getting There");
                                        break;
                                    case Globals.AIDifficulty.Impossible:
                                        Achievements.IncrementAchievement("Infinite Improbability");
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // A loss for player 1 gives player 2 the turn-count score and player 1
                            // zero.
                            Globals.player1.SetLevelScore(0);
                            Globals.player2.SetLevelScore(Globals.GameBoard.NumberTurnsTaken(Globals.player2.Color));
                            if (Globals.gameType != Globals.GameType.Networked)
                            {
                                if (Globals.tutorialState == Globals.TutorialState.Zero)
                                    Achievements.IncrementAchievement("Game Loser");

                            }
                           
                        }
                        // The end sound is chosen by colour: black plays Winner, white plays
                        // Loser, any other colour plays nothing.
                        if (Globals.tutorialState == Globals.TutorialState.Zero)
                        {
                            if (winner == Color.Black)
                                Audio.PlayMusic("Sounds/Effects/Winner");
                            else if (winner == Color.White)
                                Audio.PlayMusic("Sounds/Effects/Loser");
                        }
                    }
                }

                else if (Globals.gameState == Globals.GameState.GameOver)
                {

                    // Only the button matching the result is updated, using the board's victory
                    // check rather than winner.
                    if (Globals.GameBoard != null)
                    {
                        if (Globals.GameBoard.CheckForVictory() != null)
                        {
                            if (Globals.GameBoard.CheckForVictory() == Globals.player1.Color)
                                winButton.Update(gameTime);
                            else
                                nofriendsButton.Update(gameTime);
                        }
                    }

                    // The board keeps updating on the game over screen unless options are open.
                    if (!Screen_Manager.ScreenManager.OptionsEnabled)
                        Globals.GameBoard.Update(gameTime);

                    #region GameOver Updating Goes Here
                    // Enter, Escape or either button leaves the game over screen; the Clicked
                    // flags are cleared first so the next game over does not fire at once.
                    if (UserAction.EnterKeyJUSTPressed() || UserAction.EscapeKeyJUSTPressed() || winButton.Clicked || nofriendsButton.Clicked)
                    {
                        winButton.Clicked = false;
                        nofriendsButton.Clicked = false;
                        Audio.StopMusic();

                        // Networked games dispose the session and reset the network globals to
                        // their sign-in starting values, and the game type returns to
                        // SinglePlayerLocal.
                        if (Globals.gameType == Globals.GameType.Networked)
                        {
                            // Need to close the NetworkSession
                            if (Globals.networkSession != null)
                            {
                                Globals.networkSession.Dispose();
                                Globals.networkSession = null;
                            }

                            Globals.remoteGamerLeft = false;

                            // CleanUp everything
                            Globals.networkManager.Abort();
                            
                            
                            Globals.currentNetworkState = Globals.NetState.SignIn;
                            Globals.SearchSessions = true;
                            Globals.sessionCreated = true;
                            Globals.gameType = Globals.GameType.SinglePlayerLocal;
                            Globals.startTimer = 1;
                            Globals.startCountDown = 3;
                        }
                        // RestartGame jumps to MainMenu; for a campaign player the jump below
                        // replaces it with the outro video.
                        RestartGame();

                        if (Globals.player1.IsCampaigning)
                        {
                            Screen_Manager.ScreenManager.JumpToScreenByName("CampaignOutroVideo");
                        }
                    }
                    #endregion





                }
                else if (Globals.gameState == Globals.GameState.Menu)
                {
                    // On Splash, records which controller pressed A.
                    if (Screen_Manager.ScreenManager.ActiveScreen.Name == "Splash")
                    {
                        // Start Game
                        for (PlayerIndex x = PlayerIndex.One; x <= PlayerIndex.Four; x++)
                        {
                            if (UserAction.AButtonJUSTPressed(x))
                                controllerIndex = x;
                        }
                    }
                }
                #endregion
            }
            else // Game is Paused
            {
                // If focus was lost because the guide was open, return to the game once it is closed and the game is active.
                if (didLoseFocus && !Guide.IsVisible && base.IsActive)
                {
                    // Only a focus or Guide pause resumes by itself, and only once the Guide is
                    // closed and the window is active; any pause can also be ended by the pause
                    // button.
                    Globals.gameState = oldGameState;
                    didLoseFocus = false;
                }

                // What if user pause button to pause,
                // but then pressed the guide to exit game BEFORE pressing pause again?
                else if(UserAction.Pause(Globals.player1.Index))
                    Globals.gameState = oldGameState;
                
            }

            // Networking : Given seconds since last update and XNA's networking,  update.
            Globals.gameTimeSeconds = (int)gameTime.TotalGameTime.TotalSeconds;
            // Network code updates every frame, paused or not, with the elapsed seconds since the
            // last frame.
            Globals.networkManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            Globals.networkService.Update((float)gameTime.ElapsedGameTime.TotalSeconds);

            // Input state is refreshed last, after every input query of this frame.
            UserAction.Update();

            base.Update(gameTime);
        }

        /// <summary>
        /// Stores the board's victor colour, or null when nobody has won yet.
        /// </summary>
        private void CheckForWin()
        {
            winner = Globals.GameBoard.CheckForVictory();
        }

        /// <summary>
        /// Draws the intro video, then the scene for the current state (or the state saved before a
        /// pause), then the PAUSED text and the cursor on top.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
           

            #region Skip Duplicate Draw Calls

            // During the intro videos only the video is drawn; neither scene branch below matches
            // these states.
            if (Globals.gameState == Globals.GameState.CompanyIntro)
            {
                this.spriteBatch.Begin();
                this.videoScreen.Draw(this.spriteBatch, gameTime);
                this.spriteBatch.End();
            }
            else if (Globals.gameState == Globals.GameState.GameIntro)
            {
                this.spriteBatch.Begin();
                this.videoScreen.Draw(this.spriteBatch, gameTime);
                this.spriteBatch.End();
            }

            #endregion

            #region Pick What To Draw Here

            // Paused = OldState
            Globals.GameState drawableState;
            // While paused the scene of the saved state is drawn, so play or menus stay visible
            // under the PAUSED text.
            if (Globals.gameState == Globals.GameState.Paused)
                drawableState = oldGameState;
            else
                drawableState = Globals.gameState;
            

            // Play and game over draw in layers: background at full screen, board in its own
            // viewport, then screens, then text, resetting the viewport between layers.
            if (drawableState == Globals.GameState.Playing || drawableState == Globals.GameState.GameOver)
            {
                // Start Clean Up:
                GraphicsDevice.Clear(Color.CornflowerBlue);

                // Draw Background ... Cleared before it does so it can take up whole screen
                GraphicsDevice.Viewport = new Viewport(0, 0, Globals.ScreenWidth, Globals.ScreenHeight);

                spriteBatch.Begin();
                spriteBatch.Draw(Globals.gameBackground, Vector2.Zero, Color.White);

                // The tutorial overlay is drawn over the background only while a tutorial is
                // active.
                if (Globals.tutorialState != Globals.TutorialState.Zero)
                    Globals.TutorialBoard.DrawTutorial(spriteBatch);

                spriteBatch.End();


                // Draw Board
                GraphicsDevice.Viewport = GameBoardViewport;
                spriteBatch.Begin();
                Globals.GameBoard.Draw(spriteBatch);
                spriteBatch.End();

                // Setup for drawing text on screen
                GraphicsDevice.Viewport = new Viewport(0, 0, Globals.ScreenWidth, Globals.ScreenHeight);

                // Draw Screens BEFORE All Text
                ScreenManager.Draw(spriteBatch, gameTime);
                // The turn text is centred: on a 1280-wide screen with 300-pixel text, x = 640 -
                // 150 = 490, at y 50.
                if (winner == null && Globals.tutorialState == Globals.TutorialState.Zero)
                {
                    // Draw Turn:
                    spriteBatch.Begin();
                    spriteBatch.DrawString(
                        font,
                        "Current Turn: " + Globals.CurrentPlayer.Faction.ToString(),
                        new Vector2(
                            Globals.ScreenWidth / 2 - font.MeasureString("Current Turn: " + Globals.CurrentPlayer.Faction.ToString()).X / 2,
                            50),
						Color.White);
                    spriteBatch.End();
                }
                else if (winner != null)
                {
                    // Draw Winner:
                    spriteBatch.Begin();
                    // CurrentPlayer is still the mover who won, because Update skips the turn swap
                    // on a winning move.
                    string winString = "Winner: " + Globals.CurrentPlayer.Faction.ToString() + ". Press Enter";
                    if (!Screen_Manager.ScreenManager.OptionsEnabled)
                        spriteBatch.Draw(CLICK, new Vector2(50, 50), Color.White);
                    if (Globals.GameBoard.CheckForVictory() == Globals.player1.Color)
                        winButton.Draw(spriteBatch);
                    else
                        nofriendsButton.Draw(spriteBatch);
                    // The winner text is centred then shifted 320 pixels right; with a 1280 width
                    // and 200-pixel text, x = 640 - 100 + 320 = 860, and y is 10% of the height.
                    spriteBatch.DrawString(
                        font,
                        winString,
                        new Vector2(
                            Globals.ScreenWidth / 2 - font.MeasureString(winString).X / 2 + 320,
                            .1f * Globals.ScreenHeight),
                        Color.Red);
                    spriteBatch.End();
                }
                
            }
            else if (drawableState == Globals.GameState.Menu || drawableState == Globals.GameState.Lobby || drawableState == Globals.GameState.Splash)
            {
                // Menu, Lobby and Splash draw the menu background and then the screens; states not
                // listed draw only what the intro block and overlays add.
                spriteBatch.Begin();
                spriteBatch.Draw(Globals.menuBackground, Vector2.Zero, Color.White);
                spriteBatch.End();

                // Draw Screens BEFORE All Text
                ScreenManager.Draw(spriteBatch, gameTime);
            }

            #endregion


            // Setup for text on EVERY above state
            GraphicsDevice.Viewport = new Viewport(0, 0, Globals.ScreenWidth, Globals.ScreenHeight);


            // Show paused messages
            if (Globals.gameState == Globals.GameState.Paused)
            {
                // Centres PAUSED both ways using its measured size.
                spriteBatch.Begin();
                spriteBatch.DrawString(
                    font,
                    "PAUSED",
                    new Vector2(
                        Globals.ScreenWidth / 2 - font.MeasureString("PAUSED").X / 2,
                        Globals.ScreenHeight / 2 - font.MeasureString("PAUSED").Y / 2),
					Color.White);
                spriteBatch.End();
            }



            // The cursor is drawn last so it sits above every other layer, at the current mouse
            // position.
            spriteBatch.Begin();
            if (showCursor)
                spriteBatch.Draw(cursor, new Vector2(Mouse.GetState().X, Mouse.GetState().Y), Color.White);

            spriteBatch.End();

            base.Draw(gameTime);
        }

       

        

        

 
        #region Cleaning Up

        /// <summary>
        /// Writes the save on exit only when IsSavingOnExit was set after the load in Initialize.
        /// </summary>
        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            if (IsSavingOnExit)
                MasterSave.Save(MasterSave.FilePath);
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Returns to the main menu in the Menu state, leaves tutorial mode and clears winner, so
        /// the next Playing state starts with no winner and the turn text shows again.
        /// </summary>
        private void RestartGame()
        {
            Screen_Manager.ScreenManager.JumpToScreenByName("MainMenu");
            Globals.gameState = Globals.GameState.Menu;
            Globals.tutorialState = Globals.TutorialState.Zero;
            winner = null;
            
        }
        #endregion
    }
}
