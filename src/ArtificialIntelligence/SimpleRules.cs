using System;
using System.Collections.Generic;
using System.Linq;
using LOA;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace ArtificialIntelligence
{
    /// <summary>
    /// Rule-based player. Rules run in a fixed priority order, and each later rule runs only while
    /// no earlier rule has produced a move.
    /// </summary>
    public class SimpleRules
    {
        System.Random generator = new System.Random(System.DateTime.Now.Millisecond);

        private Move BestMove;
        private Board GameBoard;
        private Move PreviousMove;

        public SimpleRules()
        {

        }

        /********** Kindly call this function to get AI's turn **********/
        public Move TellMeOhMagicEightBall(char label)
        {
            RunCoreAI(label);
            return BestMove;
        }

        /********** Just updates the AI Game Board **********/
        public void UpdateAIGameBoard(Board gameBoard)
        {
            GameBoard = gameBoard;
            Evaluation.GameBoard = gameBoard;
        }

        /********** Used for switching between players and is called by RunCoreAI when needed **********/
        private char GetLabel(XnaColor color)
        {
            if (color == XnaColor.White)
                return 'W';
            else
                return 'B';
        }

        /********** Used for switching between players and is called by RunCoreAI when needed **********/
        private XnaColor GetColor(char label)
        {
            if (label == 'W')
                return XnaColor.White;
            else
                return XnaColor.Black;
        }

        private LOA.Move RunCoreAI(char label)
        {
            BestMove = new LOA.Move();

            char[,] currentTurn = GameBoard.GetGameBoardAsCharArray();

            /* initializing the parent node */
            SimpleRulesNode rootNode = new SimpleRulesNode(currentTurn, label, new LOA.Move());

            /* initializing all possible Moves */
            List<SimpleRulesNode> possibleMoves = GetChildrenNodes(rootNode);

            if (possibleMoves.Count == 0)
            {
                possibleMoves = GetChildrenNodes(rootNode);
            }


            /* wrapper function to apply all rules to determine best move */
            BestMove = ApplyRules(possibleMoves, label).move;

            /* if Best Move is the same as Previous Move, move in a random direction ie: a infinite loop */
            if (PreviousMove != null && BestMove.startingPosition == PreviousMove.endingPosition && possibleMoves.Count > 0)
            {
                int rndIndex = generator.Next(0, possibleMoves.Count);
                BestMove = possibleMoves[rndIndex].move;
            }

            PreviousMove = BestMove;

            // Blocks the calling thread for two seconds on every move.
            System.Threading.Thread.Sleep(2000);

            return BestMove;
        }


        /********** Wrapper function to keep too much code out of RunCoreAI **********/
        private SimpleRulesNode ApplyRules(List<SimpleRulesNode> PossibleMoves, char label)
        {
            string move = ""; //for debugging purposes

            SimpleRulesNode moveToMake = null;


            /********** RULE #1: Takes an early central piece if it can **********/
            if (GameBoard.TotalTurnCount < 10)
            {
                moveToMake = CaptureCentralPieces(PossibleMoves, label);
                move = "Capture central move early on";
            }


            /********** RULE #2: Make a winning move **********/
            if (moveToMake == null)
            {
                // Chosen from the unfiltered list, before losing moves are removed.
                moveToMake = FindWinningMove(PossibleMoves, label);

                if (moveToMake != null)
                    move = "Winning move";
            }


            /********** RULE #3: Don't make a move that results in my own loss **********/
            PossibleMoves = RemoveLosingMoves(PossibleMoves, label);

            // Built before RemoveCentralPieces, so rule 7 can still pick a move that starts in the
            // centre 4x4.
            List<SimpleRulesNode> CenterSquare = FindMovesToCenter2x2(PossibleMoves);
            List<SimpleRulesNode> JoiningMoves = FindConnectingMoves(PossibleMoves, label);
            List<SimpleRulesNode> BlockingMoves = FindBlockingMoves(PossibleMoves, label);


            /********** RULE #4: Block opponent from winning - EliminateThreats **********/
            if (moveToMake == null)
            {
                moveToMake = EliminateThreats(PossibleMoves, label);

                if (moveToMake != null)
                    move = "Eliminate threat";
            }


            /********** RULE #5: Keep central pieces inside our groupings **********/
            PossibleMoves = RemoveCentralPieces(PossibleMoves);


            /********** RULE #6: Increase largest group **********/
            if (moveToMake == null)
            {
                moveToMake = IncreaseBiggestGroup(PossibleMoves, label);
                move = "Increase largest grouping";
            }


            /********** RULE #7: If a possible move is CenterSquare && (Connecting && Blocking) **********/
            if (moveToMake == null)
            {
                foreach (SimpleRulesNode startingElement in CenterSquare)
                {
                    if (JoiningMoves.Contains(startingElement) && BlockingMoves.Contains(startingElement))
                    {
                        moveToMake = startingElement;
                        move = "In all 3 lists";
                        break;
                    }
                }
            }


            /********** RULE #7: If a possible move is CenterSquare && (Connecting || Blocking) **********/
            if (moveToMake == null)
            {
                foreach (SimpleRulesNode startingElement in CenterSquare)
                {
                    if (JoiningMoves.Contains(startingElement) || BlockingMoves.Contains(startingElement))
                    {
                        moveToMake = startingElement;
                        move = "Center + Connecting or Center + Blocking";
                        break;
                    }
                }
            }


            /********** RULE #8: Try to move to center **********/
            if (moveToMake == null)
            {
                if (CenterSquare.Count > 0) //choose randomly from the center moves
                {
                    int rndIndex = generator.Next(0, CenterSquare.Count);
                    moveToMake = CenterSquare[rndIndex]; //a move to one of the center squares (won't be used it size == 0)
                    move = "move to center";
                }
            }


            /********** RULE #9: make a move in or near the center **********/
            if (moveToMake == null)
            {
                List<SimpleRulesNode> CentralishMoves = FindMovesToCenter4x4(PossibleMoves);

                if (CentralishMoves.Count > 0)
                {
                    int rndIndex = generator.Next(0, CentralishMoves.Count);
                    moveToMake = CentralishMoves[rndIndex];
                    move = "central ish move";
                }
            }


            /********** if we still haven't found a move... **********/

            //remove all capturable moves from the list of possible moves
            RemoveCaptureMoves(PossibleMoves, label);

            //find all possible best move against blocking and keept those
            CenterSquare = FindMovesToCenter2x2(PossibleMoves);

            JoiningMoves = FindConnectingMoves(PossibleMoves, label);

            BlockingMoves = FindBlockingMoves(PossibleMoves, label);


            /********** RULE #8: Make a connecting AND blocking move **********/
            if (moveToMake == null)
            {
                foreach (SimpleRulesNode startingElement in JoiningMoves)
                {
                    if (BlockingMoves.Contains(startingElement))
                    {
                        moveToMake = startingElement;
                        move = "Connecting and Blocking";
                        break;
                    }
                }
            }


            /********** RULE #9: make a connecting move **********/
            if (moveToMake == null)
            {
                if (JoiningMoves.Count > 0)
                {
                    int rndIndex = generator.Next(0, JoiningMoves.Count);
                    moveToMake = JoiningMoves[rndIndex];
                    move = "connecting move";
                }
            }


            /********** RULE #10: make a block move **********/
            if (moveToMake == null)
            {
                if (BlockingMoves.Count > 0)
                {
                    int rndIndex = generator.Next(0, BlockingMoves.Count);
                    moveToMake = BlockingMoves[rndIndex];
                    move = "blocking move";
                }
            }


            /********** If we still didn't find a move, choose the best scoring move **********/

            if (moveToMake == null)
            {
                SimpleRulesNode bestMove = null;
                double bestScore = Double.MinValue;

                // Regenerates every legal move from the live board, ignoring all earlier
                // filtering, so any position with a legal move yields a candidate.
                Evaluation.GameBoard = GameBoard;

                List<SimpleRulesNode> moves = GetChildrenNodes(new SimpleRulesNode(GameBoard.GetGameBoardAsCharArray(), label, new LOA.Move()));

                foreach (SimpleRulesNode myMove in moves)
                {
                    // Scored for label. On ties the first move generated is kept.
                    double currentScore = Evaluation.ScoreThisBoard(myMove.piecePlacement, label, myMove.move);
                    if (currentScore > bestScore)
                    {
                        bestMove = myMove;
                        bestScore = currentScore;
                    }
                }

                moveToMake = bestMove;
                move = "best score move";
            }


            System.Console.WriteLine(move);

            return moveToMake;
        }


        /********** Block a move with which the opponent would win **********/
        private SimpleRulesNode EliminateThreats(List<SimpleRulesNode> PossibleMoves, char label)
        {
            char oppLabel;

            if (label == 'W')
                oppLabel = 'B';
            else
                oppLabel = 'W';

            SimpleRulesNode oppRootNode = new SimpleRulesNode(GameBoard.GetGameBoardAsCharArray(), oppLabel, new LOA.Move());
            // Only the first opponent winning move found is checked. The answer is the first of
            // our moves that makes that particular move unreachable.
            SimpleRulesNode oppWinningNode = FindWinningMove(GetChildrenNodes(oppRootNode), oppLabel);

            if (oppWinningNode != null)
            {
                foreach (SimpleRulesNode myMove in PossibleMoves)
                {
                    if (DoesBlockMove(myMove, oppWinningNode))
                        return myMove;
                }
            }

            return null;
        }


        /********** Remove all moves that result in a capture **********/
        private List<SimpleRulesNode> RemoveCaptureMoves(List<SimpleRulesNode> PossibleMoves, char label)
        {
            List<SimpleRulesNode> tempPossibleMoves = new List<SimpleRulesNode>();

            foreach (SimpleRulesNode n in PossibleMoves)
            {
                // Capture is judged against the current board, not the position after the move.
                if (GameBoard.MoveIsCapture(n.move, GameBoard.GetGameBoardAsCharArray()))
                    tempPossibleMoves.Add(n);
            }
            foreach (SimpleRulesNode n in tempPossibleMoves)
            {
                PossibleMoves.Remove(n);
            }
            return PossibleMoves;
        }


        /********** RULE #2: Remove all moves that result in my own loss **********/
        private List<SimpleRulesNode> RemoveLosingMoves(List<SimpleRulesNode> PossibleMoves, char label)
        {
            XnaColor loser;

            if (label == 'W')
                loser = XnaColor.Black;
            else
                loser = XnaColor.White;

            List<SimpleRulesNode> tempPossibleMoves = new List<SimpleRulesNode>();

            foreach (SimpleRulesNode n in PossibleMoves)
            {
                // Drops moves after which CheckForVictory reports the opponent as the winner.
                if (GameBoard.CheckForVictory(n.piecePlacement) == loser)
                {
                    tempPossibleMoves.Add(n);
                }
            }
            foreach (SimpleRulesNode n in tempPossibleMoves)
            {
                PossibleMoves.Remove(n);
            }
            return PossibleMoves;
        }


        /********** RULE #3: Don't move center pieces **********/
        private List<SimpleRulesNode> RemoveCentralPieces(List<SimpleRulesNode> PossibleMoves)
        {
            List<SimpleRulesNode> tempPossibleMoves = new List<SimpleRulesNode>();

            /* This is checking a 4x4 center board in a 8x8 LoA board */
            foreach (SimpleRulesNode n in PossibleMoves)
            {
                // With GridSize 8 the starting square must lie in rows and columns 2 to 5.
                if ((n.move.startingPosition.X >= LOA.Globals.GridSize / 2 - LOA.Globals.GridSize / 4
                     && n.move.startingPosition.X <= LOA.Globals.GridSize / 2 + 1
                     && n.move.startingPosition.Y >= LOA.Globals.GridSize / 2 - LOA.Globals.GridSize / 4
                     && n.move.startingPosition.Y <= LOA.Globals.GridSize / 2 + 1))
                {
                    tempPossibleMoves.Add(n);
                }
            }
            foreach (SimpleRulesNode n in tempPossibleMoves)
            {
                PossibleMoves.Remove(n);
            }
            return PossibleMoves;
        }


        /********** Return the the first node that wins **********/
        private SimpleRulesNode FindWinningMove(List<SimpleRulesNode> PossibleMoves, char label)
        {
            SimpleRulesNode winningNode = null;
            XnaColor winner = GetColor(label);

            foreach (SimpleRulesNode possibleMove in PossibleMoves)
            {
                if (GameBoard.CheckForVictory(possibleMove.piecePlacement) == winner)
                {
                    winningNode = possibleMove;
                    break;
                }
            }
            return winningNode;
        }


        /********** Rhe heart of many rules - Center 4 squares **********/
        private List<SimpleRulesNode> FindMovesToCenter2x2(List<SimpleRulesNode> PossibleMoves)
        {
            List<SimpleRulesNode> CenterTile = new List<SimpleRulesNode>();

            foreach (SimpleRulesNode possibleMove in PossibleMoves)
            {
                /* contributes to center squre */
                if ((possibleMove.move.endingPosition.X >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) + 1 && possibleMove.move.endingPosition.X <= LOA.Globals.GridSize / 2 && possibleMove.move.endingPosition.Y >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) + 1 && possibleMove.move.endingPosition.Y <= LOA.Globals.GridSize / 2)
                    /* does not start in the center square already */
                    && !(possibleMove.move.startingPosition.X >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) + 1 && possibleMove.move.startingPosition.X <= LOA.Globals.GridSize / 2 && possibleMove.move.startingPosition.Y >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) + 1 && possibleMove.move.startingPosition.Y <= LOA.Globals.GridSize / 2))
                {
                    CenterTile.Add(possibleMove);
                }
            }
            return CenterTile;
        }


        /********** Get central 4x4 squares **********/
        private List<SimpleRulesNode> FindMovesToCenter4x4(List<SimpleRulesNode> PossibleMoves)
        {
            List<SimpleRulesNode> CentralishTile = new List<SimpleRulesNode>();

            foreach (SimpleRulesNode possibleMove in PossibleMoves)
            {
                /* contributes to center squre */
                if ((possibleMove.move.endingPosition.X >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) && possibleMove.move.endingPosition.X <= LOA.Globals.GridSize / 2 + (LOA.Globals.GridSize / 4) - 1 && possibleMove.move.endingPosition.Y >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) && possibleMove.move.endingPosition.Y <= LOA.Globals.GridSize / 2 + LOA.Globals.GridSize / 4 - 1)
                    /* does not start in the center square already */
                    && !(possibleMove.move.startingPosition.X >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) && possibleMove.move.startingPosition.X <= LOA.Globals.GridSize / 2 + (LOA.Globals.GridSize / 4) - 1 && possibleMove.move.startingPosition.Y >= LOA.Globals.GridSize / 2 - (LOA.Globals.GridSize / 4) && possibleMove.move.startingPosition.Y <= LOA.Globals.GridSize / 2 + (LOA.Globals.GridSize / 4) - 1))
                {
                    CentralishTile.Add(possibleMove);
                }
            }
            return CentralishTile;
        }


        /********** Returns all moves that lower the piece count quads score **********/
        private List<SimpleRulesNode> FindConnectingMoves(List<SimpleRulesNode> PossibleMoves, char label)
        {
            List<SimpleRulesNode> CloseRangeMoves = new List<SimpleRulesNode>();

            /* I can only compare piece counts in the function 'ScoreLookupTable' when going through
             * a board with the other things I'm checking for the look-up table
             * - think complexity */

            Evaluation.GameBoard = GameBoard;
            double currentQuadsScore = Evaluation.PureQuadsScore(GameBoard.GetGameBoardAsCharArray(), label);

            /* foreach on all possible moves then apply rules */
            foreach (SimpleRulesNode move in PossibleMoves)
            {
                /* since our AI can't see into the future, we keep every move
                 * that lowers the quads score, ie: brings the pieces closer together */
                if (Evaluation.PureQuadsScore(move.piecePlacement, label) < currentQuadsScore)
                {
                    CloseRangeMoves.Add(move);
                }
            }
            return CloseRangeMoves;
        }


        /********** Returns all moves that act as a counter force to an opponent move that contributes to the piece count quads score **********/
        private List<SimpleRulesNode> FindBlockingMoves(List<SimpleRulesNode> PossibleMoves, char label)
        {
            List<SimpleRulesNode> BlockingMoves = new List<SimpleRulesNode>();
            char enemyLabel;

            if (label == 'W')
                enemyLabel = 'B';
            else
                enemyLabel = 'W';

            Evaluation.GameBoard = GameBoard;
            SimpleRulesNode oppRootNode = new SimpleRulesNode(GameBoard.GetGameBoardAsCharArray(), enemyLabel, new LOA.Move());

            // Candidate opponent moves are generated as if the opponent were to move now on the
            // live board.
            foreach (SimpleRulesNode opponentMove in FindConnectingMoves(GetChildrenNodes(oppRootNode), enemyLabel))
            {
                /* used for a number of comparisons down the line */
                char[,] tempLabelArray = GameBoard.GetGameBoardAsCharArray();
                tempLabelArray[opponentMove.move.startingPosition.Y, opponentMove.move.startingPosition.X] = ' ';
                tempLabelArray[opponentMove.move.endingPosition.Y, opponentMove.move.endingPosition.X] = enemyLabel;

                /* Get the quads score before we move */                
                double beforeScore = Evaluation.PureQuadsScore(GameBoard.GetGameBoardAsCharArray(), enemyLabel);

                /* Get the quads score after we move one piece */                
                double afterScore = Evaluation.PureQuadsScore(tempLabelArray, enemyLabel);

                /* make sure we only block moves that contribute to pieceCountQuadsScore */
                if (beforeScore > afterScore)
                {
                    /* if this possible move does block the opponent move, add it to the list of blocking moves */
                    foreach (SimpleRulesNode possibleMove in PossibleMoves)
                    {
                        // A move that blocks several opponent moves is added once for each, so the
                        // list can hold duplicates.
                        if (DoesBlockMove(possibleMove, opponentMove))
                            BlockingMoves.Add(possibleMove);
                    }
                }
            }

            return BlockingMoves;
        }


        /// <summary>
        /// Returns the last move in list order that makes label's largest group bigger than it is
        /// now, not the move with the largest gain. Returns null if none does.
        /// </summary>
        private SimpleRulesNode IncreaseBiggestGroup(List<SimpleRulesNode> PossibleMoves, char label)
        {
            SimpleRulesNode large = null;

            Statistics rs = new Statistics(GameBoard);
            rs.Initialize(GameBoard.GetGameBoardAsCharArray());

            int size;

            if (label == 'W')
                size = rs.LargestWhiteCollection;
            else
                size = rs.LargestBlackCollection;

            foreach (SimpleRulesNode possibleMove in PossibleMoves)
            {
                Statistics moveRs = new Statistics(GameBoard);
                moveRs.Initialize(possibleMove.piecePlacement);

                int moveSize;

                if (label == 'W')
                    moveSize = moveRs.LargestWhiteCollection;
                else
                    moveSize = moveRs.LargestBlackCollection;

                if (moveSize > size)
                    large = possibleMove;
            }

            return large;
        }


        /* OK, I will say that a move blocks another move if applying it first would result in the second possible move being taken off the list */
        private bool DoesBlockMove(SimpleRulesNode myMove, SimpleRulesNode opponentMove)
        {
            bool result = true;

            /* Do our possible move first to our new placement than get the moves that 
             * opponentMove makes on top of our new piece placement */

            char[,] tempLabelArray = GameBoard.GetGameBoardAsCharArray();
            char label;

            // A child node carries the side to move next, so flipping it recovers the side that
            // made myMove.
            if (myMove.label == 'W')
                label = 'B';
            else
                label = 'W';

            tempLabelArray[myMove.move.startingPosition.Y, myMove.move.startingPosition.X] = ' ';
            tempLabelArray[myMove.move.endingPosition.Y, myMove.move.endingPosition.X] = label;

            // Regenerates the opponent piece's moves from its start square on the board after
            // myMove. The move counts as blocked when its target square is missing from that list.
            List<Tile> PossibleMoves = GameBoard.GetPossibleMoves(opponentMove.move.startingPosition.Y, opponentMove.move.startingPosition.X, tempLabelArray);

            foreach (Tile t in PossibleMoves)
            {
                /* check to see if the opponent move I'm comparing against is present in this list */
                if (t.Me.X / LOA.Globals.TileSize == opponentMove.move.endingPosition.X && t.Me.Y / LOA.Globals.TileSize == opponentMove.move.endingPosition.Y)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }


        /********** Rules to stop from early center capturing **********/

        /* Get moves that capture a central piece early in the game and make that move to stop other players from gaining a center peice
         * advantage and therefore also preventing that player from achieving pieceCountQuads score.
         * Just seems to work best in practice */
        private SimpleRulesNode CaptureCentralPieces(List<SimpleRulesNode> PossibleMoves, char label)
        {
            SimpleRulesNode capture = null;

            // Returns the first capture that lands in the central 4x4, rows and columns 2 to 5
            // when GridSize is 8.
            foreach (SimpleRulesNode possibleMove in PossibleMoves)
            {
                /* is a capture move and will move to a central 16 square */
                if (GameBoard.MoveIsCapture(possibleMove.move, GameBoard.GetGameBoardAsCharArray())
                    && possibleMove.move.endingPosition.X >= LOA.Globals.GridSize / 2 - LOA.Globals.GridSize / 4
                    && possibleMove.move.endingPosition.X <= LOA.Globals.GridSize / 2 + (LOA.Globals.GridSize / 4) - 1
                    && possibleMove.move.endingPosition.Y >= LOA.Globals.GridSize / 2 - LOA.Globals.GridSize / 4
                    && possibleMove.move.endingPosition.Y <= LOA.Globals.GridSize / 2 + (LOA.Globals.GridSize / 4) - 1)
                {
                    capture = possibleMove;
                    break;
                }
            }

            return capture;
        }


        /********** Our best friend in the code **********/
        private List<SimpleRulesNode> GetChildrenNodes(SimpleRulesNode n)
        {
            List<SimpleRulesNode> nodes = new List<SimpleRulesNode>();

            /* I could iterate over the array of anything I haven't won yet, that would be less complex , but... */
            for (int i = 0; i < LOA.Globals.GridSize; i++)
            {
                for (int j = 0; j < LOA.Globals.GridSize; j++)
                {
                    // n.label is the side to move. Each child gets the other side, and the parent
                    // array is cloned, so it stays unchanged.
                    if (n.piecePlacement[i, j] == n.label)
                    {
                        /* get all possible moves for specific letter in piecePlacement array */
                        List<LOA.Tile> possibleMoves = GameBoard.GetPossibleMoves(i, j, n.piecePlacement);

                        foreach (LOA.Tile t in possibleMoves)
                        {
                            /* create a temporary array that I can use to recreate the entire piecePlacement array with the moved piece */
                            char[,] tempLabelArray = (char[,])n.piecePlacement.Clone();
                            tempLabelArray[i, j] = ' ';
                            tempLabelArray[t.Me.Y / LOA.Globals.TileSize, t.Me.X / LOA.Globals.TileSize] = n.label;

                            /* get only the startingPosition and endingPosition parameters for the Move Struct that will be used in every new SimpleRulesNode
                             * throwing away move List<Tile>  */
                            LOA.Move tempMove = new LOA.Move(new Microsoft.Xna.Framework.Point(j, i), new Microsoft.Xna.Framework.Point(t.Me.X / LOA.Globals.TileSize, t.Me.Y / LOA.Globals.TileSize));

                            /* switch to other player */
                            char otherLabel;

                            if (n.label == 'W')
                                otherLabel = 'B';
                            else
                                otherLabel = 'W';

                            /* add a child node to our list of all possible child nodes from the root node passed into this function */
                            nodes.Add(new SimpleRulesNode(tempLabelArray, otherLabel, tempMove));
                        }
                    }
                }
            }
            return nodes;
        }
    }
}
