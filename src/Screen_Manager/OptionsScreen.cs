/*
 * Shows a four-row options menu with an On/Off column and a back button, all drawn inside a 400 by
 * 300 viewport at (440, 210). The constructor lays out the rows, and Initialize fills OptionStates
 * from the LOA.Globals settings. Update hit-tests the mouse, flips the chosen row's entry and its
 * global, and closes the screen through ScreenManager on exit or back. Rows, OptionStates and
 * MenuItems all share one index, so the AddMenuItem calls and Initialize's adds must stay in the
 * same order.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Screen_Manager
{
    /// <summary>
    /// Screen that displays options that you can choose
    /// </summary>
    class OptionsScreen : Screen
    {
        #region fields
        /// <summary>
        /// Index of the highlighted row. It starts at 0, so the first row is highlighted before the
        /// mouse moves.
        /// </summary>
        protected int CurrentMenuItem = 0;
        /// <summary>
        /// Layout origin of the rows in viewport coordinates. Draw reassigns it and reuses it as
        /// the cursor for the On/Off column.
        /// </summary>
        protected Vector2 MenuItemPosition = new Vector2(10,10);
        protected int MenuItemSpacing = 50;
        protected bool IsOverMenuItem = false;
        /// <summary>
        /// Holds one entry per row at the same index. It is filled by Initialize, and Update and
        /// Draw index it, so Initialize must run before them.
        /// </summary>
        private List<bool> OptionStates;
        protected List<LOA.MenuItem> MenuItems;
        private Texture2D background;
        protected MouseState newMouseState;
        protected MouseState oldMouseState;
        protected Vector2 mousePosition;
        FITG.Components.ThreeStateButton buttonBack;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The graphics device</param>
        /// <param name="g">Reference to the main game object</param>
        public OptionsScreen(GraphicsDevice device, Game g) : base(device, g, "Options")
        {
            // Load all the assets
            LoadContent();
            // Initializing Items in the menu
            MenuItems = new List<LOA.MenuItem>();
            // Add all of the console based menu items here
            AddMenuItem("Background Music");
            AddMenuItem("Sound Effects");
            AddMenuItem("Full Screen");
            AddMenuItem("Cheat Mode");
        }
        /// <summary>
        /// Initialize these objects
        /// </summary>
        public override bool Initialize()
        {
            // Added in the same order as the AddMenuItem calls, so OptionStates[i] is the current
            // value for row i.
            OptionStates = new List<bool>();
            OptionStates.Add(LOA.Globals.MusicIsEnabled);
            OptionStates.Add(LOA.Globals.SoundEffectsEnabled);
            OptionStates.Add(LOA.Globals.FullScreenEnabled);
            OptionStates.Add(LOA.Globals.CheatMode);
            return base.Initialize();
        }
        /// <summary>
        /// Load assets storage
        /// </summary>
        public override void LoadContent()
        {
            background = game.Content.Load<Texture2D>("Textures/Backgrounds/options");
            buttonBack = new FITG.Components.ThreeStateButton(game.Content, LOA.Globals.ButtonBackPrefix, new Vector2(280, 250) ,new Vector2(440, 210), .75f);
            buttonBack.Enabled = true;
            buttonBack.Clickable = true;
            base.LoadContent();
        }
        /// <summary>
        /// Call the shut down routine
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
        }
        #endregion
        #region Update & Draw
        /// <summary>
        /// Update the screen
        /// </summary>
        /// <param name="gameTime">The game time</param>
        public override void Update(GameTime gameTime)
        {
            // Get input
            newMouseState = Mouse.GetState();
            // The cursor is moved into viewport coordinates by subtracting the viewport origin
            // (440, 210). For example, the mouse at (460, 270) gives (20, 60), which hits the
            // second row at Y 60 if its text is wider than 10 pixels.
            Rectangle mouseRectangle = new Rectangle(newMouseState.X - 440,
                       newMouseState.Y - 210, 1, 1);
            IsOverMenuItem = false;

            foreach (LOA.MenuItem item in MenuItems)
            {
                Rectangle buttonRectangle = item.Me;
                if (buttonRectangle.Intersects(mouseRectangle))
                {
                    // If the cursor suddenly changes positions
                    if (CurrentMenuItem != item.Position)
                    {
                        // Play move sound
                        LOA.Audio.PlaySound("Sounds/Effects/MenuMove");
                        CurrentMenuItem = item.Position;
                    }
                    IsOverMenuItem = true;
                }
            }
            // Selection counts only while the cursor is over a row, so the MenuSelectionMade path
            // also needs a hovered row.
            if ((LOA.UserAction.MenuSelectionMade(LOA.Globals.player1.Index) && IsOverMenuItem) || (LOA.UserAction.LeftMouseJUSTClicked() && IsOverMenuItem))
            {
                // select the menu item
                OptionStates[CurrentMenuItem] = !OptionStates[CurrentMenuItem];
                LOA.Audio.PlaySound("Sounds/Effects/MenuSelection");
                // Each global is flipped on its own rather than copied from OptionStates, so the
                // two stay equal only because Initialize filled the list from the globals.
                if (MenuItems[CurrentMenuItem].Name == "Background Music")
                {
                    LOA.Globals.MusicIsEnabled = !LOA.Globals.MusicIsEnabled;
                    // The audio flag follows the list entry, and then music is stopped or its loop
                    // restarted to match.
                    LOA.Audio.PlayBackgroundMusic = OptionStates[CurrentMenuItem];
                    if(!LOA.Audio.PlayBackgroundMusic)LOA.Audio.StopMusic();
                    if (LOA.Audio.PlayBackgroundMusic) LOA.Audio.PlayLoop();
                }
                else if(MenuItems[CurrentMenuItem].Name == "Sound Effects")
                {
                    LOA.Globals.SoundEffectsEnabled = !LOA.Globals.SoundEffectsEnabled;
                    LOA.Audio.PlaySoundEffects = OptionStates[CurrentMenuItem];
                }
                else if (MenuItems[CurrentMenuItem].Name == "Full Screen")
                {
                    LOA.Globals.FullScreenEnabled = !LOA.Globals.FullScreenEnabled;
                }
                else if (MenuItems[CurrentMenuItem].Name == "Cheat Mode")
                {
                    LOA.Globals.CheatMode = !LOA.Globals.CheatMode;
                }
            }
            base.Update(gameTime);
            // buttonBack.Clicked is read before buttonBack.Update runs below, so it reflects the
            // button's previous update.
            if (LOA.UserAction.ExitMenu(LOA.Globals.player1.Index) || buttonBack.Clicked)
            {
                // Play back sound
                LOA.Audio.PlaySound("Sounds/Effects/MenuBack");

                ScreenManager.DisableOptionsScreen();
            }
            buttonBack.Update(gameTime);
            oldMouseState = newMouseState;
        }
        private enum ControlState
        {
            Unpressed = 0,
            Highlighted = 1,
            Depressed = 2
        }
        /// <summary>
        /// Draw the Background and menu strings
        /// </summary>
        /// <param name="spriteBatch">Batch to draw</param>
        /// <param name="gameTime">The Game Time</param>
        public override void Draw(SpriteBatch spriteBatch,
           GameTime gameTime)
        {
            // Row positions come from the rectangles built in AddMenuItem. MenuItemPosition is
            // reset here and then used as the On/Off cursor at X 300, stepping by MenuItemSpacing
            // so each value lines up with its row.
            MenuItemPosition = new Vector2(10, 10);
            spriteBatch.Begin();
            // Setting the device viewport makes the drawing that follows relative to (440, 210)
            // and clipped to 400 by 300. The viewport stays set after this method returns.
            Viewport vp = new Viewport();
            vp.X = 440;
            vp.Y = 210;
            vp.Height = 300;
            vp.Width = 400;
            _device.Viewport = vp;
            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            foreach (LOA.MenuItem item in MenuItems)
            {
                if (item.Position == CurrentMenuItem)
                    spriteBatch.DrawString(spriteFont, item.Name, new Vector2
                        (item.Me.X, item.Me.Y), Color.Yellow);
                else
                    spriteBatch.DrawString(spriteFont, item.Name, new Vector2(item.Me.X, item.Me.Y), Color.White);
            }
            MenuItemPosition = new Vector2(300, 10);
            foreach (bool isOn in OptionStates)
            {
                if (isOn)
                    spriteBatch.DrawString(spriteFont, "On", MenuItemPosition, Color.White);
                else
                    spriteBatch.DrawString(spriteFont, "Off", MenuItemPosition, Color.White);
                MenuItemPosition.Y += MenuItemSpacing;
            }
            buttonBack.Draw(spriteBatch);
            spriteBatch.End();
        }
        #endregion
        #region Private Functions
        /// <summary>
        /// Add a menu item
        /// </summary>
        /// <param name="item">The string for the menu item</param>
        protected void AddMenuItem(string item)
        {
            // Row i is placed at MenuItemPosition.Y + MenuItemSpacing * i and sized to its text;
            // for example, the third row (i = 2) lands at Y 10 + 50 * 2 = 110. The stored position
            // equals the list index at insertion, which lets CurrentMenuItem index both MenuItems
            // and OptionStates.
            Vector2 size = spriteFont.MeasureString(item);
            Rectangle me = new Rectangle((int)MenuItemPosition.X, (int)MenuItemPosition.Y + MenuItemSpacing * MenuItems.Count,
                (int)size.X, (int)size.Y);
            MenuItems.Add(new LOA.MenuItem(item, me, MenuItems.Count));
        }
        #endregion

    }

}
