/*
 * Campaign faction picker. It lists the four factions as menu items and draws each one with the
 * player's highest campaign level, plus a marker beside the faction in progress. On selection it
 * records the player's faction and the fixed opposing faction, then opens the level select screen.
 * Hover and highlight state come from the base menu's Update, which runs at the end of this
 * screen's Update, so input is tested against the state left by the previous frame. Backing out
 * returns to the main menu.
 */
using System.Collections.Generic;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Screen_Manager
{
    class CampaignCharacterSelectScreen : MenuWithItems
    {
        public CampaignCharacterSelectScreen(GraphicsDevice device, Game g)
            : base(device, g, "CampaignCharacterSelect")
        {
            game = g;
            LoadContent();
        }

        /// <summary>
        /// The position argument equals the current count, 0 to 3, which fixes both the item's
        /// index and its vertical slot; the list is rebuilt from empty on each call.
        /// </summary>
        public override bool Initialize()
        {
            MenuItems = new List<MenuItem>();
            AddMenuItem(Globals.FactionType.Conservation.ToString(), MenuItems.Count);
            AddMenuItem(Globals.FactionType.Nature.ToString(), MenuItems.Count);
            AddMenuItem(Globals.FactionType.Oil.ToString(), MenuItems.Count);
            AddMenuItem(Globals.FactionType.Rogue.ToString(), MenuItems.Count);

            return base.Initialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        /// <summary>
        /// Replaces the base drawing entirely, so the particles and moving target are not shown.
        /// Items are laid out from MenuItemPosition in MenuItemSpacing steps, the same layout
        /// AddMenuItem uses for the hit rectangles.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();

            Viewport viewport = new Viewport();
            viewport.Height = Globals.ScreenHeight;
            viewport.Width = Globals.ScreenWidth;

            _device.Viewport = viewport;
            _device.Clear(Color.Black);

            Vector2 pos = MenuItemPosition;
            int offset = MenuItemSpacing;
            foreach (MenuItem m in MenuItems)
            {
                // The highlight matches by name rather than by Position, which works because the
                // four names are distinct.
                if (m.Name == MenuItems[CurrentMenuItem].Name)
                    spriteBatch.DrawString(spriteFont, m.Name, pos, Color.Yellow);
                else
                    spriteBatch.DrawString(spriteFont, m.Name, pos, Color.White);

                // Level and resume text appear only after the player's saved data has been read.
                if (Globals.player1.DidReadData)
                {
                    //Draw Max Level
                    Globals.FactionType fac = Globals.FactionType.Conservation;
                    // Maps the item's name back to its faction; Conservation is the fallback if no
                    // name matches.
                    List<Globals.FactionType> fl = new List<Globals.FactionType>();
                    fl.Add(Globals.FactionType.Conservation);
                    fl.Add(Globals.FactionType.Nature);
                    fl.Add(Globals.FactionType.Oil);
                    fl.Add(Globals.FactionType.Rogue);

                    foreach (Globals.FactionType f in fl)
                        if (f.ToString() == m.Name)
                            fac = f;

                    switch (fac)
                    {
                        case Globals.FactionType.Conservation:
                            // Drawn 20 pixels past the measured width of the name, so it follows
                            // text of any length.
                            spriteBatch.DrawString(spriteFont, Globals.player1.MaxCampaignLevelConservation.ToString(), new Vector2(pos.X + spriteFont.MeasureString(m.Name).X + 20.0f, pos.Y), Color.White);
                            break;
                        case Globals.FactionType.Nature:
                            spriteBatch.DrawString(spriteFont, Globals.player1.MaxCampaignLevelNature.ToString(), new Vector2(pos.X + spriteFont.MeasureString(m.Name).X + 20.0f, pos.Y), Color.White);
                            break;
                        case Globals.FactionType.Oil:
                            spriteBatch.DrawString(spriteFont, Globals.player1.MaxCampaignLevelOil.ToString(), new Vector2(pos.X + spriteFont.MeasureString(m.Name).X + 20.0f, pos.Y), Color.White);
                            break;
                        case Globals.FactionType.Rogue:
                            spriteBatch.DrawString(spriteFont, Globals.player1.MaxCampaignLevelRogue.ToString(), new Vector2(pos.X + spriteFont.MeasureString(m.Name).X + 20.0f, pos.Y), Color.White);
                            break;
                    }

                    //Draw if its the faction in progress
                    if (Globals.player1.Faction.ToString() == m.Name)
                    {
                        // Drawn 120 pixels past the name, leaving room for the level number.
                        spriteBatch.DrawString(spriteFont, "Resume!!", new Vector2(pos.X + spriteFont.MeasureString(m.Name).X + 120.0f, pos.Y), Color.White);
                    }
                }
                pos.Y += offset;
            }
            spriteBatch.End();
        }
        public override void Update(GameTime gameTime)
        {
            // Refreshed every frame from the gamer signed in at PlayerIndex.One, with campaign
            // mode flagged on.
            Globals.player1.GamerTag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
            Globals.player1.IsCampaigning = true;
            // A click counts only while the cursor is over an item.
            if (UserAction.MenuSelectionMade(Globals.player1.Index) || (UserAction.LeftMouseJUSTClicked() && IsOverMenuItem))
            {
                Audio.PlaySound("Sounds/Effects/MenuSelection");

                List<Globals.FactionType> fl = new List<Globals.FactionType>();
                fl.Add(Globals.FactionType.Conservation);
                fl.Add(Globals.FactionType.Nature);
                fl.Add(Globals.FactionType.Oil);
                fl.Add(Globals.FactionType.Rogue);

                foreach (Globals.FactionType f in fl)
                {
                    if (MenuItems[CurrentMenuItem].Name == f.ToString())
                    {
                        Globals.player1.Faction = f;

                        //Set Opponents Faction (Campaign Mode Exclusive!!!)
                        switch (f)
                        {
                            // Opponents are paired both ways: Conservation and Oil face each
                            // other, as do Nature and Rogue.
                            case Globals.FactionType.Conservation:
                                Globals.player2.Faction = Globals.FactionType.Oil;
                                break;
                            case Globals.FactionType.Nature:
                                Globals.player2.Faction = Globals.FactionType.Rogue;
                                break;
                            case Globals.FactionType.Oil:
                                Globals.player2.Faction = Globals.FactionType.Conservation;
                                break;
                            case Globals.FactionType.Rogue:
                                Globals.player2.Faction = Globals.FactionType.Nature;
                                break;
                        }

                        
                        // Runs after both factions are set. The level select screen is then
                        // initialized again on each entry.
                        Globals.player1.AssignMaxCampaignLevel();
                        ScreenManager.JumpToScreenByName("CampaignLevelSelect");
                        ScreenManager.ActiveScreen.Initialize();
                    }
                }
            }
            else if (UserAction.ExitMenu(Globals.player1.Index))
            {
                Audio.PlaySound("Sounds/Effects/MenuBack");
                ScreenManager.JumpToScreenByName("MainMenu");
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Callback that completes an asynchronous Guide message box.
        /// </summary>
        void MessageReceived(System.IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }
    }
}
