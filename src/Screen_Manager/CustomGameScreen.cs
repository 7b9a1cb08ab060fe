/*
 * Presents a setup screen with four radio button groups (piece faction, board size, arrangement,
 * and who plays) plus Play and Back buttons. Each Update refreshes the groups. After Play is
 * clicked, the selected labels are matched by exact string to enum values written into
 * LOA.Globals. The players' colours, AI flags and first mover are then set, the screen manager
 * jumps to "GameScreen", and a new Board and the AI manager are initialized. Back sets the menu
 * state and returns to the previous screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElementalEntrapment.Components;

namespace Screen_Manager
{
    class CustomGameScreen : Screen
    {
        FITG.Components.ThreeStateButton backButton, playButton;
        RadioButtonGroup pieceGroup, sizeGroup, arrangementGroup, secondPlayerGroup;
        RadioButton[] pieceButtons, sizeButtons, arrangementButtons, secondPlayerButtons;
        Texture2D labelArrangement, labelBoardSize, labelSecondPlayer, labelYourPieces;

        /// <summary>
        /// These label strings also act as the keys for the switches in Update, so a change here
        /// must be matched there. The array lengths also size the button arrays.
        /// </summary>
        string[] arrangementLabels = { "Standard", "Scrambled Eggs", "Parachute" };
        string[] pieceLabels = { "Oil", "Conservation", "Nature", "Rogue" };
        string[] sizeLabels = { "4x4", "6x6", "8x8", "10x10", "12x12" };
        string[] secondPlayerLabels = { "You vs. The Computer", "Computer vs. Computer" };

        /// <summary>
        /// Column origins. The constructor advances each button position's Y by itemIncrement as it
        /// lays out buttons, so afterwards these fields hold the spot below the last button. The
        /// label positions sit 50 pixels above their columns.
        /// </summary>
        Vector2 piecePosition = new Vector2(50, 150);
        Vector2 labelYourPiecePosition = new Vector2(50, 100);
        Vector2 sizePosition = new Vector2(250, 150);
        Vector2 labelSizePosition = new Vector2(250, 100);
        Vector2 arrangementPosition = new Vector2(450, 150);
        Vector2 labelArrangementPosition = new Vector2(450, 100);
        Vector2 secondPlayerPosition = new Vector2(690, 150);
        Vector2 labelSecondPlayerPosition = new Vector2(690, 100);

        /// <summary>
        /// Vertical spacing between buttons. Piece buttons sit at y 150, 195, 240 and 285, and size
        /// buttons run from 150 to 330.
        /// </summary>
        const int itemIncrement = 45;
        public CustomGameScreen(GraphicsDevice device, Game g)
            : base(device, g, "CustomGameScreen")
        {
            // LoadContent runs here, before any button is built, and loads the label textures
            // through the base class's game content manager.
            LoadContent();
            playButton = new FITG.Components.ThreeStateButton(g.Content, LOA.Globals.ButtonPlayPrefix, new Vector2(700, 618));
            backButton = new FITG.Components.ThreeStateButton(g.Content, LOA.Globals.ButtonBackPrefix, new Vector2(1000, 618));
            backButton.Enabled = true;
            playButton.Enabled = true;
            pieceButtons = new RadioButton[pieceLabels.Length];
            sizeButtons = new RadioButton[sizeLabels.Length];
            arrangementButtons = new RadioButton[arrangementLabels.Length];
            secondPlayerButtons = new RadioButton[secondPlayerLabels.Length];

            // Each loop places one button per label down its column and preselects the first one.
            // Every group therefore starts with a selection: Oil, 4x4, You vs. The Computer and
            // Standard.
            for (int i = 0; i < pieceLabels.Length; i++)
            {
                pieceButtons[i] = new RadioButton(game, new Vector2(piecePosition.X, piecePosition.Y), pieceLabels[i]);
                if (i == 0) pieceButtons[i].IsPicked = true;
                if (i == 0) pieceButtons[i].Selected = true;
                piecePosition.Y += itemIncrement;
            }
            for (int i = 0; i < sizeLabels.Length; i++)
            {
                sizeButtons[i] = new RadioButton(game, new Vector2(sizePosition.X, sizePosition.Y), sizeLabels[i]);
                if (i == 0) sizeButtons[i].IsPicked = true;
                if (i == 0) sizeButtons[i].Selected = true;
                sizePosition.Y += itemIncrement;
            }
            for (int i = 0; i < secondPlayerLabels.Length; i++)
            {
                secondPlayerButtons[i] = new RadioButton(game, new Vector2(secondPlayerPosition.X, secondPlayerPosition.Y), secondPlayerLabels[i]);
                if (i == 0) secondPlayerButtons[i].IsPicked = true;
                if (i == 0) secondPlayerButtons[i].Selected = true;
                secondPlayerPosition.Y += itemIncrement;
            }
            for (int i = 0; i < arrangementLabels.Length; i++)
            {
                arrangementButtons[i] = new RadioButton(game, new Vector2(arrangementPosition.X, arrangementPosition.Y), arrangementLabels[i]);
                if (i == 0) arrangementButtons[i].IsPicked = true;
                if (i == 0) arrangementButtons[i].Selected = true;
                arrangementPosition.Y += itemIncrement;
            }
            // Each group wraps one of the arrays built above; Update reads each group's
            // SelectedButton.
            pieceGroup = new RadioButtonGroup(pieceButtons);
            sizeGroup = new RadioButtonGroup(sizeButtons);
            arrangementGroup = new RadioButtonGroup(arrangementButtons);
            secondPlayerGroup = new RadioButtonGroup(secondPlayerButtons);
        }

        public override bool Initialize()
        {
            return base.Initialize();
        }

        public override void LoadContent()
        {
            labelArrangement = game.Content.Load<Texture2D>(LOA.Globals.LabelArrangement);
            labelBoardSize = game.Content.Load<Texture2D>(LOA.Globals.LabelBoardSize);
            labelSecondPlayer = game.Content.Load<Texture2D>(LOA.Globals.LabelGameType);
            labelYourPieces = game.Content.Load<Texture2D>(LOA.Globals.LabelYourPieces);

            base.LoadContent();
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        /// <summary>
        /// Play and Back are read before their own Update calls further down, so Clicked reflects
        /// the previous frame's button update.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            pieceGroup.Update();
            sizeGroup.Update();
            arrangementGroup.Update();
            secondPlayerGroup.Update();

            if (playButton.Clicked)
            {
                // These four labels drive the switches below. A label with no matching case falls
                // to default and leaves the earlier global value in place.
                string p1PieceString = pieceGroup.SelectedButton.Label;
                string sizeString = sizeGroup.SelectedButton.Label;
                string gameString = secondPlayerGroup.SelectedButton.Label;
                string arrangeString = arrangementGroup.SelectedButton.Label;

                // Factions are paired: Oil faces Conservation and Nature faces Rogue, whichever
                // one player1 picks.
                switch (p1PieceString)
                {
                    case "Oil":
                        LOA.Globals.player1.Faction = LOA.Globals.FactionType.Oil;
                        LOA.Globals.player2.Faction = LOA.Globals.FactionType.Conservation;
                        break;
                    case "Conservation":
                        LOA.Globals.player1.Faction = LOA.Globals.FactionType.Conservation;
                        LOA.Globals.player2.Faction = LOA.Globals.FactionType.Oil;
                        break;
                    case "Nature":
                        LOA.Globals.player1.Faction = LOA.Globals.FactionType.Nature;
                        LOA.Globals.player2.Faction = LOA.Globals.FactionType.Rogue;
                        break;
                    case "Rogue":
                        LOA.Globals.player1.Faction = LOA.Globals.FactionType.Rogue;
                        LOA.Globals.player2.Faction = LOA.Globals.FactionType.Nature;
                        break;
                    default:
                        break;
                }
                switch (sizeString)
                {
                    case "4x4":
                        LOA.Globals.gridType = LOA.Globals.GridType.FourByFour;
                        break;
                    case "6x6":
                        LOA.Globals.gridType = LOA.Globals.GridType.SixBySix;
                        break;
                    case "8x8":
                        LOA.Globals.gridType = LOA.Globals.GridType.EightByEight;
                        break;
                    case "10x10":
                        LOA.Globals.gridType = LOA.Globals.GridType.TenByTen;
                        break;
                    case "12x12":
                        LOA.Globals.gridType = LOA.Globals.GridType.TwelveByTwelve;
                        break;
                    case "40x40":
                        LOA.Globals.gridType = LOA.Globals.GridType.FortyByForty;
                        break;
                    default:
                        break;
                }
                switch (arrangeString)
                {
                    case "Standard":
                        LOA.Globals.BoardArrangement = LOA.Globals.ArrangementType.Standard;
                        break;
                    case "Scrambled Eggs":
                        LOA.Globals.BoardArrangement = LOA.Globals.ArrangementType.ScrambledEggs;
                        break;
                    case "Parachute":
                        LOA.Globals.BoardArrangement = LOA.Globals.ArrangementType.Parachute;
                        break;
                    case "Four Handed":
                        LOA.Globals.BoardArrangement = LOA.Globals.ArrangementType.FourHanded;
                        break;
                    case "Ambidextrous":
                        LOA.Globals.BoardArrangement = LOA.Globals.ArrangementType.Ambidextrous;
                        break;
                    case "Quick Play":
                        LOA.Globals.BoardArrangement = LOA.Globals.ArrangementType.QuickPlay;
                        break;
                    default:
                        break;
                }
                // player1.IsAI is reset first so that only "Computer vs. Computer" makes it AI.
                // player2's flag keeps its earlier value if no case matches.
                LOA.Globals.gameType = LOA.Globals.GameType.SinglePlayerLocal;
                LOA.Globals.player1.IsAI = false;
                switch (gameString)
                {
                    case "You vs. A Friend!":
                        LOA.Globals.player2.IsAI = false;
                        break;
                    case "You vs. The Computer":
                        LOA.Globals.player2.IsAI = true;
                        break;
                    case "Computer vs. Computer":
                        LOA.Globals.player1.IsAI = true;
                        LOA.Globals.player2.IsAI = true;
                        break;
                    default:
                        break;
                }

                // player1 always takes black and moves first, and both players start at piece
                // index 0. Statistics.Draw checks this colour to decide which column sits under
                // "You".
                LOA.Globals.player1.Color = Color.Black;
                LOA.Globals.player2.Color = Color.White;
                LOA.Globals.player1.PieceIndex = 0;
                LOA.Globals.player2.PieceIndex = 0;
                LOA.Globals.CurrentPlayer = LOA.Globals.player1;
                LOA.Globals.gameState = LOA.Globals.GameState.Playing;
                LOA.Globals.player1.IsCampaigning = false;
                LOA.Globals.tutorialState = LOA.Globals.TutorialState.Zero;
                // The new board is created, initialized and loaded after the jump, within the same
                // call.
                ScreenManager.JumpToScreenByName("GameScreen");
                
                LOA.Globals.FirstTime = false;
                LOA.Globals.GameBoard = new LOA.Board(game);
                LOA.Globals.GameBoard.Initialize();
                LOA.Globals.GameBoard.LoadContent();
                // Reset so the next Update does not start a second game from the same click.
                playButton.Clicked = false;

                // Runs after Globals.GameBoard already holds the new board.
                LOA.ArtificialIntelligence.AIManager.Initialize();
            }
            // Sets the global state to Menu and pops one screen.
            if (backButton.Clicked)
            {
                LOA.Globals.gameState = LOA.Globals.GameState.Menu;
                ScreenManager.GoBackOneScreen();
            }

            backButton.Update(gameTime);
            playButton.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// Opens and closes its own batch. Each group is told whether this screen is the active
        /// one, and base.Draw runs after the batch has ended.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();

            pieceGroup.Draw(spriteBatch, ScreenManager.ActiveScreen == this);
            sizeGroup.Draw(spriteBatch, ScreenManager.ActiveScreen == this);
            secondPlayerGroup.Draw(spriteBatch, ScreenManager.ActiveScreen == this);
            arrangementGroup.Draw(spriteBatch, ScreenManager.ActiveScreen == this);

            spriteBatch.Draw(labelArrangement, labelArrangementPosition, Color.White);
            spriteBatch.Draw(labelBoardSize, labelSizePosition, Color.White);
            spriteBatch.Draw(labelSecondPlayer, labelSecondPlayerPosition, Color.White);
            spriteBatch.Draw(labelYourPieces, labelYourPiecePosition, Color.White);

            backButton.Draw(spriteBatch);
            playButton.Draw(spriteBatch);
            spriteBatch.End();

            base.Draw(spriteBatch, gameTime);
        }

    }
}
