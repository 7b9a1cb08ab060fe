/*
 * Shows the difficulty menu and, once the player picks an entry, sets up a one-player match
 * through the shared Globals state and builds the board. Picking Tutorial fixes the sides to
 * Conservation against Oil and builds a Tutorial board; any other entry sets the AI difficulty and
 * draws a random faction pairing before building a standard Board. In both cases the human is
 * player one with black and moves first, and the AI is player two with white. Backing out plays a
 * sound and returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LOA;
using Microsoft.Xna.Framework.Media;

namespace Screen_Manager
{
    class DifficultyScreen: MenuWithItems
    {

        
        public DifficultyScreen(GraphicsDevice device, Game g)
            : base(device, g, "Difficulty")
        {
            LoadContent();
        }

        public override bool Initialize()
        {
            // The list is rebuilt on each initialize; Update matches these display names exactly,
            // so renaming an item here requires the same change there.
            MenuItems = new List<MenuItem>();

            AddMenuItem("Tutorial", 0);
            AddMenuItem("Easy", 1);
            AddMenuItem("Medium", 2);
            AddMenuItem("Hard", 3);
            AddMenuItem("Impossible", 4);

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
            

            // A selection comes either from the selection input on player one's controller or from
            // a fresh left click while the pointer is over a menu item.
            if (UserAction.MenuSelectionMade(Globals.player1.Index) ||
                (UserAction.LeftMouseJUSTClicked() && IsOverMenuItem))
            {
                // The screen switch and the board setup happen in the same Update, so all the
                // globals are set before this method returns.
                Globals.gameState = Globals.GameState.Playing;
                ScreenManager.JumpToScreenByName("GameScreen");
                    
                if (MenuItems[this.CurrentMenuItem].Name == "Tutorial")
                {
                    Globals.AIdifficulty = LOA.Globals.AIDifficulty.Easy;
                    Globals.BoardArrangement = LOA.Globals.ArrangementType.Standard;

                    Globals.FactionType first = Globals.FactionType.Conservation, second = Globals.FactionType.Oil;
                   
                    first = LOA.Globals.FactionType.Conservation;
                    second = LOA.Globals.FactionType.Oil;
                    
                    

                    Globals.player1.Color = Color.Black;
                    Globals.player1.Faction = first;
                    Globals.player1.IsAI = false;
                    Globals.player2.Color = Color.White;
                    Globals.player2.Faction = second;
                    Globals.player2.IsAI = true;

                    // Player one was just given black, so player one is made the current player.
                    if (Globals.player1.Color == Color.Black)
                        Globals.CurrentPlayer = Globals.player1;
                    else
                        Globals.CurrentPlayer = Globals.player2;

                    // The tutorial board is also kept as its Tutorial type in TutorialBoard, and
                    // the tutorial starts at its first stage.
                    Globals.GameBoard = new Tutorial(game);
                    Globals.GameBoard.Initialize();
                    Globals.GameBoard.LoadContent();

                    Globals.TutorialBoard = (Tutorial)Globals.GameBoard;

                    Globals.tutorialState = Globals.TutorialState.One;
                }
                
                else if (MenuItems[this.CurrentMenuItem].Name == "Easy")
                {
                    Globals.AIdifficulty = LOA.Globals.AIDifficulty.Easy;
                }
                else if (MenuItems[this.CurrentMenuItem].Name == "Medium")
                {
                    Globals.AIdifficulty = LOA.Globals.AIDifficulty.Medium;
                }
                else if (MenuItems[this.CurrentMenuItem].Name == "Hard")
                {
                    Globals.AIdifficulty = LOA.Globals.AIDifficulty.Hard;
                   
                }
                else if (MenuItems[this.CurrentMenuItem].Name == "Impossible")
                {
                    Globals.AIdifficulty = LOA.Globals.AIDifficulty.Impossible;
                    
                }

                // Every entry except Tutorial falls through to here after its difficulty is set.
                if (MenuItems[this.CurrentMenuItem].Name != "Tutorial")
                {
                    // Seeding with the seconds part of the game clock (0 to 59) means the same
                    // second always gives the same pairing; Next(1, 5) returns 1 to 4, one value
                    // per case below.
                    Random rand = new Random(gameTime.TotalGameTime.Seconds);
                    int num = rand.Next(1, 5);

                    Globals.FactionType first = Globals.FactionType.Conservation, second = Globals.FactionType.Oil;
                    Globals.BoardArrangement = LOA.Globals.ArrangementType.Standard;
                    // Each case pairs opposing factions; for example, 3 gives the human Oil and
                    // the AI Conservation.
                    switch (num)
                    {
                        case 1:
                            first = Globals.FactionType.Conservation;
                            second = Globals.FactionType.Oil;
                            break;

                        case 2:
                            first = Globals.FactionType.Nature;
                            second = Globals.FactionType.Rogue;
                            break;

                        case 3:
                            first = Globals.FactionType.Oil;
                            second = Globals.FactionType.Conservation;
                            break;

                        case 4:
                            first = Globals.FactionType.Rogue;
                            second = Globals.FactionType.Nature;
                            break;
                    }

                    Globals.player1.Color = Color.Black;
                    Globals.player1.Faction = first;
                    Globals.player1.IsAI = false;
                    Globals.player2.Color = Color.White;
                    Globals.player2.Faction = second;
                    Globals.player2.IsAI = true;

                    if (Globals.player1.Color == Color.Black)
                        Globals.CurrentPlayer = Globals.player1;
                    else
                        Globals.CurrentPlayer = Globals.player2;

                    Globals.GameBoard = new Board(game);
                    Globals.GameBoard.Initialize();
                    Globals.GameBoard.LoadContent();
                }
            }
            

            else if (UserAction.ExitMenu(Globals.player1.Index))
            {
                // Reached only when no selection was made this frame.
                LOA.Audio.PlaySound("Sounds/Effects/MenuBack");
                ScreenManager.JumpToScreenByName("MainMenu");
            }
            
            // The base menu update runs on every path, including after a selection.
            base.Update(gameTime);
        }
    }
}
