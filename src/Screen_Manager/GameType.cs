/*
 * Shows the game-type menu and routes the choice. One player goes on to the difficulty menu and
 * network play goes to the network screen, each after recording the game type. Two players starts
 * a local match at once: both sides are human, the faction pairing and which player gets black are
 * drawn at random, and whoever holds black becomes the current player before the board is built.
 * Backing out returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Screen_Manager
{
    class GameType: MenuWithItems
    {

        
        public GameType(GraphicsDevice device, Game g)
            : base(device, g, "Game Type")
        {
            LoadContent();
        }

        public override bool Initialize()
        {
            // Update compares against these display names, so they must stay in step with it.
            MenuItems = new List<LOA.MenuItem>();
            AddMenuItem("1 Player", 0);
            AddMenuItem("2 Players", 1);
            AddMenuItem("Network", 2);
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

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            base.Draw(spriteBatch, gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            // A selection counts from player one's controller or from a fresh left click over an
            // item.
            if (LOA.UserAction.MenuSelectionMade(LOA.Globals.player1.Index) ||
                (LOA.UserAction.LeftMouseJUSTClicked() && IsOverMenuItem))
            {
                if (MenuItems[this.CurrentMenuItem].Name == "1 Player")
                {
                    LOA.Globals.gameType = LOA.Globals.GameType.SinglePlayerLocal;
                    ScreenManager.JumpToScreenByName("Difficulty");
                }
                else if (MenuItems[this.CurrentMenuItem].Name == "2 Players")
                {
                    LOA.Globals.gameState = LOA.Globals.GameState.Playing;
                    LOA.Globals.gameType = LOA.Globals.GameType.TwoPlayerLocal;

                    // Seeded from the seconds part of the game clock, so a given second always
                    // yields the same factions and colors; Next(1, 5) gives 1 to 4.
                    Random rand = new Random(gameTime.TotalGameTime.Seconds);
                    int num = rand.Next(1, 5);

                    LOA.Globals.FactionType first = LOA.Globals.FactionType.Conservation, second = LOA.Globals.FactionType.Oil;
                    // Each case gives the two players opposing factions; for example, 2 puts
                    // player one on Nature and player two on Rogue.
                    switch (num)
                    {
                        case 1:
                            first = LOA.Globals.FactionType.Conservation;
                            second = LOA.Globals.FactionType.Oil;
                            break;

                        case 2:
                            first = LOA.Globals.FactionType.Nature;
                            second = LOA.Globals.FactionType.Rogue;
                            break;

                        case 3:
                            first = LOA.Globals.FactionType.Oil;
                            second = LOA.Globals.FactionType.Conservation;
                            break;

                        case 4:
                            first = LOA.Globals.FactionType.Rogue;
                            second = LOA.Globals.FactionType.Nature;
                            break;
                      }

                    // Next(0, 2) returns 0 or 1; on 1 player one takes black and moves first,
                    // otherwise player two does.
                    num = rand.Next(0, 2);

                    if (num == 1)
                    {
                        LOA.Globals.player1.Color = Color.Black;
                        LOA.Globals.player2.Color = Color.White;
                        LOA.Globals.CurrentPlayer = LOA.Globals.player1;
                    }
                    else
                    {
                        LOA.Globals.player1.Color = Color.White;
                        LOA.Globals.player2.Color = Color.Black;
                        LOA.Globals.CurrentPlayer = LOA.Globals.player2;
                    }

                    LOA.Globals.player1.Faction = first;
                    LOA.Globals.player1.IsAI = false;
                    LOA.Globals.player2.Faction = second;
                    // Both sides stay human, unlike the one-player path, where player two is the
                    // AI.
                    LOA.Globals.player2.IsAI = false;

                    // The screen switch and the board construction happen in the same call, so the
                    // new board is in place by the time this Update returns.
                    ScreenManager.JumpToScreenByName("GameScreen");
                    LOA.Globals.GameBoard = new LOA.Board(game);
                    LOA.Globals.GameBoard.Initialize();
                    LOA.Globals.GameBoard.LoadContent();
                }
                else if (MenuItems[this.CurrentMenuItem].Name == "Network")
                {
                    LOA.Globals.gameType = LOA.Globals.GameType.Networked;
                    ScreenManager.JumpToScreenByName("NetworkScreen");
                    
                }
            } 
            else if (LOA.UserAction.ExitMenu(LOA.Globals.player1.Index))
            {
                // Reached only when no selection was made this frame.
                LOA.Audio.PlaySound("Sounds/Effects/MenuBack");
                ScreenManager.JumpToScreenByName("MainMenu");
            }
            
            base.Update(gameTime);
        }
    }
}
