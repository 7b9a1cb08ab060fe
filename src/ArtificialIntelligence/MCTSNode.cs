/*
 * A tree node over one board position, holding the move that reached it, the side to move, its
 * parent and depth, its children, and the visit count and score gathered through it.
 */
using System.Collections.Generic;
using LOA;

namespace ArtificialIntelligence
{
    public class MCTSNode
    {
        public char[,] piecePlacement;
        public Move move;
        public char whoToMove;
        public LookupTable lookupTable;
        public MCTSNode parent;
        public int depth;

        public List<MCTSNode> children = new List<MCTSNode>();
        public int childrenCount;
        public int visitCount;
        public double score;
        public double TransitionalScore;

        public MCTSNode(char[,] piecePlacement, Move move, char whoToMove, LookupTable lookupTable, MCTSNode parent, int depth)
        {
            this.piecePlacement = piecePlacement;
            this.move = move;
            this.whoToMove = whoToMove;
            this.lookupTable = lookupTable;
            this.parent = parent;
            this.depth = depth;
        }

        public void AddChild(MCTSNode child)
        {
            children.Add(child);
            // childrenCount matches children.Count only while every child is added through
            // AddChild.
            childrenCount++;
        }

        // Running average of the results backed up through this node
        public void ComputeAverage(double result)
        {
            // visitCount must already count this result. For example, a score of 0.5 after one
            // visit, with visitCount raised to 2 and a result of 1, gives 0.5 + 0.5 / 2 = 0.75.
            score += (result - score) / visitCount;
        }
    }
}
