/*
 * A static registry of named screens with one active screen and an optional Options overlay.
 * Initialize must be called before Update and Draw do anything. A screen made active earlier is
 * initialized then, and screens made active later are initialized during the switch. While the
 * overlay is on, only the Options screen is updated, but the active screen is still drawn under
 * it.
 */
#region Using directives

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace Screen_Manager
{
    /// <summary>
    /// An object containing all the screens in the game.
    /// Allows users to go back and forth through the screens.
    /// </summary>
    public static class ScreenManager
    {
        #region Public Manager Methods

        /// <summary>
        /// Adds a screen to the current list of screens
        /// </summary>
        public static void AddScreen(Screen screen) 
        {
            // Names are unique: a screen with a name already present is ignored, and the first one
            // is kept.
            foreach (var scr in _screens)
            {
                if (scr.Name == screen.Name)
                {
                    return;
                }
            }
            _screens.Add(screen);
        }

        public static int ScreenCount() { return _screens.Count; }

        /// <summary>
        /// The List indexer throws for an index out of range.
        /// </summary>
        public static Screen GetScreen(int idx) { return _screens[idx]; }

        public static Screen GetScreenByName(string name) 
        {
            foreach (var screen in _screens)
            {
                if (screen.Name == name)
                {
                    return screen;
                }
            }
            // Returns null when no screen has that name.
            return null;
        }

        public static bool ReplaceScreen(ref Screen s) 
        {
            for (int i = 0; i < _screens.Count; i++) 
            {
                if (_screens[i].Name == s.Name)
                {
                    // Replaces by name only; the ref parameter itself is never reassigned.
                    _screens[i] = s;
                    return true;
                }
            }
            return false;
        }

        public static void JumpToScreenByName(string name) 
        {
            foreach (var screen in _screens) 
            {
                if (screen.Name == name) 
                {
                    // PreviousScreen is recorded even when jumping to the same screen, which shuts
                    // that screen down and initializes it again.
                    PreviousScreen = ActiveScreen;

                    if (ActiveScreen != null)
                    {
                        ActiveScreen.Shutdown();
                    }
                    ActiveScreen = screen;
                    // Before the manager starts, initialization is left to
                    // ScreenManager.Initialize.
                    if (_started == true)
                        ActiveScreen.Initialize();
                    // An unknown name changes nothing.
                    return;
                }
            }
        }

        public static void Initialize() 
        {
            _started = true;
            if (ActiveScreen != null)
            {
                ActiveScreen.Initialize();
            }
        }

        public static void GoBackOneScreen()
        {
            if (PreviousScreen != null)
            {
                // Going back records the screen just left as previous, so repeated calls switch
                // between two screens.
                JumpToScreenByName(PreviousScreen.Name);
            }
        }

        public static void Update(GameTime gameTime) 
        {
            if (_started == false) return;
            // The mouse position is refreshed into Globals before any screen updates.
            LOA.Globals.MousePosition = Microsoft.Xna.Framework.Input.Mouse.GetState().Position;
            if (ActiveScreen != null)
            {
                // While Options is active, the active screen is frozen and only the Options screen
                // updates.
                if (optionsScreenActive == false)
                    ActiveScreen.Update(gameTime);
                else
                {
                    foreach (var screen in _screens)
                    {
                        if (screen.Name == "Options")
                            screen.Update(gameTime);
                    }
                }
                    
            }
        }

        public static void Draw(SpriteBatch spriteBatch, GameTime gameTime) 
        {
            if (_started == false) return;
            if (ActiveScreen != null) 
            {
                // The active screen is drawn first, so Options is drawn on top of it.
                ActiveScreen.Draw(spriteBatch, gameTime);
                if (optionsScreenActive == true)
                {

                    foreach (var screen in _screens)
                    {
                        if (screen.Name == "Options")
                            screen.Draw(spriteBatch, gameTime);
                    }
                }
            }
        }

        public static void EnableOptionsScreen()
        {
            optionsScreenActive = true;
            // Throws if no "Options" screen is registered; the screen is initialized again on
            // every enable.
            GetScreenByName("Options").Initialize();
        }

        public static void DisableOptionsScreen()
        {
            // The Options screen is not shut down, only hidden.
            optionsScreenActive = false;
        }
        #endregion

        public static bool OptionsEnabled
        {
            get { return optionsScreenActive; }
        }

        private static bool optionsScreenActive = false;

        #region Properties

        /// <summary>
        /// Set by JumpToScreenByName and read by GoBackOneScreen.
        /// </summary>
        public static Screen PreviousScreen = null;
        public static Screen ActiveScreen = null;
        
        #endregion

        private static List<Screen> _screens = new List<Screen>();
        /// <summary>
        /// Set by Initialize; until then Update and Draw return at once.
        /// </summary>
        private static bool _started = false;
    }
}
