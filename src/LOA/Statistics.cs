/*
 * Tracks figures for each side of a board of 'W' and 'B' pieces and draws them in a panel beside
 * the board. Piece counts come from the Board. Group counts and largest group sizes come from an
 * eight-direction flood fill over the board's character grid. Turn counters live here and change
 * only through Update or the paired increment and decrement calls. LoadContent must run before
 * Draw, and the Board constructor must be used before Initialize or either update method, since
 * those read GameBoard; Draw expects the caller's SpriteBatch to be open and leaves it open.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace LOA
{
    public class Statistics
    {
        /// <summary>
        /// Supplies the piece counts and the character grid. It stays null when the empty
        /// constructor is used.
        /// </summary>
        private Board GameBoard;
        Game game;
        SpriteFont statFont;
        Texture2D boxOther;

        /// <summary>
        /// Turn counters. Only Update, DecrementTurnCounts and IncrementTurnCounts change them
        /// besides the public setters.
        /// </summary>
        int WhiteTurnCount = 0;
        int BlackTurnCount = 0;
        /// <summary>
        /// Cached results written by UpdateGroupCounts and the update methods; Draw only reads
        /// them.
        /// </summary>
        int largestWhiteCollection = 0;
        int largestBlackCollection = 0;
        int blackPieceGroupCount = 0;
        int whitePieceGroupCount = 0;
        int blackPieceCount = 0;
        int whitePieceCount = 0;

        /// <summary>
        /// Pixel offsets from the panel origin used by Draw. xOffsetSmall places the left column
        /// and xOffsetBig - 60 the right column; xOffsetMedium and yOffsetMedium place the current
        /// player's piece, and yOffsetBig places the status label.
        /// </summary>
        int yOffset = 10;
        int xOffsetSmall = 10;
        int xOffsetMedium = 200;
        int xOffsetBig = 250;
        int yOffsetMedium = 175;
        int yOffsetBig = 200;

        public Statistics()
        {
        }

        public Statistics(Board board)
        {
            GameBoard = board;
        }

        /// <summary>
        /// The grid is passed in rather than read from the board, so the caller chooses which grid
        /// is measured. Turn counters are left unchanged.
        /// </summary>
        public void Initialize(char[,] piecePlacement)
        {
            WhitePieceCount = GameBoard.WhiteCount;
            BlackPieceCount = GameBoard.BlackCount;
            UpdateGroupCounts(piecePlacement);
        }

        public void LoadContent(Game game)
        {
            this.game = game;
            boxOther = game.Content.Load<Texture2D>("Textures/Controls/boxOther");
            statFont = game.Content.Load<SpriteFont>("Fonts/36days22");
        }

        public int WhitePieceCount
        {
            get { return whitePieceCount; }
            set { whitePieceCount = value; }
        }

        public int BlackPieceCount
        {
            get { return blackPieceCount; }
            set { blackPieceCount = value; }
        }

        public int LargestWhiteCollection
        {
            get { return largestWhiteCollection; }
            set { largestWhiteCollection = value; }
        }

        public int LargestBlackCollection
        {
            get { return largestBlackCollection; }
            set { largestBlackCollection = value; }
        }

        public int NumberWhiteTurns
        {
            get { return WhiteTurnCount; }  
            set { WhiteTurnCount = value; }
        }

        public int NumberBlackTurns
        {
            get { return BlackTurnCount; }
            set { BlackTurnCount = value; }
        }

        public int BlackPieceGroupCount
        {
            get { return blackPieceGroupCount; }
            set { blackPieceGroupCount = value; }
        }

        public int WhitePieceGroupCount
        {
            get { return whitePieceGroupCount; }
            set { whitePieceGroupCount = value; }
        }

        //Needs game board character representation
        public void UpdateGroupCounts(char[,] piecePlacement)
        {
            // Scans every cell in row-major order. Each 'W' or 'B' cell not yet in checkField
            // starts a new group, and CountConnectedPieces sizes it. Example: W at (0,0), (1,1)
            // and (4,4) gives WhitePieceGroupCount 2 and LargestWhiteCollection 2, because
            // diagonal neighbours join a group. An empty grid leaves both group counts and both
            // largest sizes at 0.
            int localLargestWhiteCollectionSize = 0;
            int localLargestBlackCollectionSize = 0;

            // Reset before the scan because the loop below only increments them.
            WhitePieceGroupCount = 0;
            BlackPieceGroupCount = 0;

            // breadCrumbs marks the cells visited by the current flood fill and is cleared for
            // each new group. checkField collects every cell already assigned to a group, so each
            // group is counted once rather than once per member. Both arrays are GridSize by
            // GridSize, so piecePlacement must be at least that large.
            char[,] breadCrumbs = new char[Globals.GridSize, Globals.GridSize];
            char[,] checkField = new char[Globals.GridSize, Globals.GridSize];
            for (int i = 0; i < Globals.GridSize; i++)
            {
                for (int j = 0; j < Globals.GridSize; j++)
                {
                    checkField[i, j] = '0';
                }
            }       

        for (int i = 0; i < Globals.GridSize; i++)
            {
                for (int j = 0; j < Globals.GridSize; j++)
                {
                    if (piecePlacement[i, j] == 'W' && checkField[i, j] == '0')
                    {
                        for (int p = 0; p < Globals.GridSize; p++)
                        {
                            for (int k = 0; k < Globals.GridSize; k++)
                            {
                                breadCrumbs[p, k] = '0';
                            }
                        }
                        // The start cell is marked here because CountConnectedPieces marks only
                        // the neighbours it steps to, never the cell it is called on.
                        breadCrumbs[i, j] = '1';
                        int groupSize = CountConnectedPieces(piecePlacement, ref breadCrumbs, i, j, 'W');
                        // Copies this group's cells into checkField so the outer scan skips the
                        // group's remaining members.
                        for (int y = 0; y < Globals.GridSize; y++)
                        {
                            for (int x = 0; x < Globals.GridSize; x++)
                            {
                                if (breadCrumbs[y, x] == '1' && checkField[y, x] == '0')
                                    checkField[y, x] = '1';
                            }
                        }
                        localLargestWhiteCollectionSize = Math.Max(localLargestWhiteCollectionSize, groupSize);
                        WhitePieceGroupCount++;
                    }

                    else if (piecePlacement[i, j] == 'B' && checkField[i, j] == '0')
                    {
                        // Same steps as the white branch, with label 'B'. The two colours share
                        // checkField, which works because a cell holds only one label.
                        for (int p = 0; p < Globals.GridSize; p++)
                        {
                            for (int k = 0; k < Globals.GridSize; k++)
                            {
                                breadCrumbs[p, k] = '0';
                            }
                        }
                        breadCrumbs[i, j] = '1';
                        int groupSize = CountConnectedPieces(piecePlacement, ref breadCrumbs, i, j, 'B');
                        for (int y = 0; y < Globals.GridSize; y++)
                        {
                            for (int x = 0; x < Globals.GridSize; x++)
                            {
                                if (breadCrumbs[y, x] == '1' && checkField[y, x] == '0')
                                    checkField[y, x] = '1';
                            }
                        }
                        localLargestBlackCollectionSize = Math.Max(localLargestBlackCollectionSize, groupSize);
                        BlackPieceGroupCount++;
                    }
                }
            }
            // The maxima are written once the whole grid has been scanned.
            LargestWhiteCollection = localLargestWhiteCollectionSize;
            LargestBlackCollection = localLargestBlackCollectionSize;
        }

        /// <summary>
        /// Recursive depth-first count of the cells joined to (i, j) through any of the eight
        /// neighbours holding label. Each unvisited matching neighbour is marked in breadcrumbs
        /// before the recursion, so no cell is counted twice. count starts at 1 for (i, j) itself,
        /// which the caller must already have marked. The bounds tests before each index keep rows
        /// and columns within 0..GridSize-1. Example: label only at (0,0) and (0,1) returns 1 + 1 =
        /// 2.
        /// </summary>
        private int CountConnectedPieces(char[,] piecePlacement, ref char[,] breadcrumbs, int i, int j, char label)
        {
            int count = 1;
            if (i > 0 && breadcrumbs[i - 1, j] == '0' && piecePlacement[i - 1, j] == label)
            {
                breadcrumbs[i - 1, j] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i - 1, j, label);
            }
            if (i > 0 && j > 0 && breadcrumbs[i - 1, j - 1] == '0' && piecePlacement[i - 1, j - 1] == label)
            {
                breadcrumbs[i - 1, j - 1] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i - 1, j - 1, label);
            }
            if (i > 0 && j < Globals.GridSize - 1 && breadcrumbs[i - 1, j + 1] == '0' && piecePlacement[i - 1, j + 1] == label)
            {
                breadcrumbs[i - 1, j + 1] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i - 1, j + 1, label);
            }
            if (j > 0 && breadcrumbs[i, j - 1] == '0' && piecePlacement[i, j - 1] == label)
            {
                breadcrumbs[i, j - 1] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i, j - 1, label);
            }
            if (j < Globals.GridSize - 1 && breadcrumbs[i, j + 1] == '0' && piecePlacement[i, j + 1] == label)
            {
                breadcrumbs[i, j + 1] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i, j + 1, label);
            }
            if (i < Globals.GridSize - 1 && breadcrumbs[i + 1, j] == '0' && piecePlacement[i + 1, j] == label)
            {
                breadcrumbs[i + 1, j] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i + 1, j, label);
            }
            if (i < Globals.GridSize - 1 && j > 0 && breadcrumbs[i + 1, j - 1] == '0' && piecePlacement[i + 1, j - 1] == label)
            {
                breadcrumbs[i + 1, j - 1] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i + 1, j - 1, label);
            }
            if (i < Globals.GridSize - 1 && j < Globals.GridSize - 1 && breadcrumbs[i + 1, j + 1] == '0' && piecePlacement[i + 1, j + 1] == label)
            {
                breadcrumbs[i + 1, j + 1] = '1';
                count += CountConnectedPieces(piecePlacement, ref breadcrumbs, i + 1, j + 1, label);
            }

            return count;
        }
        
        
        /// <summary>
        /// Refreshes the piece and group figures from the board, then credits one turn. A turn of
        /// 'W' adds to the black counter, and any other character adds to the white counter.
        /// </summary>
        public void Update(char turn)
        {
            WhitePieceCount = GameBoard.WhiteCount;
            BlackPieceCount = GameBoard.BlackCount;

            UpdateGroupCounts(GameBoard.GetGameBoardAsCharArray());

            if (turn == 'W')
            {
                NumberBlackTurns += 1;
            }
            else
            {
                NumberWhiteTurns += 1;
            }
        }

        /// <summary>
        /// Same refresh as Update, without touching either turn counter.
        /// </summary>
        public void UpdateNoTurnIncrements()
        {
            WhitePieceCount = GameBoard.WhiteCount;
            BlackPieceCount = GameBoard.BlackCount;

            UpdateGroupCounts(GameBoard.GetGameBoardAsCharArray());
        }

        /// <summary>
        /// Both counters move down by one together, so their difference is unchanged;
        /// IncrementTurnCounts below does the reverse.
        /// </summary>
        public void DecrementTurnCounts()
        {
            NumberBlackTurns -= 1;
            NumberWhiteTurns -= 1;
        }

        public void IncrementTurnCounts()
        {
            NumberBlackTurns += 1;
            NumberWhiteTurns += 1;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The caller's viewport is saved, and the batch is ended and reopened so sprites
            // already queued are flushed before the full-screen viewport is set. The End/Begin
            // pair and the restore at the bottom give the caller back its viewport with an open
            // batch.
            Viewport temp = game.GraphicsDevice.Viewport;
            spriteBatch.End();
            spriteBatch.Begin();
            game.GraphicsDevice.Viewport = new Viewport(0, 0, Globals.ScreenWidth, Globals.ScreenHeight);

            // Panel origin. With the offsets, the left column starts at (760, 183) and the right
            // column at (940, 183).
            Vector2 startPos = new Vector2(750, 173);
            spriteBatch.Draw(boxOther, startPos, Color.White);

            spriteBatch.DrawString(statFont, "You", new Vector2(startPos.X + xOffsetSmall, startPos.Y + yOffset), Color.White);
            if (Globals.player2.IsAI)
            {
                spriteBatch.DrawString(statFont, "Opponent", new Vector2(startPos.X + xOffsetBig - 60, startPos.Y + yOffset), Color.White);
            }
            else
            {
                spriteBatch.DrawString(statFont, "Opponent", new Vector2(startPos.X + xOffsetBig - 60, startPos.Y + yOffset), Color.White);
            }

            // The left column, under "You", shows player1's colour; the right column shows the
            // other colour.
            if (Globals.player1.Color == Color.White)
            {
                DrawWhiteStats(new Vector2(startPos.X + xOffsetSmall, startPos.Y + yOffset), spriteBatch);
                DrawBlackStats(new Vector2(startPos.X + xOffsetBig - 60, startPos.Y + yOffset), spriteBatch);
            }
            else
            {
                DrawBlackStats(new Vector2(startPos.X + xOffsetSmall, startPos.Y + yOffset), spriteBatch);
                DrawWhiteStats(new Vector2(startPos.X + xOffsetBig - 60, startPos.Y + yOffset), spriteBatch);
            }

            // When either side's pieces form a single group, the label becomes "Winner: " at (760,
            // 373); otherwise it reads "Current Player: ".
            if (blackPieceGroupCount == 1 || whitePieceGroupCount == 1)
            {
                spriteBatch.DrawString(statFont, "Winner: ", new Vector2(startPos.X + xOffsetSmall, startPos.Y + yOffsetBig), Color.White);
            }
            else
                spriteBatch.DrawString(statFont, "Current Player: ", new Vector2(startPos.X + xOffsetSmall, startPos.Y + yOffsetBig), Color.White);

            // Draws the current player's piece from pieceDictionary at (950, 348) at 0.8 scale. A
            // faction other than these four draws nothing.
            switch (Globals.CurrentPlayer.Faction)
            {
                case Globals.FactionType.Conservation:
                    Globals.pieceDictionary[Globals.FactionType.Conservation][Globals.CurrentPlayer.PieceIndex].DrawFrame(spriteBatch,
                        new Vector2(startPos.X + xOffsetMedium, startPos.Y + yOffsetMedium), 0.8f);
                    break;
                case Globals.FactionType.Nature:
                    Globals.pieceDictionary[Globals.FactionType.Nature][Globals.CurrentPlayer.PieceIndex].DrawFrame(spriteBatch,
                        new Vector2(startPos.X + xOffsetMedium, startPos.Y + yOffsetMedium), 0.8f);
                    break;
                case Globals.FactionType.Oil:
                    Globals.pieceDictionary[Globals.FactionType.Oil][Globals.CurrentPlayer.PieceIndex].DrawFrame(spriteBatch,
                        new Vector2(startPos.X + xOffsetMedium, startPos.Y + yOffsetMedium), 0.8f);
                    break;
                case Globals.FactionType.Rogue:
                    Globals.pieceDictionary[Globals.FactionType.Rogue][Globals.CurrentPlayer.PieceIndex].DrawFrame(spriteBatch,
                        new Vector2(startPos.X + xOffsetMedium, startPos.Y + yOffsetMedium), 0.8f);
                    break;
            }

            // Flushes this panel's sprites under the full-screen viewport, then reopens the batch
            // and restores the caller's viewport.
            spriteBatch.End();
            spriteBatch.Begin();
            game.GraphicsDevice.Viewport = temp;
        }

        private void DrawWhiteStats(Vector2 position, SpriteBatch spriteBatch)
        {
            int yOff = 30;
            int counter = 1;

            spriteBatch.DrawString(statFont, "Pieces: " + WhitePieceCount, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
            spriteBatch.DrawString(statFont, "Groups: " + WhitePieceGroupCount, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
            spriteBatch.DrawString(statFont, "Biggest Group: " + LargestWhiteCollection, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
            spriteBatch.DrawString(statFont, "Turn #: " + NumberWhiteTurns, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
        }

        /// <summary>
        /// Same layout as DrawWhiteStats, filled with the black figures.
        /// </summary>
        private void DrawBlackStats(Vector2 position, SpriteBatch spriteBatch)
        {
            int yOff = 30;
            int counter = 1;

            spriteBatch.DrawString(statFont, "Pieces: " + BlackPieceCount, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
            spriteBatch.DrawString(statFont, "Groups: " + BlackPieceGroupCount, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
            spriteBatch.DrawString(statFont, "Biggest Group: " + LargestBlackCollection, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
            spriteBatch.DrawString(statFont, "Turn #: " + NumberBlackTurns, new Vector2(position.X, position.Y + yOff * counter), Color.White);
            counter++;
        }
    }
}
