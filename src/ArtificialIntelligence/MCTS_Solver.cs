/*
 * Picks the computer player's move with a Monte Carlo tree search that also backs up proven wins
 * and losses. UpdateAIGameBoard must be called before TellMeOhMagicEightBall, because the search
 * reads GameBoard. RunCoreAI looks for the opponent's reply among the positions below the node it
 * chose last turn, and otherwise builds a new tree. It then runs MCTSSolver iterations for five
 * seconds of wall time and returns the root child with the best score plus 1/sqrt(visits). Each
 * iteration goes down through select, plays a random game from a node seen for the first time, and
 * passes ±Int32.MaxValue upward as proven results.
 */
using Microsoft.Xna.Framework;
using LOA;
using System;
using System.Collections.Generic;

namespace ArtificialIntelligence
{
    public class MCTS_Solver
    {
        #region Fields

        /// <summary>
        /// Set by RunCoreAI; TellMeOhMagicEightBall returns it.
        /// </summary>
        private Move BestMove;
        /// <summary>
        /// Read by RunCoreAI for the current position and by GetChildrenNodes to decide whether a
        /// move captures.
        /// </summary>
        private Board GameBoard;

        //this is the last node that we explored in the tree.
        private MCTSNode nodeWeLeftOffWith;
        /// <summary>
        /// Seeded from the millisecond part of the clock, so only 1000 different seeds are
        /// possible.
        /// </summary>
        private Random generator = new Random(DateTime.Now.Millisecond);

        #endregion
        #region Public Methods

        public MCTS_Solver(Board board)
        {
            // Defaults to white and switches to black only when player2 is black.
            char currentPlayer = 'W';

            if (Globals.player2.Color == Color.Black)
                currentPlayer = 'B';

            // Builds the initial static tree, although the first RunCoreAI call rebuilds it, since
            // nodeWeLeftOffWith is still null then.
            MCTS_Tree.CreateNewTree(board.GetGameBoardAsCharArray(), currentPlayer);
        }

        public Move TellMeOhMagicEightBall(char label)
        {
            // Blocks for about five seconds while the search runs.
            RunCoreAI(label);
            return BestMove;
        }

