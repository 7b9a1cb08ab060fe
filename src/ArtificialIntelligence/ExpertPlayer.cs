using System.Threading;

using LOA;
using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ArtificialIntelligence
{
    /// <summary>
    /// Chooses a move for one side by scoring every legal single move with transition weights, with
    /// some randomness so play is not fixed.
    /// </summary>
    public class ExpertPlayer
    {
        Move BestMove;
        Board GameBoard;
        Move PreviousMove;
        Random generator = new Random(DateTime.Now.Millisecond);

        public ExpertPlayer()
        {

        }
        /// <summary>
        /// GameBoard is only set by UpdateAIGameBoard, so that must be called first. The call
        /// blocks for about two seconds because of the sleep in RunCoreAI.
        /// </summary>
        public Move TellMeOhMagicEightBall(Char label)
        {
            RunCoreAI(label);

            return BestMove; // So that the player will have action from the perspective of the AIGameBoard
        }
        //used to keep updated with the board
        public void UpdateAIGameBoard(Board gameBoard)
        {
            GameBoard = gameBoard; // Only care about a board and not additional information
            // Evaluation keeps its own static board, so both are pointed at the same board here.
            Evaluation.GameBoard = gameBoard;
        }
        /// <summary>
        /// Any colour other than White maps to 'B'.
        /// </summary>
        char GetLabel(Color color)
        {
            if (color == Color.White) return 'W';
            return 'B';
        }
        /// <summary>
        /// Any label other than 'W' maps to Black.
        /// </summary>
        Color GetColor(char label)
        {
            if (label == 'W') return Color.White;
            return Color.Black;
        }
        Move RunCoreAI(char label)
        {
            BestMove = new Move();
            char[,] piecePlacement = GameBoard.GetGameBoardAsCharArray();
            SimpleRulesNode CurrentNode = new SimpleRulesNode(piecePlacement, label, new Move());
            List<SimpleRulesNode> possibleMoves = GetChildrenNodes(CurrentNode);

            if(possibleMoves.Count == 0)//if the ai is stuck then try to recalculate a new move. This can happen if a move is not designed to be possible
            {
                possibleMoves = GetChildrenNodes(CurrentNode);
            }

            BestMove = GetBestMove(possibleMoves);
            // If the best move starts where the last move ended, a random legal move is taken
            // instead to break the back-and-forth.
            if (PreviousMove != null && BestMove.startingPosition == PreviousMove.endingPosition)//a move was made that causes the AI to move back and forth.
            {
                int pick = generator.Next(0, possibleMoves.Count);
                BestMove = possibleMoves[pick].move;
            }
            // Records the move actually returned, including a random pick.
            PreviousMove = BestMove;

            Thread.Sleep(2000);//used to make the expert human player seem more realistic.
            return BestMove;
        }
        //uses the transition weights to determine the best move that will be made
        Move GetBestMove(List<SimpleRulesNode> PossibleMoves)
        {
            double bestMoveNumericValue = double.MinValue; // finds the best value for the AI
            Move BestMove = null;
            foreach(SimpleRulesNode move in PossibleMoves)
            {
                double moveValue = TransitionProbabilities.GetWeight(move.move, move.piecePlacement);
                if(moveValue > bestMoveNumericValue)
                {
                    bestMoveNumericValue = moveValue;
                    // A new best value is always recorded, but it becomes the move only about 80%
                    // of the time. With values 3, 5, 4, a failed roll at 5 leaves the move worth
                    // 3, because 4 no longer beats the threshold.
                    if(generator.NextDouble() > 0.2)//don't want the computer to always make the best move to maintain some variability
                        BestMove = move.move;
                }
            }
            // Covers the case where every roll failed, so a move is still returned when any exist.
            if (BestMove == null && PossibleMoves.Count > 0)
                BestMove = PossibleMoves[0].move;
            return BestMove;
        }

        List<SimpleRulesNode> GetChildrenNodes(SimpleRulesNode n)
        {
            List<SimpleRulesNode> Children = new List<SimpleRulesNode>();
            for (int i = 0; i < Globals.GridSize; i++)
            {
                for (int j = 0; j < Globals.GridSize; j++)
                {
                    if (n.piecePlacement[i, j] == n.label)//find someone who can move
                    {
                        List<Tile> possibleMoves = GameBoard.GetPossibleMoves(i, j, n.piecePlacement);
                        foreach (Tile move in possibleMoves)
                        {
                            // Each child gets its own copy, so the parent's placement is never
                            // changed.
                            char[,] newPiecePlacement = (char[,])n.piecePlacement.Clone();
                            newPiecePlacement[i, j] = ' ';
                            // The array is indexed [row, column], and Tile.Me is in pixels. With
                            // TileSize 75, Me.X 150 gives column 2.
                            newPiecePlacement[move.Me.Y / Globals.TileSize, move.Me.X / Globals.TileSize] = n.label;
                            // Move points are (column, row), so (j, i) is the order here.
                            Move closeMoveRepresentation = new Move(new Point(j, i), new Point(move.Me.X / Globals.TileSize, move.Me.Y / Globals.TileSize));
                            // Any label other than 'W' hands the turn to 'W'.
                            char newWhoToMove = n.label == 'W'? 'B' : 'W';
                            Children.Add(new SimpleRulesNode(newPiecePlacement, newWhoToMove, closeMoveRepresentation));

                        }
                    }
                }
            }
            return Children;
        }
    }
}
