/*
 * Runs one of four move engines for the side to move and holds its answer until Board collects it.
 * Board calls UpdateAIGameBoard to fix the board and label, sets Thinking, and runs Think on a
 * background thread. Each frame Board polls MoveIsReady, then takes GetMove and calls Stop. A
 * search counter lets Stop discard a result that arrives after it, and a static lock keeps
 * searches from different managers from running together.
 */
using ArtificialIntelligence;
using Microsoft.Xna.Framework;

namespace LOA.ArtificialIntelligence
{
    /// <summary>
    /// Runs the engine chosen by Globals.AIdifficulty on the board's AI thread
    /// for whoever is to move: the computer, or the player asking for a hint.
    /// </summary>
    public class AIManager
    {
        #region Fields

        Board board;
        /// <summary>
        /// Either 'W' or 'B', fixed by UpdateAIGameBoard from the player to move at that moment.
        /// </summary>
        char label;
        Move bestMove;
        volatile bool moveIsReady;
        volatile bool thinking;
        /// <summary>
        /// Generation counter: Stop bumps it, and a Think that started under an older value throws
        /// its move away.
        /// </summary>
        volatile int search;
        // One search at a time: the tree searches share MCTS_Tree.Root
        static object engineLock = new object();

        SimpleRules simpleRules = new SimpleRules();
        ExpertPlayer expertPlayer = new ExpertPlayer();
        /// <summary>
        /// Both tree engines are created on first use, then reused; each new board reaches them
        /// through UpdateAIGameBoard.
        /// </summary>
        MCTS mcts;
        MCTS_Solver mctsSolver;

        #endregion

        public AIManager(Board board)
        {
            this.board = board;
        }

        public static void Initialize()
        {
            TransitionProbabilities.Initialize();
            ZobristKey.Initialize();
        }

        #region Properties

        public bool Thinking
        {
            get { return thinking; }
            set { thinking = value; }
        }

        public bool MoveIsReady
        {
            // Also requires that the search was run for the current player, so a move found for
            // the other side is not taken.
            get { return moveIsReady && label == GetLabel(Globals.CurrentPlayer.Color); }
        }

        #endregion

        public void UpdateAIGameBoard(Board board)
        {
            this.board = board;
            label = GetLabel(Globals.CurrentPlayer.Color);
            // Clears any earlier answer so the new search starts as not ready.
            moveIsReady = false;
        }

        // Body of the board's AI thread
        public void Think()
        {
            // Read before waiting on engineLock, so a Stop during the wait or during the search
            // also invalidates this run.
            int thisSearch = search;
            Move move;

            lock (engineLock)
            {
                switch (Globals.AIdifficulty)
                {
                    case Globals.AIDifficulty.Easy:
                        simpleRules.UpdateAIGameBoard(board);
                        move = simpleRules.TellMeOhMagicEightBall(label);
                        break;
                    case Globals.AIDifficulty.Medium:
                        expertPlayer.UpdateAIGameBoard(board);
                        move = expertPlayer.TellMeOhMagicEightBall(label);
                        break;
                    case Globals.AIDifficulty.Hard:
                        if (mcts == null)
                            mcts = new MCTS(board);
                        mcts.UpdateAIGameBoard(board);
                        move = mcts.TellMeOhMagicEightBall(label);
                        break;
                    default:
                        if (mctsSolver == null)
                            mctsSolver = new MCTS_Solver(board);
                        mctsSolver.UpdateAIGameBoard(board);
                        move = mctsSolver.TellMeOhMagicEightBall(label);
                        break;
                }
            }

            // Uses the same lock as Stop, so a Stop cannot fall between the check and publishing
            // the move. Example: search is 3 when Think starts, Stop makes it 4, and the move is
            // dropped.
            lock (this)
            {
                if (thisSearch != search)
                    return;
                bestMove = move;
                moveIsReady = true;
                thinking = false;
            }
        }

        // A search still running is left to finish and its move is dropped
        public void Stop()
        {
            lock (this)
            {
                search++;
                moveIsReady = false;
                thinking = false;
            }
        }

        public void SetBestMove(Vector2 from, Vector2 to)
        {
            // The int casts truncate Vector2 coordinates to whole squares.
            bestMove = new Move(new Point((int)from.X, (int)from.Y), new Point((int)to.X, (int)to.Y));
        }

        public Move GetMove()
        {
            return bestMove;
        }

        static char GetLabel(Color color)
        {
            // Any colour other than White maps to 'B'.
            return color == Color.White ? 'W' : 'B';
        }
    }
}
