/*
 * Pairs a board array, a piece label and a move, keeping the array reference as given.
 */
using LOA;

namespace ArtificialIntelligence
{
    public class SimpleRulesNode
    {
        public char[,] piecePlacement;
        public char label;
        public Move move;

        public SimpleRulesNode(char[,] piecePlacement, char label, Move move)
        {
            this.piecePlacement = piecePlacement;
            this.label = label;
            this.move = move;
        }
    }
}
