using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using LOA;

namespace rotary
{
    /// <summary>
    /// The main menu's row of game kinds. Clicking a label makes its item active and shows
    /// its choices; the active item's Go button tells the menu what was chosen.
    /// </summary>
    class RotaryMenu
    {
        /// <summary>
        /// Must match the 200-pixel hit box width in RotaryMenuItem, or clicks and layout drift
        /// apart.
        /// </summary>
        private const int labelWidth = 200;
        private const int itemSpacing = 20;

        Game game;
        Vector2 position;
        List<RotaryMenuItem> items = new List<RotaryMenuItem>();

        public RotaryMenu(Game game, Vector2 position)
        {
            this.game = game;
            this.position = position;
            ActiveMenuItem = string.Empty;
            MenuSubItemChosen = string.Empty;
        }

        public void InitializeFullMenu()
        {
            InitializeMenu(true);
        }

        /// <summary>
        /// The trial version has no campaign.
        /// </summary>
        public void InitializeTrialMenu()
        {
            InitializeMenu(false);
        }

        /// <summary>
        /// An empty choice array gives an item with only a label and a Go button.
        /// </summary>
        private void InitializeMenu(bool withCampaign)
        {
            List<string> names = new List<string>();
            List<string[]> labels = new List<string[]>();

            names.Add("Tutorial"); labels.Add(new string[0]);
            names.Add("QuickPlay"); labels.Add(new string[0]);
            names.Add("CustomGame"); labels.Add(new string[0]);
            if (withCampaign)
            {
                names.Add("Campaign"); labels.Add(new string[] { "Conservation", "Nature", "Oil", "Rogue" });
            }
            names.Add("Multiplayer"); labels.Add(new string[] { "Local", "The Network" });

            // One row at the menu's height, centred on the screen
            int rowWidth = names.Count * labelWidth + (names.Count - 1) * itemSpacing;
            // Full menu: 5 items give 5 * 200 + 4 * 20 = 1080 pixels. Trial: 4 items give 860
            // pixels.
            Vector2 location = new Vector2((Globals.ScreenWidth - rowWidth) / 2, position.Y);

            // Cleared so building the menu again replaces the items instead of appending to them.
            items.Clear();
            for (int i = 0; i < names.Count; i++)
            {
                items.Add(new RotaryMenuItem(game, names[i], labels[i], location, this));
                location.X += labelWidth + itemSpacing;
            }
        }

        public void Update(GameTime gameTime)
        {
            // Enabled defaults to false, so nothing responds until the caller turns it on.
            if (!Enabled)
                return;

            foreach (RotaryMenuItem item in items)
            {
                item.Update(gameTime);

                // The else branch means a click that activates an item cannot also count as its Go
                // in the same frame. Only one item is active at a time.
                if (item.LabelClicked && !item.IsActive)
                {
                    foreach (RotaryMenuItem other in items)
                        other.IsActive = false;
                    item.IsActive = true;
                    Audio.PlaySound("Sounds/Effects/MenuMove");
                }
                else if (item.IsActive && item.GoClicked)
                {
                    // These stay set until the caller resets them; the menu never clears them.
                    MenuSubItemChosen = item.RadioButtonChosen;
                    ActiveMenuItem = item.Name;
                    Audio.PlaySound("Sounds/Effects/MenuSelection");
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (RotaryMenuItem item in items)
                item.Draw();
        }

        #region Properties
        public bool Enabled { get; set; }

        /// <summary>
        /// The name of the item whose Go button was clicked, empty until then.
        /// </summary>
        public string ActiveMenuItem { get; set; }

        /// <summary>
        /// The choice picked in that item (a faction, "Local" or "The Network").
        /// </summary>
        public string MenuSubItemChosen { get; set; }
        #endregion
    }
}