        public void UpdateAIGameBoard(Board gameBoard)
        {
            GameBoard = gameBoard;
            // Evaluation is given the same board reference through its static field, so both see
            // the same position.
            Evaluation.GameBoard = gameBoard;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Any color other than white maps to 'B'.
        /// </summary>
        private char GetLabel(Color color)
        {
            if (color == Color.White)
                return 'W';
            else
                return 'B';
        }

        /// <summary>
        /// Any label other than 'W' maps to black.
        /// </summary>
        private Color GetColor(char label)
        {
            if (label == 'W')
                return Color.White;
            else
                return Color.Black;
        }

        /// <summary>
        /// Returns 'B' for 'W' and 'W' for every other label, including a blank.
        /// </summary>
        private char GetOpponentLabel(char label)
        {
            char c = 'W';
            if (label == 'W')
                c = 'B';
            return c;
        }


        #region Monte Carlo Tree Search

        private LOA.Move RunCoreAI(char label)
        {
            BestMove = new LOA.Move();

            // The live position that the search tree must be rooted at.
            char[,] board = GameBoard.GetGameBoardAsCharArray();

            //Child has not been explored. Add new tree. 
            MCTSNode node = MCTS_Tree.Root;
            // First call: no earlier choice exists, so a tree is rooted at the current board with
            // label to move.
            if (nodeWeLeftOffWith == null)
            {
                MCTS_Tree.CreateNewTree(board, label);
                node = MCTS_Tree.Root;
            }
            else
            {
                // Regenerates the positions that could follow the node chosen last turn and
                // compares each one with the real board to find the opponent's actual reply.
                foreach (var n in GetChildrenNodes(nodeWeLeftOffWith))
                {
                    //check if the children nodes have the same piece placement as the board
                    bool pass = true;
                    for (int i = 0; i < LOA.Globals.GridSize; i++)
                    {
                        for (int j = 0; j < LOA.Globals.GridSize; j++)
                        {
                            // Every cell is compared with no early exit, so a match needs all
                            // GridSize×GridSize cells to agree.
                            if (board[i, j] != n.piecePlacement[i, j])
                            {
                                pass = false;
                            }
                        }
                    }
                    if(pass == true)
                    {
                        // The matching position is attached under the current root and becomes the
                        // node the search starts from.
                        node.AddChild(n);
                        node = n;
                        break;
                    }
                }
                // Still at the root means no regenerated position matched, so the tree is rebuilt
                // from the board.
                if (node == MCTS_Tree.Root)
                {
                    MCTS_Tree.CreateNewTree(board, label);
                    node = MCTS_Tree.Root;
                }
            }

            DateTime start = DateTime.Now;

            // The iteration count depends on machine speed, because the budget is wall time, not a
            // number of iterations.
            while (DateTime.Now - start < TimeSpan.FromSeconds(5))
            {
                MCTSSolver(node);
            }
            // Final pick is score + 1/sqrt(visits); a child with score 0.2 and 4 visits gets 0.2 +
            // 0.5 = 0.7, so fewer visits give a larger bonus.
            int C = 1;
            double bestValue = Double.MinValue;
            MCTSNode bestNode = null;
            foreach (MCTSNode child in node.children)
            {
                double currentValue = child.score + (C / Math.Sqrt(child.visitCount));
                if (currentValue > bestValue)
                {
                    bestNode = child;
                    bestValue = currentValue;
                }
            }
            BestMove = bestNode.move;
            // Kept so the next call can look for the opponent's reply below this node.
            nodeWeLeftOffWith = bestNode;
            return BestMove;
        }

        /// <summary>
        /// One search iteration in negamax form: a child's value is negated to this node's point of
        /// view, and ±Int32.MaxValue mark a proven win or loss for the player to move.
        /// </summary>
        private double MCTSSolver(MCTSNode node)
        {
            //check for terminal node
            if (playerToMoveWins(node))
            {
                // Terminal: the player to move already scores at least Evaluation.Won.
                return Int32.MaxValue;
            }

            if (playerToMoveLoses(node))
            {
                return -Int32.MaxValue;
            }

            // Null when no candidate scores above Double.MinValue (for example, no legal moves),
            // and then the iteration counts as a draw.
            MCTSNode selectedNode = select(node);
            if (selectedNode == null)
                return 0;
            // The visit is counted only after a child has been chosen.
            node.visitCount += 1;
            double v = Int32.MinValue;

            // Only children that are not yet proven are searched further.
            if (selectedNode.score != -Int32.MaxValue && selectedNode.score != Int32.MaxValue)
            {
                // First visit: a random playout gives the value, the child is attached with
                // visitCount 1, and the value is averaged into this node.
                if (selectedNode.visitCount == 0)
                {
                    v = -playOut(selectedNode);
                    addToTree(node, selectedNode);
                    node.ComputeAverage(v);
                    return v;
                }
                else
                {
                    v = -MCTSSolver(selectedNode);
                }
            }
            else
            {
                // A proven child's stored score is used directly instead of being searched again.
                v = selectedNode.score;
            }

            // A proven win at this node is stored as -Int32.MaxValue and returned unchanged.
            if (v == Int32.MaxValue)
            {
                node.score = -Int32.MaxValue;
                return v;
            }
            // A loss is proven only if every regenerated move has an attached child with that same
            // loss score; the first move without one makes the result a plain -1.
            if (v == -Int32.MaxValue)
            {
                foreach (var child in GetChildrenNodes(node))
                {
                    // Children are matched by start and end squares, because GetChildrenNodes
                    // builds new node objects on each call.
                    if (!node.children.Exists(c => c.move.startingPosition == child.move.startingPosition && c.move.endingPosition == child.move.endingPosition && c.score == v))
                    {
                        v = -1;
                        node.ComputeAverage(v);
                        return v;
                    }
                }
                node.score = Int32.MaxValue;
                return v;
            }

            // Unproven results are averaged into this node's score.
            node.ComputeAverage(v);
            return v;
        }

        /// <summary>
        /// With K = 10 visits or more, picks among attached children by score + sqrt(5·ln N / n) +
        /// 10·weight/(n+1); with N = 10, n = 2 and weight 0.5 the terms are about 2.40 and 1.67.
        /// Below K, the choice goes to the simulation strategy.
        /// </summary>
        private MCTSNode select(MCTSNode node)
        {
            int C = 5;
            int c = 10;
            int K = 10;
            if (node.visitCount >= K)
            {
                MCTSNode newNode = null;
                double bestValue = Double.MinValue;
                //temp list of all children nodes that have ben explored


                foreach (var child in node.children)
                {
                    double value = child.score + ((Math.Sqrt(C * Math.Log(node.visitCount) / child.visitCount)) + c * TransitionProbabilities.GetWeight(child.move, child.piecePlacement) / (child.visitCount + 1) );
                    if (value > bestValue)
                    {
                        newNode = child;
                        bestValue = value;
                    }
                }
                return newNode;
            }
            else
            {
                // Under the visit threshold, the choice is made among freshly generated children,
                // not attached ones.
                return RunSimulationStrategy(node);
            }
        }

        private MCTSNode RunSimulationStrategy(MCTSNode node)
        {
            return CorrectiveStrategy(node);
        }

        /// <summary>
        /// Scores the parent board for the player who moved into it, then scores each child board
        /// with GetOpponentLabel(child.whoToMove). A child above 800 is returned at once. Other
        /// children get 0.0001 if they do not beat the parent's score, or their transition weight
        /// if they do, and the highest of these is returned.
        /// </summary>
        private MCTSNode CorrectiveStrategy(MCTSNode node)
        {
            double currentScore = Evaluation.ScoreThisBoard(node.piecePlacement, GetOpponentLabel(node.whoToMove), node.move);
            var children = GetChildrenNodes(node);

            const int winningScore = 800;
            const double losingMove = 0.0001;

            foreach (var child in children)
            {
                double newValue = Evaluation.ScoreThisBoard(child.piecePlacement, GetOpponentLabel(child.whoToMove), child.move);

                if (newValue > winningScore)
                {
                    return child;
                }

                if (newValue <= currentScore)
                {
                    // Overwrites the new node's score, so these values become the starting score
                    // of any child later attached.
                    child.score = losingMove;
                }
                else
                {
                    child.score = TransitionProbabilities.GetWeight(child.move, child.piecePlacement);
                }

            }

            MCTSNode newNode = null;
            // Stays null, so null is returned, when no children exist.
            double bestValue = Double.MinValue;

            foreach (var child in children)
            {
                if (child.score > bestValue)
                {
                    newNode = child;
                    bestValue = child.score;
                }
            }

            return newNode;
        }

        private void addToTree(MCTSNode parent, MCTSNode child)
        {
            var moveToBeAdded = true;
            // A child whose move already appears under the parent is not attached again, and its
            // visitCount stays unchanged.
            if (parent.childrenCount > 0)
            {
                foreach (var c in parent.children)
                {
                    if (c.move == child.move)
                        moveToBeAdded = false;
                }
            }

            if (moveToBeAdded)
            {
                parent.AddChild(child);
                // Marks the attached child as visited once, so the next time it is selected
                // MCTSSolver recurses into it instead of running another playout.
                child.visitCount = 1;
            }
        }

        /// <summary>
        /// Random walk from the node until QuadsScore reports game over or no moves remain. It
        /// returns 1 if the final board scores at least Evaluation.Won for the player who was to
        /// move at the start, otherwise -1.
        /// </summary>
        private int playOut(MCTSNode node)
        {
            bool isGameOver = false;
            char whoToMove = node.whoToMove;

            // Checks the start position first, so a finished game returns without a single random
            // move.
            Evaluation.QuadsScore(node.piecePlacement, node.whoToMove, ref isGameOver);

            while (!isGameOver)
            {

                var children = GetChildrenNodes(node);
                if (children.Count == 0)
                    break;

                //get a random child
                var randomChild = generator.Next(0, children.Count);

                node = children[randomChild];

                // Sets isGameOver for the newly reached position, which ends the loop.
                Evaluation.QuadsScore(node.piecePlacement, node.whoToMove, ref isGameOver);
            }

            // Scored for the original player, not the one to move at the end.
            if (Evaluation.QuadsScore(node.piecePlacement, whoToMove, ref isGameOver) >= Evaluation.Won)
                return 1;

            return -1;
        }

        private bool playerToMoveWins(MCTSNode node)
        {
            bool isGameOver = false;

            // True when the player to move already has a board scoring at least Evaluation.Won.
            return Evaluation.QuadsScore(node.piecePlacement, node.whoToMove, ref isGameOver) >= Evaluation.Won;
        }

        private bool playerToMoveLoses(MCTSNode node)
        {
            bool isGameOver = false;

            // The same test made for the player who just moved.
            return Evaluation.QuadsScore(node.piecePlacement, GetOpponentLabel(node.whoToMove), ref isGameOver) >= Evaluation.Won;
        }

        /// <summary>
        /// Gets all children nodes of a node.
        /// </summary>
        private List<MCTSNode> GetChildrenNodes(MCTSNode n)
        {
            // The capacity of 30 is only the starting size; the list grows as needed.
            List<MCTSNode> childrenList = new List<MCTSNode>(30);


            for (int i = 0; i < LOA.Globals.GridSize; i++)
            {
                for (int j = 0; j < LOA.Globals.GridSize; j++)
                {
                    // Only pieces of the side to move produce children.
                    if (n.piecePlacement[i, j] == n.whoToMove)
                    {
                        // Returns destination tiles for the piece at row i, column j.
                        List<Tile> moves = MoveGeneration.GetPossibleMoves(i, j, n.piecePlacement, n.lookupTable);
                        foreach (var move in moves)
                        {
                            // copy current board array
                            char[,] pp = (char[,])n.piecePlacement.Clone();

                            // clear current choice
                            pp[i, j] = ' ';

                            // record new choice into array
                            pp[move.Me.Y / LOA.Globals.TileSize, move.Me.X / LOA.Globals.TileSize] = n.whoToMove;

                            // alternate nextPlayer
                            char wtm;
                            if (n.whoToMove == 'W')
                                wtm = 'B';
                            else
                                wtm = 'W';

                            LOA.Move m = new LOA.Move();
                            // Move points store (column, row), the reverse of the board's [row,
                            // column] indexing.
                            m.startingPosition = new Microsoft.Xna.Framework.Point(j, i);
                            m.endingPosition = new Microsoft.Xna.Framework.Point(move.Me.X / LOA.Globals.TileSize, move.Me.Y / LOA.Globals.TileSize);

                            // The lookup table is copied and then updated, so the parent's table
                            // stays as it was.
                            LookupTable l = new LookupTable(ref n.lookupTable);
                            // Capture is tested against the parent board, before the move is
                            // applied.
                            l.MakeChangesForMove(m, GameBoard.MoveIsCapture(m, n.piecePlacement));

                            // The child's depth is one more than the parent's.
                            childrenList.Add(new MCTSNode(pp, m, wtm, l, n, n.depth + 1));
                        }
                    }
                }
            }

            return childrenList;
        }

        #endregion
        #endregion
    }
}
