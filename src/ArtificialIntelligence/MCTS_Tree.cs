/*
 * Keeps one shared search-tree root for the AI and offers lookups that return a node's children or
 * parent, giving null when there are none.
 */
using System.Collections.Generic;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ArtificialIntelligence
{
    public static class MCTS_Tree
    {
        public static MCTSNode Root;

        public static void CreateNewTree(char[,] board, char whoToMove)
        {
            // Replaces any earlier tree: the root gets an empty Move, a LookupTable built from the
            // same board and no parent.
            Root = new MCTSNode(board, new Move(), whoToMove, new LookupTable(board), null, 1);
        }

        public static List<MCTSNode> GetChildren(MCTSNode node)
        {
            // Returns null, not an empty list, for a node without children, so callers must check
            // for null.
            if (node.childrenCount > 0)
            {
                return node.children;
            }
            return null;
        }
        public static MCTSNode GetParent(MCTSNode node)
        {
            if(node.parent != null)
                return node.parent;
            return null;
        }
    }
}
