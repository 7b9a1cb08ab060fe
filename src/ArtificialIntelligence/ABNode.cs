/*
 * Holds the state of one node in a game-tree search: the current and previous board grids, a
 * label, the depth, whether the node maximizes, the alpha and beta bounds, the move and top-level
 * move, and a lookup table with a key.
 */
namespace ArtificialIntelligence
{
    public class ABNode
    {
        public char[,] piecePlacement;
        public char[,] oldPlacement;

        public char label;
        public int depth;
        public bool IsMaxNode;
        public double alpha;
        public double beta;
        public LOA.Move topLevelMove;
        public LOA.Move move;

        public LookupTable lookupTable;
        public long key;

        /// <summary>
        /// Each argument is stored as given, so the char grids and the lookup table are shared with
        /// the caller, and changes made through either reference show in both.
        /// </summary>
        public ABNode(char[,] piecePlacement, char[,] oldPlacement, char label, int depth, bool IsMaxNode, double alpha, double beta, LOA.Move topLevelMove, LOA.Move move, LookupTable lookupTable, long key)
        {
            this.piecePlacement = piecePlacement;
            this.oldPlacement = oldPlacement;
            this.label = label;
            this.depth = depth;
            this.IsMaxNode = IsMaxNode;
            this.alpha = alpha;
            this.beta = beta;
            this.topLevelMove = topLevelMove;
            this.move = move;
            this.lookupTable = lookupTable;
            this.key = key;
        }
    }
}
