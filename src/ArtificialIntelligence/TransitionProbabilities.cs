/*
 * Weights a move by where it starts and ends on the board and by whether it captures. Initialize
 * fills a static table of 32 weights, one for each pair of four nested square regions combined
 * with capture or not. GetWeight sorts both end cells of a move into the smallest region that
 * holds them, reads the destination cell to tell if the move captures, and returns the matching
 * weight. Initialize must run before GetWeight, because the table stays null until then.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using SoldeRel;
using LOA;

namespace ArtificialIntelligence
{
    public static class TransitionProbabilities
    {
        /// <summary>
        /// Keyed by MoveCategory instances that define no equality of their own, so entries can
        /// only be found by comparing fields, as GetWeight does.
        /// </summary>
        public static Dictionary<MoveCategory, Double> Probabilities;

        #region dictionary
        /// <summary>
        /// Builds a fresh dictionary each time, so calling it again replaces the old table rather
        /// than adding duplicate entries to it.
        /// </summary>
        public static void Initialize()
        {
            Probabilities = new Dictionary<MoveCategory, double>();

            // Capture moves come first, for example a capture from the outer ring into the central
            // two-by-two region weighs 0.1032.
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.EightByEight, true), 0.0078);
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.SixBySix, true), 0.0191);
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.FourByFour, true), 0.0859);
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.TwoByTwo, true), 0.1032);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.EightByEight, true), 0.0012);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.SixBySix, true), 0.1401);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.FourByFour, true), 0.1982);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.TwoByTwo, true), 0.1640);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.EightByEight, true), 0.0054);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.SixBySix, true), 0.0857);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.FourByFour, true), 0.1696);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.TwoByTwo, true), 0.3494);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.EightByEight, true), 0.0049);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.SixBySix, true), 0.0746);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.FourByFour, true), 0.1687);
            // A capture that both starts and ends in the central region gets weight 0.
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.TwoByTwo, true), 0);


            // The same sixteen region pairs again for moves that do not capture; here a move from
            // the centre to the centre has a non-zero weight of 0.0408.
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.EightByEight, false), 0.0031);
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.SixBySix, false), 0.0110);
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.FourByFour, false), 0.0177);
            Probabilities.Add(new MoveCategory(PieceLocation.EightByEight, PieceLocation.TwoByTwo, false), 0.0406);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.EightByEight, false), 0.0023);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.SixBySix, false), 0.0154);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.FourByFour, false), 0.0195);
            Probabilities.Add(new MoveCategory(PieceLocation.SixBySix, PieceLocation.TwoByTwo, false), 0.0226);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.EightByEight, false), 0.0019);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.SixBySix, false), 0.0077);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.FourByFour, false), 0.0137);
            Probabilities.Add(new MoveCategory(PieceLocation.FourByFour, PieceLocation.TwoByTwo, false), 0.0190);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.EightByEight, false), 0.0014);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.SixBySix, false), 0.0065);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.FourByFour, false), 0.0096);
            Probabilities.Add(new MoveCategory(PieceLocation.TwoByTwo, PieceLocation.TwoByTwo, false), 0.0408);

        }
        #endregion

        /// <summary>
        /// Classifies the move into a region pair plus a capture flag, then scans the table for
        /// that combination; the result is 0.0 when no entry matches.
        /// </summary>
        public static double GetWeight(LOA.Move move, char[,] board)
        {
            double weight = 0.0;
            PieceLocation origin = GetPieceLocation(move.startingPosition);
            PieceLocation destination = GetPieceLocation(move.endingPosition);
            // A move counts as a capture when the destination cell is not a space; the board is
            // indexed row first, so Y comes before X.
            Boolean isCapture = (false);
            if (board[move.endingPosition.Y, move.endingPosition.X] != ' ')
                isCapture = true;
            // A linear scan is used instead of a key lookup because a newly built MoveCategory
            // would never equal a stored key.
            foreach (KeyValuePair<MoveCategory, double> k in Probabilities)
            {
                if (k.Key.origin == origin && k.Key.destination == destination && k.Key.isCapture == isCapture)
                {
                    weight = k.Value;
                    break;
                }
            }
            return weight;
        }

        /// <summary>
        /// Tests the regions from smallest to largest because they nest: a central cell also lies
        /// in every larger region, so the first match is the tightest one, and only cells outside
        /// the six-by-six square fall through to EightByEight.
        /// </summary>
        private static PieceLocation GetPieceLocation(Point loc)
        {
            if (IsInTwoByTwo(loc))
                return PieceLocation.TwoByTwo;
            else if (IsInFourByFour(loc))
                return PieceLocation.FourByFour;
            else if (IsInSixBySix(loc))
                return PieceLocation.SixBySix;
            else
                return PieceLocation.EightByEight;
        }

        /// <summary>
        /// With GridSize 8 the bounds are 8/4-1 = 1 and 8-8/4 = 6, so rows and columns 1 to 6
        /// qualify, a six-wide square one cell in from each edge.
        /// </summary>
        private static bool IsInSixBySix(Point loc)
        {
            if (loc.X >= Globals.GridSize / 4 - 1 && loc.X <= Globals.GridSize - Globals.GridSize / 4 && loc.Y >= Globals.GridSize / 4 - 1 && loc.Y <= Globals.GridSize - Globals.GridSize / 4)
                return true;
            else
                return false;
        }

        /// <summary>
        /// With GridSize 8 the bounds are 4-2 = 2 and 4+2-1 = 5, which gives the four middle rows
        /// and columns.
        /// </summary>
        private static bool IsInFourByFour(Point loc)
        {
            if (loc.X >= Globals.GridSize / 2 - Globals.GridSize / 4 && loc.X <= Globals.GridSize / 2 + Globals.GridSize / 4 - 1
                && loc.Y >= Globals.GridSize / 2 - Globals.GridSize / 4 && loc.Y <= Globals.GridSize / 2 + Globals.GridSize / 4 - 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// With GridSize 8 the bounds are 4-2+1 = 3 and 4, which gives the two middle rows and
        /// columns.
        /// </summary>
        private static bool IsInTwoByTwo(Point loc)
        {
            if (loc.X >= Globals.GridSize / 2 - Globals.GridSize / 4 + 1 && loc.X <= Globals.GridSize / 2 && loc.Y >= Globals.GridSize / 2 - Globals.GridSize / 4 + 1 && loc.Y <= Globals.GridSize / 2)
                return true;
            else
                return false;
        }
    }


    /// <summary>
    /// Plain key record for the weight table; it overrides neither Equals nor GetHashCode, so two
    /// instances with the same fields are still different dictionary keys.
    /// </summary>
    public class MoveCategory
    {
        public PieceLocation origin, destination;
        public Boolean isCapture;

        public MoveCategory(PieceLocation origin, PieceLocation destination, Boolean isCapture)
        {
            this.origin = origin;
            this.destination = destination;
            this.isCapture = isCapture;
        }
    }
}
