/*
 * Scores a Lines of Action position for one side, given as a char grid of 'W', 'B' and ' ', for
 * the search engines. QuadsScore first asks Statistics for each side's group count and reports
 * whether the game is decided. Otherwise ScoreThisBoard combines two measures for each side: its
 * Euler number, counted by PureQuadsScore over 2x2 quads, and how tightly its pieces cluster
 * around their centre of mass. Both are taken as opponent minus own, so a position where the
 * label's pieces are more connected and more compact scores higher.
 */
using System;
using LOA;

namespace ArtificialIntelligence
{
    public static class Evaluation
    {
        public static Board GameBoard;

        /// <summary>
        /// Returned by QuadsScore for a side whose pieces form one group; ScoreThisBoard maps it
        /// down to WinningScore.
        /// </summary>
        public const double Won = 1000000;
        private const double WinningScore = 1000;

        // Higher is better for label; above 800 means label has won
        public static double ScoreThisBoard(char[,] piecePlacement, char label, Move move)
        {
            bool gameOver = false;
            double quads = QuadsScore(piecePlacement, label, ref gameOver);
            // When either side is connected the position is decided. QuadsScore checks the label's
            // own single group first, so if both sides are connected the label is scored as the
            // winner.
            if (gameOver)
                return quads >= Won ? WinningScore : -WinningScore;

            char opponent = label == 'W' ? 'B' : 'W';
            // Each term is opponent minus own, so the label gains by being the more connected or
            // more compact side; both terms weigh 10.
            return 10 * (PureQuadsScore(piecePlacement, opponent) - PureQuadsScore(piecePlacement, label))
                + 10 * (Concentration(piecePlacement, opponent) - Concentration(piecePlacement, label));
        }

        // Euler number of label's pieces counted on 2x2 quads (8-connectivity): lower is more connected
        public static double PureQuadsScore(char[,] piecePlacement, char label)
        {
            int oneQuads = 0, threeQuads = 0, diagonalQuads = 0;

            // Starting at -1 counts the quads hanging over the top and left edges, and ending at
            // GridSize-1 counts those over the bottom and right, so every piece lies in exactly
            // four quads. Holds treats off-board squares as empty.
            for (int i = -1; i < Globals.GridSize; i++)
            {
                for (int j = -1; j < Globals.GridSize; j++)
                {
                    bool topLeft = Holds(piecePlacement, i, j, label);
                    bool topRight = Holds(piecePlacement, i, j + 1, label);
                    bool bottomLeft = Holds(piecePlacement, i + 1, j, label);
                    bool bottomRight = Holds(piecePlacement, i + 1, j + 1, label);

                    int count = (topLeft ? 1 : 0) + (topRight ? 1 : 0) + (bottomLeft ? 1 : 0) + (bottomRight ? 1 : 0);
                    if (count == 1)
                        oneQuads++;
                    else if (count == 3)
                        threeQuads++;
                    else if (count == 2 && topLeft == bottomRight)
                        diagonalQuads++;
                }
            }
            // A lone piece sits in four one-piece quads, giving 4/4 = 1. Pieces at (0,0) and (1,1)
            // give six one-piece quads and one diagonal quad, giving (6 - 2)/4 = 1: one group,
            // since diagonal neighbours are connected.
            return (oneQuads - threeQuads - 2 * diagonalQuads) / 4.0;
        }

        // At least 1,000,000 when label's pieces are all connected; gameOver when either side's are
        public static double QuadsScore(char[,] piecePlacement, char label, ref bool gameOver)
        {
            Statistics groups = new Statistics();
            groups.UpdateGroupCounts(piecePlacement);

            int myGroups = label == 'W' ? groups.WhitePieceGroupCount : groups.BlackPieceGroupCount;
            int opponentGroups = label == 'W' ? groups.BlackPieceGroupCount : groups.WhitePieceGroupCount;

            // Always assigned, so callers also learn when neither side is connected (false).
            gameOver = myGroups == 1 || opponentGroups == 1;
            if (myGroups == 1)
                return Won;
            if (opponentGroups == 1)
                return -Won;
            // Negated so that fewer groups, and so a lower Euler number, gives a higher score.
            return -PureQuadsScore(piecePlacement, label);
        }

        private static bool Holds(char[,] piecePlacement, int row, int col, char label)
        {
            // Off-board squares count as not holding the label, which lets PureQuadsScore read
            // past the edges.
            return row >= 0 && col >= 0 && row < Globals.GridSize && col < Globals.GridSize && piecePlacement[row, col] == label;
        }

        // Average distance of label's pieces from their centre of mass
        private static double Concentration(char[,] piecePlacement, char label)
        {
            int count = 0;
            double rowSum = 0, colSum = 0;
            for (int i = 0; i < Globals.GridSize; i++)
                for (int j = 0; j < Globals.GridSize; j++)
                    if (piecePlacement[i, j] == label)
                    {
                        count++;
                        rowSum += i;
                        colSum += j;
                    }
            // No pieces of the label gives 0 rather than a division by zero.
            if (count == 0)
                return 0;

            double distance = 0;
            for (int i = 0; i < Globals.GridSize; i++)
                for (int j = 0; j < Globals.GridSize; j++)
                    if (piecePlacement[i, j] == label)
                        distance += Math.Max(Math.Abs(i - rowSum / count), Math.Abs(j - colSum / count));
            return distance / count;
        }
    }
}
