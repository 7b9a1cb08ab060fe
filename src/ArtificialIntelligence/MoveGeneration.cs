/*
 * Lists the destination squares, as pixel tiles, of the piece at a row and column. The piece
 * counts on its row, column and two diagonals are read from a LookupTable. Each of the eight
 * directions is then tried with the count of the line it runs along, and AddMove keeps the ones
 * whose path and landing square allow the move.
 */
using System.Collections.Generic;
using LOA;
using Microsoft.Xna.Framework;

namespace ArtificialIntelligence
{
    public static class MoveGeneration
    {
        // Lines of Action: a piece moves exactly as many squares as there are pieces on its line,
        // it may jump its own pieces but not the opponent's, and it may not land on its own piece.
        public static List<Tile> GetPossibleMoves(int row, int col, char[,] piecePlacement, LookupTable lookupTable)
        {
            List<Tile> moves = new List<Tile>();
            int size = Globals.GridSize;

            int horizontal = lookupTable.Horizontal[row];
            int vertical = lookupTable.Vertical[col];
            // Diagonal index for the down-right line: squares on or below the main diagonal use
            // row - col (0 to size - 1), and those above use col - row + size - 1. On an 8 grid,
            // (1,3) maps to 9.
            int leftRight = row >= col ? lookupTable.LeftRightDiagonal[row - col] : lookupTable.LeftRightDiagonal[col - row + size - 1];
            // For the other diagonal, a row + col of at most size - 1 maps to size - 1 - (row +
            // col), and larger sums map to row + col itself. On an 8 grid, (2,3) gives 2 and (5,6)
            // gives 11.
            int rightLeft = row + col <= size - 1 ? lookupTable.RightLeftDiagonal[size - 1 - (row + col)] : lookupTable.RightLeftDiagonal[row + col];

            AddMove(moves, piecePlacement, row, col, 0, 1, horizontal);
            AddMove(moves, piecePlacement, row, col, 0, -1, horizontal);
            AddMove(moves, piecePlacement, row, col, 1, 0, vertical);
            AddMove(moves, piecePlacement, row, col, -1, 0, vertical);
            AddMove(moves, piecePlacement, row, col, 1, 1, leftRight);
            AddMove(moves, piecePlacement, row, col, -1, -1, leftRight);
            AddMove(moves, piecePlacement, row, col, 1, -1, rightLeft);
            AddMove(moves, piecePlacement, row, col, -1, 1, rightLeft);

            return moves;
        }

        private static void AddMove(List<Tile> moves, char[,] piecePlacement, int row, int col, int rowStep, int colStep, int distance)
        {
            char label = piecePlacement[row, col];
            int endRow = row + rowStep * distance;
            int endCol = col + colStep * distance;

            // An end square off the board or holding the mover's own label is rejected, while an
            // opponent's piece there is a capture and allowed. A distance of 0 lands on the start
            // square, which holds the label, so it adds nothing.
            if (endRow < 0 || endRow >= Globals.GridSize || endCol < 0 || endCol >= Globals.GridSize || piecePlacement[endRow, endCol] == label)
                return;

            // Only the squares strictly between start and end are checked: a blank or an own piece
            // may be passed, and any other character blocks the move.
            for (int i = 1; i < distance; i++)
            {
                char passed = piecePlacement[row + rowStep * i, col + colStep * i];
                if (passed != ' ' && passed != label)
                    return;
            }

            // The column gives x and the row gives y, each times TileSize.
            moves.Add(new Tile { Position = new Vector2(endCol * Globals.TileSize, endRow * Globals.TileSize) });
        }
    }
}
