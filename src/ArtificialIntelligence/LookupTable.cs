/*
 * Counts the occupied squares on every line of a square board: each row, each column and both
 * diagonal directions, each read by index. A table is built from a char grid, where any character
 * other than a space counts as a piece. It can be copied with the cloning constructor. After that,
 * MakeChangesForMove keeps it current one move at a time instead of rebuilding it.
 */
using System;
using XnaRectangle = Microsoft.Xna.Framework.Rectangle;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace ArtificialIntelligence
{
    public class LookupTable
    {

        /// <summary>
        /// Horizontal is indexed by row, which is the grid's first index and a move's Y; Vertical
        /// is indexed by column, which is a move's X.
        /// </summary>
        public int[] Horizontal;
        public int[] Vertical;
        /// <summary>
        /// Indexes 0 to GridSize-1 hold the diagonals where row minus column equals the index.
        /// Indexes GridSize to 2*GridSize-2 hold those where column minus row equals index minus
        /// GridSize plus one.
        /// </summary>
        public int[] LeftRightDiagonal;
        /// <summary>
        /// For row plus column from 0 to GridSize-1 the index is GridSize-1 minus the sum; for
        /// larger sums the index is the sum itself.
        /// </summary>
        public int[] RightLeftDiagonal;

        public LookupTable()
        {
            Initialize();
        }

        public LookupTable(ref LookupTable table)
        {
            // Cloning lets moves applied to the copy leave the source table's counts unchanged.
            this.Horizontal = (int[])table.Horizontal.Clone();
            this.Vertical = (int[])table.Vertical.Clone();
            this.LeftRightDiagonal = (int[])table.LeftRightDiagonal.Clone();
            this.RightLeftDiagonal = (int[])table.RightLeftDiagonal.Clone();
        }
        public LookupTable(Char[,] piecePlacement)
        {
            Initialize();
            ConstructLookupTable(piecePlacement);
        }

        private void Initialize()
        {
            Horizontal = new int[LOA.Globals.GridSize];
            Vertical = new int[LOA.Globals.GridSize];
            LeftRightDiagonal = new int[(LOA.Globals.GridSize * 2) - 1];
            RightLeftDiagonal = new int[(LOA.Globals.GridSize * 2) - 1];
        }

        /// <summary>
        /// Counts are added to whatever the arrays already hold, so this needs the zeroed arrays
        /// from Initialize; a second call would double every count.
        /// </summary>
        public void ConstructLookupTable(Char[,] piecePlacement)
        {
            for (int i = 0; i < LOA.Globals.GridSize; i++)
            {
                for (int j = 0; j < LOA.Globals.GridSize; j++)
                {
                    if (piecePlacement[i, j] != ' ')
                    {
                        Horizontal[i]++;
                        Vertical[j]++;
                    }
                }
            }

            for (int i = 0; i < LOA.Globals.GridSize; i++)
            {
                for (int j = 0; j < LOA.Globals.GridSize - i; j++)
                {
                    if (piecePlacement[i + j, j] != ' ')
                        LeftRightDiagonal[i]++;
                }
            }

            for (int i = 0; i < LOA.Globals.GridSize; i++)
            {
                // j starts at 1 so the column is always past the row; when i is GridSize-1 the
                // loop is empty and index 2*GridSize-1 is never touched.
                for (int j = 1; j < LOA.Globals.GridSize - i; j++)
                {
                    if (piecePlacement[j - 1, j + i] != ' ')
                        LeftRightDiagonal[i + LOA.Globals.GridSize]++;
                }
            }

            for (int i = 0; i < LOA.Globals.GridSize; i++)
            {
                for (int j = LOA.Globals.GridSize - 1 - i; j >= 0; j--)
                {
                    if (piecePlacement[LOA.Globals.GridSize - 1 - j - i, j] != ' ')
                        RightLeftDiagonal[i]++;
                }
            }

            for (int i = 1; i < LOA.Globals.GridSize; i++)
            {
                for (int j = LOA.Globals.GridSize - 1; j >= i; j--)
                {
                    if (piecePlacement[i + (LOA.Globals.GridSize - 1 - j), j] != ' ')
                        RightLeftDiagonal[i + LOA.Globals.GridSize - 1]++;
                }
            }
        }


        /// <summary>
        /// On a capture the ending square was already occupied, so only the vacated start square
        /// changes any count.
        /// </summary>
        public void MakeChangesForMove(LOA.Move move, Boolean isCapture)
        {
            Vertical[move.startingPosition.X]--;
            Horizontal[move.startingPosition.Y]--;

            if (move.startingPosition.Y - move.startingPosition.X >= 0)
                LeftRightDiagonal[move.startingPosition.Y - move.startingPosition.X]--;
            else
                LeftRightDiagonal[(move.startingPosition.X - move.startingPosition.Y) + LOA.Globals.GridSize - 1]--;

            // With GridSize 8 and a start at X=5, Y=2, the sum is 7, which gives
            // RightLeftDiagonal[0]; row minus column is -3, which gives LeftRightDiagonal[10].
            if ((move.startingPosition.X + move.startingPosition.Y) >= 0 && (move.startingPosition.X + move.startingPosition.Y) <= LOA.Globals.GridSize - 1)
                RightLeftDiagonal[LOA.Globals.GridSize - (move.startingPosition.X + move.startingPosition.Y) - 1]--;
            else
                RightLeftDiagonal[move.startingPosition.X + move.startingPosition.Y]--;

            if (!isCapture)
            {
                Vertical[move.endingPosition.X]++;
                Horizontal[move.endingPosition.Y]++;

                if (move.endingPosition.Y - move.endingPosition.X >= 0)
                    LeftRightDiagonal[move.endingPosition.Y - move.endingPosition.X]++;
                else
                    LeftRightDiagonal[(move.endingPosition.X - move.endingPosition.Y) + LOA.Globals.GridSize - 1]++;

                if ((move.endingPosition.X + move.endingPosition.Y) >= 0 && (move.endingPosition.X + move.endingPosition.Y) <= LOA.Globals.GridSize - 1)
                    RightLeftDiagonal[LOA.Globals.GridSize - (move.endingPosition.X + move.endingPosition.Y) - 1]++;
                else
                    RightLeftDiagonal[move.endingPosition.X + move.endingPosition.Y]++;
            }




        }

    }
}
