/*
 * Base screen for the screen manager that loads a font and three shared buttons (menu, options,
 * exit), then updates and draws them every frame. LoadContent must run before Update or Draw,
 * because the buttons are only created there. Exiting the game and leaving a networked game both
 * ask through asynchronous Guide message boxes, and their callbacks store the index the player
 * chose. The exit answer is acted on in a later Update, while the networking callback ends the
 * session straight away. Derived screens override the virtual methods, and the menu button is only
 * updated and drawn outside the Menu game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using FITG.Components;


namespace Screen_Manager
{
    /// <summary>
    /// Screen to be used with ScreenManager
    /// </summary>
    public class Screen 
    {
        //Objects
        protected Game game;
        protected SpriteFont spriteFont;

        // name
        private string name;



        //Buttons
        ThreeStateButton buttonOptions;
        ThreeStateButton buttonExit;
        ThreeStateButton buttonMenu;
        

        /// <summary>
        /// Index picked in the leave-networked-game box, where 0 is the first item, "Yes".
        /// </summary>
        private int? exitNetworkingConfirmationResult;

        //Variables
        private Int32? exitConfirmationResult;

        // Device.
        protected GraphicsDevice _device = null;

        public Screen(GraphicsDevice device, Game g, string name)
        {
            this.Name = name;
            _device = device;
            game = g;
        }

        ~Screen()
        {

        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public virtual bool Initialize()
        {
            return true;
        }

        public virtual void LoadContent()
        {
            //Font
            spriteFont = game.Content.Load<SpriteFont>("Fonts/soulmission20");

            //Buttons 
            buttonOptions = new ThreeStateButton(game.Content, LOA.Globals.ButtonOptionsPrefix, new Vector2(930, 80));
            buttonExit = new ThreeStateButton(game.Content, LOA.Globals.ButtonExitPrefix, new Vector2(1010, 80));
            buttonMenu = new ThreeStateButton(game.Content, LOA.Globals.ButtonMenuPrefix, new Vector2(850, 80));

            // The menu button is not enabled here because Update sets its state every frame.
            buttonOptions.Enabled = true;
            buttonExit.Enabled = true;

        }

        public virtual void Shutdown()
        {

        }

        public virtual void Update(GameTime gameTime)
        {
            // Reset every frame, then switched off again below while a game has no winner check
            // passing.
            buttonMenu.Enabled = true;
            
            // ConfirmExit sets this from the message box callback, and 0 is the index of "Yes", so
            // the game exits on the Update after the box closes. A null value or 1 leaves it
            // running.
            if (exitConfirmationResult == 0)
                game.Exit();

            if (buttonExit.Clicked == true)
            {
                List<string> items = new List<string>();
                LOA.Audio.PlaySound("Sounds/Effects/MenuSelection");
                items.Add("Yes");
                items.Add("No");

                try
                {
                    // Focus index 1 makes "No" the default. If the Guide cannot show the box, the
                    // catch exits without asking.
                    Guide.BeginShowMessageBox(LOA.Globals.player1.Index, "Fun in the Gulf - Exit?", "Are you sure you want to exit Fun in the Gulf?", items, 1, MessageBoxIcon.Alert, ConfirmExit, null);
                }
                catch
                {
                    game.Exit();

                }
            }

            if(buttonOptions.Clicked == true)
            {
                ScreenManager.EnableOptionsScreen();
                LOA.Audio.PlaySound("Sounds/Effects/MenuSelection");
                // Clearing the click stops the options screen from being enabled again on every
                // following frame.
                buttonOptions.Clicked = false;                
            }

            if (LOA.Globals.gameState != LOA.Globals.GameState.Menu)
            {
                // The menu button works only while a board exists and CheckForVictory returns
                // null, meaning no winner yet. Otherwise it is disabled.
                if (LOA.Globals.GameBoard != null && LOA.Globals.GameBoard.CheckForVictory() == null)
                    buttonMenu.Enabled = true;
                else
                    buttonMenu.Enabled = false;
                                
                if (buttonMenu.Clicked == true)
                {
                    // Local games jump straight to the menu. Networked games confirm first,
                    // because leaving tears down the session.
                    if (LOA.Globals.gameType != LOA.Globals.GameType.Networked)
                    {
                        ScreenManager.JumpToScreenByName("MainMenu");
                        LOA.Audio.PauseMusic();

                        //If the game has not ended
                        if (LOA.Globals.GameBoard.CheckForVictory() == null)
                            ((MainMenu)ScreenManager.GetScreenByName("MainMenu")).EnableResumeMenuButton();
                        // Switching to Menu state makes this screen stop updating and drawing the
                        // menu button.
                        LOA.Globals.gameState = LOA.Globals.GameState.Menu;
                        
                    }
                    else
                    {
                        List<string> items = new List<string>();
                        LOA.Audio.PlaySound("Sounds/Effects/MenuSelection");
                        items.Add("Yes");
                        items.Add("No");

                        try
                        {
                            Guide.BeginShowMessageBox(LOA.Globals.player1.Index, "Quit Networking Game?", "Are you sure you want to exit Networking Game?", items, 1, MessageBoxIcon.Error, ConfirmExitNetworking, null);
                        }
                        catch
                        {
                            //A exception is thrown if several messages are appears like the Gamer Tag is not sign
                            System.Console.WriteLine("Exception");
                            // When the box cannot be shown, the player leaves the networked game
                            // without confirmation.
                            exitNetworkingGame();
                        }
                    }
                }

                // Updated only outside the Menu state, which matches the condition in Draw.
                buttonMenu.Update(gameTime);
            }

            buttonOptions.Update(gameTime);
            buttonExit.Update(gameTime);
        }

        /// <summary>
        /// Runs when the box closes. Only index 0 ("Yes") leaves the game, and a dismissed box
        /// yields no index.
        /// </summary>
        private void ConfirmExitNetworking(IAsyncResult result)
        {
            exitNetworkingConfirmationResult = Guide.EndShowMessageBox(result);

            if (exitNetworkingConfirmationResult == 0)
            {
                System.Console.WriteLine("confirmationResult");
                exitNetworkingGame();
            }
        }

        /// <summary>
        /// Disposes and clears the session before aborting the network manager. It then resets the
        /// network globals to the sign-in state and returns to the main menu as a single-player
        /// local game, with the start timer and countdown reset.
        /// </summary>
        private void exitNetworkingGame()
        {
            if (LOA.Globals.networkSession != null)
            {
                LOA.Globals.networkSession.Dispose();
                LOA.Globals.networkSession = null;
            }

            LOA.Globals.networkManager.Abort();

            LOA.Globals.currentNetworkState = LOA.Globals.NetState.SignIn;
            LOA.Globals.SearchSessions = true;
            LOA.Globals.sessionCreated = true;
            LOA.Globals.remoteGamerLeft = false;

            LOA.Audio.PlaySound("Sounds/Effects/MenuBack");

            ScreenManager.JumpToScreenByName("MainMenu");
            LOA.Globals.gameState = LOA.Globals.GameState.Menu;
            LOA.Globals.gameType = LOA.Globals.GameType.SinglePlayerLocal;
            LOA.Globals.startTimer = 1;
            LOA.Globals.startCountDown = 3;
        }


        /// <summary>
        /// Calls Begin and End on the batch itself, so the caller must not pass a batch that is
        /// already begun.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();

            //We don't need the menu button in the menu
            if (LOA.Globals.gameState != LOA.Globals.GameState.Menu)
                buttonMenu.Draw(spriteBatch);

            buttonOptions.Draw(spriteBatch);
            buttonExit.Draw(spriteBatch);
            spriteBatch.End();
        }

        /// <summary>
        /// Only stores the answer, so the exit itself happens in Update rather than inside the
        /// callback.
        /// </summary>
        private void ConfirmExit(IAsyncResult result)
        {
            exitConfirmationResult = Guide.EndShowMessageBox(result);
        }
    }
}
