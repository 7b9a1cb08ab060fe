/*
 * Chooses the computer player's move by Monte Carlo tree search over char-grid boards, where 'W'
 * and 'B' mark the two sides' pieces and ' ' marks an empty square. Each request first tries to
 * reuse the subtree below the last chosen node by matching the current board against that node's
 * generated children, and rebuilds the shared MCTS_Tree otherwise. It then runs simulations for
 * seven seconds. Each simulation descends by selection, attaches the first freshly generated node,
 * plays random moves to an end state and backs the ±1 result up through the parents with
 * alternating sign. UpdateAIGameBoard must be called before a move is requested.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using LOA;

namespace ArtificialIntelligence
{
    public class MCTS
    {
        /// <summary>
        /// Shared by the weighted expansion pick and the uniform random playouts.
        /// </summary>
        private Random generator = new Random(DateTime.Now.Millisecond);
        /// <summary>
        /// Written by RunCoreAI; holds the child move chosen by the last search.
        /// </summary>
        private Move BestMove;
        /// <summary>
        /// Set by UpdateAIGameBoard; its MoveIsCapture is used while generating every child node.
        /// </summary>
        private Board GameBoard;
        /// <summary>
        /// Node of the move the AI last chose; the next search looks among its children for the
        /// position the opponent produced. It is null until the first search, which then builds a
        /// fresh tree.
        /// </summary>
        private MCTSNode nodeWeLeftOffWith;

        /// <summary>
        /// Takes the AI's side from player2's colour, 'B' when black and 'W' otherwise, and builds
        /// an initial tree from the given board.
        /// </summary>
        public MCTS(Board board)
        {
            char whoAmI = 'W';
            if (Globals.player2.Color == Color.Black)
                whoAmI = 'B';

            MCTS_Tree.CreateNewTree(board.GetGameBoardAsCharArray(), whoAmI);
        }


        /// <summary>
        /// Runs a full timed search for the side given by label and returns the chosen move,
        /// blocking for about seven seconds.
        /// </summary>
        public Move TellMeOhMagicEightBall(char label)
        {
            RunCoreAI(label);
            return BestMove;
        }

        /// <summary>
        /// Call with the current board before each move request; the same board is also handed to
        /// Evaluation's static GameBoard.
        /// </summary>
        public void UpdateAIGameBoard(Board gameBoard)
        {
            GameBoard = gameBoard;
            Evaluation.GameBoard = gameBoard;
        }

        private char GetLabel(Color color)
        {
            if (color == Color.White)
                return 'W';
            else
                return 'B';
        }

        private Color GetColor(char label)
        {
            if (label == 'W')
                return Color.White;
            else
                return Color.Black;
        }

        /// <summary>
        /// Any label other than 'W' maps to 'W', so only 'W' and 'B' give a meaningful opponent.
        /// </summary>
        private char GetOpponentLabel(char label)
        {
            char other = 'W';
            if (label == 'W')
                other = 'B';
            return other;
        }


        /// <summary>
        /// Core MCTS action
        /// </summary>
        private Move RunCoreAI(char label)
        {
            ///***********
            ///STEP ZERO : Instantiate tree from last move
            ///***********
            BestMove = new Move();
            // Snapshot of the real board, used to locate the opponent's reply in the kept tree.
            char[,] boardPosition = GameBoard.GetGameBoardAsCharArray();


            //Check each child node in the tree for the first position that matches the current board state. If none are found, construct a new tree
            if (nodeWeLeftOffWith == null)
            {
                MCTS_Tree.CreateNewTree(boardPosition, label);
                nodeWeLeftOffWith = MCTS_Tree.Root;
            }
            else
            {
                // Kept so the code can tell afterwards whether any child matched.
                MCTSNode lastNode = nodeWeLeftOffWith;
                // Children are regenerated from the node's board, so they are new objects; each is
                // compared square by square over the whole grid.
                foreach (MCTSNode childNode in GetChildrenNodes(nodeWeLeftOffWith))
                {
                    bool found = true;
                    for (int i = 0; i < Globals.GridSize; i++)
                    {
                        for (int j = 0; j < Globals.GridSize; j++)
                        {
                            if (boardPosition[i, j] != childNode.piecePlacement[i, j])
                            {
                                found = false;
                            }
                        }
                    }
                    if (found)
                    {
                        // If the matched move already exists among the stored children, that
                        // stored node is reused so its visits and score survive; otherwise the
                        // fresh node is attached.
                        MCTSNode searched = nodeWeLeftOffWith.children.Find(c => c.move.startingPosition == childNode.move.startingPosition && c.move.endingPosition == childNode.move.endingPosition);
                        if (searched == null)
                            nodeWeLeftOffWith.AddChild(childNode);
                        nodeWeLeftOffWith = searched ?? childNode;
                        break;
                    }
                }
                // No child reproduced the current board, so the kept subtree is dropped and the
                // search restarts from a new root.
                if (nodeWeLeftOffWith == lastNode)
                {
                    MCTS_Tree.CreateNewTree(boardPosition, label);
                    nodeWeLeftOffWith = MCTS_Tree.Root;
                }
            }



            DateTime n = DateTime.Now;
            // The budget is wall-clock time, so the number of simulations depends on machine
            // speed.
            while (DateTime.Now - n < TimeSpan.FromSeconds(7.0))
            {
                MCTSBody(nodeWeLeftOffWith);
            }

            // The final pick adds a bonus that shrinks with visits. Example: score 0.2 with 4
            // visits gives 0.2 + 1/2 = 0.7, and score 0.5 with 100 visits gives 0.6, so the first
            // is chosen.
            int explorationConstant = 1;
            double bestValue = double.MinValue;
            MCTSNode selectedNode = null;
            foreach (MCTSNode n1 in nodeWeLeftOffWith.children)
            {
                double uctValue = n1.score + explorationConstant / Math.Sqrt(n1.visitCount);
                if (uctValue > bestValue)
                {
                    selectedNode = n1;
                    bestValue = uctValue;
                }
            }
            BestMove = selectedNode.move;
            // The chosen node becomes the starting point for reuse on the next call.
            nodeWeLeftOffWith = selectedNode;
            return BestMove;
        }



        /// <summary>
        /// Run a simulation.
        /// </summary>
        private void MCTSBody(MCTSNode currentNode)
        {
            // Remembers the last node that was already in the tree, where backpropagation starts
            // after the new node is scored.
            MCTSNode previousNode = null;
            // Descends while the node is in the tree and neither side has won; a freshly generated
            // node fails the IsInTree test and ends the descent.
            while (IsInTree(currentNode, MCTS_Tree.Root) && !playerToMoveWins(currentNode) && !playerToMoveLoses(currentNode))
            {
                previousNode = currentNode;
                currentNode = select(currentNode);
                // select returns null for a node without children, which abandons this simulation
                // with no score updates.
                if (currentNode == null)
                    return;
            }
            addToTree(currentNode.parent, currentNode);
            int win = playOut(currentNode);
            // playOut scores from the view of the player to move at the new node, so the node
            // itself, reached by the opponent's move, is credited with the negated result.
            currentNode.ComputeAverage(-win);
            currentNode = previousNode;
            // The sign flips at each step up because consecutive levels belong to alternating
            // players; the loop ends at the root, whose parent is null.
            while (IsInTree(currentNode, MCTS_Tree.Root))
            {
                currentNode.ComputeAverage(win);
                win = -win;
                currentNode = currentNode.parent;
                if (currentNode == null)
                    return;
            }
        }


        /// <summary>
        /// Checks to see if the node is currently in the tree's data structure
        /// </summary>
        private bool IsInTree(MCTSNode nodeToFind, MCTSNode whereToFindNode)
        {
            // == on the board arrays compares references, not contents. The search is a
            // depth-first walk of the whole subtree, so its cost grows with the tree.
            if (whereToFindNode.piecePlacement == nodeToFind.piecePlacement && whereToFindNode.whoToMove == nodeToFind.whoToMove
                && whereToFindNode.move == nodeToFind.move)
            {
                return true;
            }
            if (whereToFindNode.childrenCount > 0)
            {
                foreach (MCTSNode child in whereToFindNode.children)
                {
                    if (IsInTree(nodeToFind, child))
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Below five visits a node expands by weighted random choice. From five visits on,
        /// children are ranked by score plus an exploration term plus a transition-weight bias that
        /// fades as the child is visited.
        /// </summary>
        private MCTSNode select(MCTSNode node)
        {
            int explorationConstant = 5;
            int transitionWeight = 10;
            int cutoff = 5;

            if (node.visitCount >= cutoff)
            {
                MCTSNode selectedNode = null;
                double bestValue = double.MinValue;
                foreach (MCTSNode n in node.children)
                {
                    // For a child with zero visits the division yields infinity in double
                    // arithmetic, so unvisited children are taken before visited ones. Example of
                    // the exploration term: parent 20 visits, child 4 visits gives sqrt(5·ln20/4)
                    // ≈ 1.94.
                    double uctValue = n.score + (Math.Sqrt(explorationConstant * Math.Log(node.visitCount) / n.visitCount)
                        + transitionWeight * TransitionProbabilities.GetWeight(n.move, n.piecePlacement) / (n.visitCount + 1));
                    if (uctValue > bestValue)
                    {
                        selectedNode = n;
                        bestValue = uctValue;
                    }
                }
                return selectedNode;
            }
            return RunSimulationStrategy(node);


        }


        /// <summary>
        /// Run a simulated playout under the Simulation policy
        /// </summary>
        private MCTSNode RunSimulationStrategy(MCTSNode node)
        {
            // The visit is counted here, so a node switches to UCT ranking once it reaches five
            // visits.
            node.visitCount++;

            List<MCTSNode> children = GetChildrenNodes(node);
            double transitionalSum = 0;
            foreach (MCTSNode child in children)
            {
                child.TransitionalScore = TransitionProbabilities.GetWeight(child.move, child.piecePlacement);
                transitionalSum += child.TransitionalScore;
            }

            // Roulette-wheel pick: a random point within the total weight, then the first child
            // whose cumulative weight reaches it. Example: weights 2, 3, 5 and draw 0.45 give 4.5;
            // subtracting 2 leaves 2.5, subtracting 3 leaves -0.5, so the second child is
            // returned.
            transitionalSum *= generator.NextDouble();

            foreach (MCTSNode child in children)
            {
                transitionalSum -= child.TransitionalScore;
                // If every weight is zero, the first child is taken at once.
                if (transitionalSum <= 0)
                    return child;
            }

            // Reached when there are no children.
            return null;
        }

        private void addToTree(MCTSNode parent, MCTSNode child)
        {
            parent.AddChild(child);
        }


        /// <summary>
        /// Choose moves until a leaf node is reached. 
        /// </summary>
        private int playOut(MCTSNode node)
        {
            // Counts the new node's visit; the simulated positions below it are never stored.
            node.visitCount++;
            // Side to move at the starting node; the final position is judged for this side.
            char whoToMove = node.whoToMove;

            bool temp = false;
            // The ref flag set by QuadsScore ends the random walk once true; a position with no
            // legal moves also ends it.
            Evaluation.QuadsScore(node.piecePlacement, node.whoToMove, ref temp);
            while (!temp)
            {
                List<MCTSNode> children = GetChildrenNodes(node);
                if (children.Count == 0)
                    break;
                // The playout policy is uniform random, unlike the weighted choice used for
                // expansion.
                int randomChild = generator.Next(0, children.Count);
                node = children[randomChild];
                Evaluation.QuadsScore(node.piecePlacement, node.whoToMove, ref temp);
            }


            // Any score below Evaluation.Won counts as a loss, so a playout stopped for lack of
            // moves scores -1.
            if (Evaluation.QuadsScore(node.piecePlacement, whoToMove, ref temp) >= Evaluation.Won)
                return 1;
            else
                return -1;
        }

        private bool playerToMoveWins(MCTSNode node)
        {
            bool temp = false;
            if (Evaluation.QuadsScore(node.piecePlacement, node.whoToMove, ref temp) >= Evaluation.Won)
                return true;
            return false;
        }

        private bool playerToMoveLoses(MCTSNode node)
        {
            bool temp = false;
            if (Evaluation.QuadsScore(node.piecePlacement, GetOpponentLabel(node.whoToMove), ref temp) >= Evaluation.Won)
                return true;
            return false;
        }


        /// <summary>
        /// Builds one new node per legal move of the side to move, each with its own board copy and
        /// lookup table, the opposite side to move and this node as parent.
        /// </summary>
        private List<MCTSNode> GetChildrenNodes(MCTSNode n)
        {
            List<MCTSNode> nl = new List<MCTSNode>(30);

            for (int i = 0; i < Globals.GridSize; i++)
            {
                for (int j = 0; j < Globals.GridSize; j++)
                {
                    //Only add nodes that contain a piece we can move
                    if (n.piecePlacement[i, j] == n.whoToMove)
                    {
                        // Board arrays are indexed [row, column], so i is the row and j the
                        // column.
                        List<Tile> moves = MoveGeneration.GetPossibleMoves(i, j, n.piecePlacement, n.lookupTable);

                        //Create MCTSNode children of the results
                        foreach (Tile r in moves)
                        {
                            char[,] position = (char[,])n.piecePlacement.Clone();
                                
                            position[i, j] = ' ';
                            // Tile positions are in pixels, and dividing by TileSize gives grid
                            // indices. Writing the mover's char over the destination also removes
                            // any captured piece there.
                            position[r.Me.Y/Globals.TileSize, r.Me.X/Globals.TileSize] = n.whoToMove;

                            char otherPlayer;
                            if (n.whoToMove == 'W')
                                otherPlayer = 'B';
                            else
                                otherPlayer = 'W';

                            Move m = new Move();
                            // Point holds (column, row), the reverse of the array order.
                            m.startingPosition = new Point(j, i);
                            m.endingPosition = new Point(r.Me.X / Globals.TileSize, r.Me.Y / Globals.TileSize);

                            LookupTable l = new LookupTable(ref n.lookupTable);
                            // Capture is checked against the parent's board, before the move is
                            // applied.
                            l.MakeChangesForMove(m, GameBoard.MoveIsCapture(m, n.piecePlacement));

                            nl.Add(new MCTSNode(position, m, otherPlayer, l, n, n.depth + 1));
                        }
                    }
                }
            }
            //Make sure we return the child nodes
            return nl;

        }



        


    }
}
