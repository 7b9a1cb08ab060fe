using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ArtificialIntelligence;
using LOA;
using LOA.ArtificialIntelligence;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// The computer player: each engine answers through the board as a game runs it (Game1 updates the
    /// board, the board starts the AI thread and plays its move, Game1 passes the turn), checked with the
    /// board's own rules. Moves are written "rcrc": row and column from, row and column to.
    /// </summary>
    [Collection("Game")]
    public class AITests : IDisposable
    {
        readonly GameDriver driver;
        readonly Action restore;

        /// <summary>
        /// Leaves any game first, then saves Globals and the guide's answer before replacing the
        /// answer, so the saved state is the menu's and Dispose puts the first answer back.
        /// </summary>
        public AITests(GameDriver driver)
        {
            this.driver = driver;
            driver.ToMainMenu();
            restore = driver.Invoke(SaveGlobals);
            // The winner's achievements show a box: the player answers Ok.
            driver.Invoke(() => Guide.AnswerMessageBox = (title, text, buttons) => 0);
        }

        /// <summary>
        /// The game screen is left before Globals are put back, because leaving stops the board's
        /// AI (LeavingTheGameDropsTheRunningSearch checks this). No search of this test then runs
        /// on the restored state.
        /// </summary>
        public void Dispose()
        {
            driver.ToMainMenu();
            driver.Invoke(restore);
        }

        #region Jobs

        // Hard and Impossible think 7 s and 5 s a move: a whole game of theirs on 4x4 took 28 s and 16 s,
        // so their opening and mid-game answers are checked below instead.
        [Theory]
        [InlineData(Globals.AIDifficulty.Easy)]
        [InlineData(Globals.AIDifficulty.Medium)]
        public void ComputerAgainstComputerPlaysAWholeGameToItsEnd(Globals.AIDifficulty difficulty)
        {
            // Both sides are the computer on 4x4, the smallest board, so a game ends well within
            // the move cap.
            Board board = NewBoard(difficulty, Globals.GridType.FourByFour, true, true);
            Go(board, 'B');

            char mover = 'B';
            char[,] before = Cells(board);
            // More than 40 moves fails as "no end"; each move may take up to 30 s.
            for (int moves = 0; ; moves++)
            {
                Assert.True(moves < 40, "no end");
                char[,] after = Answer(board, before, 30000);
                // The sides alternate from Black, since Go starts Black and every move hands the
                // turn over.
                AssertLegal(board, before, after, mover);
                // The game is over as soon as a move joins a side, and the winner must then be
                // set.
                if (driver.Invoke(() => Globals.gameState == Globals.GameState.GameOver))
                    break;
                mover = Other(mover);
                // The next move is judged against the position this one left.
                before = after;
            }
            Assert.NotNull(driver.Invoke(() => Game1.winner));
        }

        [Theory]
        [InlineData(Globals.AIDifficulty.Hard)]
        [InlineData(Globals.AIDifficulty.Impossible)]
        public void ComputerAnswersTheOpeningThePlayersReplyAndAMidGamePositionWithLegalMoves(Globals.AIDifficulty difficulty)
        {
            // Only Black is the computer; White's replies are played straight on the board by the
            // test.
            Board board = NewBoard(difficulty, Globals.GridType.EightByEight, true, false);
            Go(board, 'B');
            AssertAnswer(board, Cells(board), 'B');
            // The search goes on in the tree of its last move.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.CurrentPlayer.Color == Color.White && !board.IsAiThinking())));
            // A fixed seed makes the player's reply and the 16-move mid-game position the same on
            // every run.
            Random random = new Random(6);
            driver.Invoke(() => board.MovePieceCheckCapture(RandomMove(board, 'W', random)));
            AssertAnswer(board, Cells(board), 'B');

            // A fresh board for the mid-game. Its 16 random moves alternate Black, White, ..., so
            // Black is to move after them, and none ends the game because RandomMove leaves out
            // moves that join a side.
            board = NewBoard(difficulty, Globals.GridType.EightByEight, true, false);
            driver.Invoke(() =>
            {
                for (int i = 0; i < 16; i++)
                    board.MovePieceCheckCapture(RandomMove(board, i % 2 == 0 ? 'B' : 'W', random));
                board.PlayerMadeMove = false;
            });
            Go(board, 'B');
            AssertAnswer(board, Cells(board), 'B');
        }

        [Fact]
        public void HintShowsTheComputersLegalMoveForThePlayerWhoPlaysIt()
        {
            // You play White against Medium (hints are offered against Easy and Medium), which opens.
            Board board = NewBoard(Globals.AIDifficulty.Medium, Globals.GridType.EightByEight, true, false);
            Go(board, 'B');
            char[,] before = AssertAnswer(board, Cells(board), 'B');
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.CurrentPlayer.Color == Color.White && !board.IsAiThinking())));

            // The hint button, in screen pixels.
            driver.Click(1075, 511);
            List<Point> shown = null;
            // The shown squares are tiles marked IsMoveLocation among White's legal targets from
            // the position White faces. Distinct drops a tile reached by two pieces, and the wait
            // is up to 15 s for the engine.
            Assert.True(driver.WaitFor(() => (shown = driver.Invoke(() => LegalMoves(board, before, 'W').Select(m => m.Value).Distinct()
                .Where(t => t.IsMoveLocation).Select(t => t.Me.Center).ToList())).Count > 0, 15000), "no legal square shown");
            Assert.Single(shown);

            // Me.Center is in board pixels and the board is drawn at (131, 75), so this clicks the
            // middle of the shown square.
            driver.Click(131 + shown[0].X, 75 + shown[0].Y);
            // The click plays White's move as the player would, and the move must be legal for
            // White from before.
            char[,] after = Answer(board, before, 5000);
            AssertLegal(board, before, after, 'W');
        }

        #endregion

        #region What the engines rest on

        [Fact]
        public void QuadsScoreCountsOneConnectedGroupAsWonAndEndsTheGame()
        {
            driver.Invoke(() =>
            {
                // The evaluation reads Globals.GridSize, so it must match the 8x8 arrays.
                Globals.GridSize = 8;
                char[,] won = Cells("........",
                                    "..WW..B.",
                                    "...W....",
                                    "..WW....",
                                    ".B..W...",
                                    "....B...",
                                    "........",
                                    "........");
                bool gameOver = false;
                // A score of 1000000 or more means a won position for the side asked about.
                Assert.True(Evaluation.QuadsScore(won, 'W', ref gameOver) >= 1000000);
                Assert.True(gameOver);
                // gameOver is passed by ref and must be reset between calls. It is set whenever
                // some side is joined: asked for Black, the score stays below a win but gameOver
                // is still true.
                gameOver = false;
                Assert.True(Evaluation.QuadsScore(won, 'B', ref gameOver) < 1000000);
                Assert.True(gameOver);
                // With no lookup table, ScoreThisBoard is above 800 only for the joined side.
                Assert.True(Evaluation.ScoreThisBoard(won, 'W', null) > 800);
                Assert.True(Evaluation.ScoreThisBoard(won, 'B', null) <= 800);

                // The white piece at row 4, column 4 touches the group only diagonally through row
                // 3, column 3. Moved to row 5, column 5 it stands alone, so White has two groups
                // and nobody has won.
                won[4, 4] = ' ';
                won[5, 5] = 'W';
                gameOver = false;
                Assert.True(Evaluation.QuadsScore(won, 'W', ref gameOver) < 1000000);
                Assert.False(gameOver);
            });
        }

        // ZobristKeys.cs:95 left the taken piece in the key, which then no longer matched the position.
        [Fact]
        public void ZobristKeyAfterACaptureIsTheKeyOfThePositionAfterIt()
        {
            driver.Invoke(() =>
            {
                Globals.GridSize = 8;
                // The key table is built for the current GridSize, so the size is set first.
                ZobristKey.Initialize();
                foreach (char side in "WB")
                {
                    string empty = "........";
                    // Row 0 holds the side at column 0 and the other side at column 2. With two
                    // pieces on the row, the side's piece moves two squares and lands on the
                    // other's.
                    char[,] before = Cells(side + "." + Other(side) + ".....", empty, empty, empty, empty, empty, empty, empty);
                    char[,] after = Cells(".." + side + ".....", empty, empty, empty, empty, empty, empty, empty);
                    // Point is (column, row); the final true marks the move as a capture.
                    long key = ZobristKey.MakeMove(ZobristKey.GenerateKey(before, side), new Move(new Point(0, 0), new Point(2, 0)), side, true);
                    // The side to move is part of the key, so the expected key is generated afresh
                    // for the position after the move with the other side to move.
                    Assert.Equal(ZobristKey.GenerateKey(after, Other(side)), key);
                }
            });
        }

        // SimpleRules.cs:565 compared pixels with squares: every move "blocked" the threat, so Easy played
        // its first move, B (0,0) to (1,1), and White won with (3,2) to (1,0).
        [Fact]
        public void EasyBlocksTheOnlyMoveWithWhichThePlayerWouldWin()
        {
            Board board = NewBoard(Globals.AIDifficulty.Easy, Globals.GridType.FourByFour, true, false,
                "BWW.",
                "B..B",
                "W..B",
                "..W.");
            char[,] before = Cells(board);
            // Before Black moves, White has exactly one winning move.
            Assert.Single(driver.Invoke(() => WinningMoves(board, before, 'W')));
            Go(board, 'B');

            char[,] after = AssertAnswer(board, before, 'B');
            // Black's answer must leave White none.
            Assert.Empty(driver.Invoke(() => WinningMoves(board, after, 'W')));
        }

        // SimpleRules.cs:95 listed the centre moves before the losing ones were taken out: Easy took White's
        // last loose piece, B (3,1) to (3,3), and so joined White's pieces for it.
        [Fact]
        public void EasyDoesNotTakeTheCentrePieceWhoseLossJoinsThePlayersPieces()
        {
            Board board = NewBoard(Globals.AIDifficulty.Easy, Globals.GridType.EightByEight, true, false,
                "B......B", "........", "........", ".B.W....", "........", "........", "......W.", "......WW");
            driver.Invoke(() => Field<Statistics>(board, "statistics").NumberBlackTurns = 10); // past the opening's rule
            Go(board, 'B');

            char[,] after = AssertAnswer(board, Cells(board), 'B');
            // Neither side may be joined after Black's answer.
            Assert.Null(driver.Invoke(() => board.CheckForVictory(after)));
        }

        // The tree of the search before the undo holds no child for the position after it; and there
        // random play-outs reach a side that cannot move, which the search must get through. Impossible
        // (MCTS_Solver) would otherwise search again from the root before the undo and play its move there:
        // B (0,2) takes (1,1), which is not on its lines any more.
        [Theory]
        [InlineData(Globals.AIDifficulty.Hard, "W.B./B..B/W.W./.BW.", "3223", "3202")]
        // W . B .      W . W .
        // B . . B      B . . B
        // W . W .  ->  W . W .
        // . B W .      . B . .
        [InlineData(Globals.AIDifficulty.Impossible, ".WB./...W/..B./B.BW", "0110", "0111")]
        // . W B .      . . B .
        // . . . W      . W . W
        // . . B .  ->  . . B .
        // B . B W      B . B W
        public void TreeSearchAnswersLegallyAfterAnUndoNearTheEnd(Globals.AIDifficulty difficulty, string position, string first, string second)
        {
            // On 4x4, White (the player) is to move against a Black engine.
            Board board = NewBoard(difficulty, Globals.GridType.FourByFour, true, false, position.Split('/'));
            Go(board, 'W');
            char[,] start = Cells(board);

            // The first move is played straight on the board, and Black then answers it.
            driver.Invoke(() => board.MovePieceCheckCapture(Move(board, first)));
            AssertAnswer(board, Cells(board), 'B');
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.CurrentPlayer.Color == Color.White && !board.IsAiThinking())));

            // One Undo takes back both White's move and Black's answer, which brings back the
            // start.
            driver.Invoke(() => board.Undo());
            Assert.Equal(start, Cells(board));
            // A different White move follows, for which the engine's tree holds no child.
            driver.Invoke(() => board.MovePieceCheckCapture(Move(board, second)));
            AssertAnswer(board, Cells(board), 'B');
        }

        // Black plays (1,3) to (1,2), after which White's only move, (2,0) to (1,1), joins its pieces. MCTS.cs:156
        // gave the same result to every node above a play-out, and playOut (in both searches) gave it for the side
        // to move at its end.
        [Fact]
        public void TreeSearchesCreditAPlayOutToEachSideAsItWentForIt()
        {
            Board board = NewBoard(Globals.AIDifficulty.Hard, Globals.GridType.FourByFour, true, false,
                "WB..", "...B", "W.W.", ".B..");
            driver.Invoke(() =>
            {
                // Both engines are attached to the board before their private methods run. A fresh
                // tree is rooted at the position with Black to move.
                MCTS mcts = new MCTS(board);
                MCTS_Solver solver = new MCTS_Solver(board);
                mcts.UpdateAIGameBoard(board);
                solver.UpdateAIGameBoard(board);
                MCTS_Tree.CreateNewTree(board.GetGameBoardAsCharArray(), 'B');
                MCTSNode root = MCTS_Tree.Root, black = Child(root, "1312");
                // playOut and MCTSBody are private, so they are called by reflection with the node
                // as their one argument.
                Func<object, string, MCTSNode, object> run = (engine, name, node) =>
                    engine.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(engine, new object[] { node });
                Assert.Equal(1, run(mcts, "playOut", black)); // for White, to move there
                Assert.Equal(1, run(solver, "playOut", black));

                // This is White's only reply below Black's move; Child sets the visit counts of
                // both to 5.
                Child(black, "2011");
                // One pass of the search from the root, which must reach the play-out below
                // White's reply and carry its result up.
                run(mcts, "MCTSBody", root);
                Assert.True(black.score < 0, "Black's move");
                Assert.True(root.score > 0, "White's side of the root");
            });
        }

        // Black's one move, (0,2) to (1,2), lets White join up with (1,3) to (2,2): the search proves the
        // position lost. MCTS_Solver.cs:170 negated Int32.MinValue past Int32.MaxValue, and :185 looked for the
        // proof in children made afresh, so the proof never came up to the root.
        [Fact]
        public void ImpossibleProvesAPositionInWhichEachMoveLetsThePlayerWin()
        {
            Board board = NewBoard(Globals.AIDifficulty.Impossible, Globals.GridType.FourByFour, true, false,
                "B.B.", "WW.W", "....", "....");
            Go(board, 'B');
            AssertAnswer(board, Cells(board), 'B');
            // The root's score counts for the side that moved into it (White here, as the test
            // above checks), so a proven loss for Black shows as Int32.MaxValue.
            Assert.Equal(Int32.MaxValue, driver.Invoke(() => MCTS_Tree.Root.score));
        }

        // Leaving the game screen stops the board's AI: the move of the search it was running is dropped.
        [Fact]
        public void LeavingTheGameDropsTheRunningSearch()
        {
            Board board = NewBoard(Globals.AIDifficulty.Easy, Globals.GridType.EightByEight, true, false);
            Go(board, 'B');
            // Waits until the search is running before leaving.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => board.IsAiThinking())));
            driver.ToMainMenu();

            // AI is a private field of Board.
            AIManager ai = Field<AIManager>(board, "AI");
            // Easy's search ends 2 s after it starts.
            Assert.False(driver.WaitFor(() => driver.Invoke(() => ai.MoveIsReady || ai.Thinking), 3500));
        }

        #endregion

        #region Helpers

        /// <summary>A new board set up as the custom game does (Black first); its pieces put where the rows have them, if given.</summary>
        Board NewBoard(Globals.AIDifficulty difficulty, Globals.GridType size, bool blackIsAI, bool whiteIsAI, params string[] rows)
        {
            // Leaves any game first, so no running board reads the Globals set below.
            driver.ToMainMenu();
            return driver.Invoke(() =>
            {
                Globals.AIdifficulty = difficulty;
                Globals.gridType = size;
                Globals.BoardArrangement = Globals.ArrangementType.QuickPlay;
                Globals.gameType = Globals.GameType.SinglePlayerLocal;
                Globals.tutorialState = Globals.TutorialState.Zero;
                Globals.CheatMode = false;
                Globals.player1.Color = Color.Black;
                Globals.player2.Color = Color.White;
                Globals.player1.IsAI = blackIsAI;
                Globals.player2.IsAI = whiteIsAI;
                Globals.player1.IsCampaigning = false;
                Globals.CurrentPlayer = Globals.player1;
                // The board is built only after the Globals it reads are set: grid, arrangement,
                // players and the side to move.
                Board board = new Board(driver.Game);
                board.Initialize();
                board.LoadContent();
                if (rows.Length > 0) // Black is the first player
                    GameDriver.Arrange(board, Array.ConvertAll(rows, row => row.Replace('B', 'M').Replace('W', 'T')));
                return board;
            });
        }

        /// <summary>The game goes on with this board, the side to move.</summary>
        void Go(Board board, char toMove)
        {
            driver.Invoke(() =>
            {
                Globals.CurrentPlayer = toMove == 'B' ? Globals.player1 : Globals.player2;
                Globals.FirstTime = false;
                // Game1 updates Globals.GameBoard, so from here on this board runs as the game's.
                Globals.GameBoard = board;
                Globals.gameState = Globals.GameState.Playing;
                Screen_Manager.ScreenManager.JumpToScreenByName("GameScreen");
            });
        }

        static T Field<T>(object o, string name)
        {
            // Only fields declared on Board itself are looked at, so o must be a Board.
            return (T)typeof(Board).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>A legal move, checked with the board's rules.</summary>
        static Move Move(Board board, string move)
        {
            // In "rcrc" each coordinate is one digit, so only rows and columns 0 to 9 can be
            // given.
            int[] d = move.Select(c => c - '0').ToArray();
            char[,] cells = board.GetGameBoardAsCharArray();
            // GetPossibleMoves takes row then column, while Point is (column, row). So d[3], d[2]
            // is the target as (column, row).
            Assert.Contains(board.GetPossibleMoves(d[0], d[1], cells), t => Square(t) == new Point(d[3], d[2]));
            return new Move(new Point(d[1], d[0]), new Point(d[3], d[2]));
        }

        /// <summary>A legal move of the side, at random, that does not end the game.</summary>
        static Move RandomMove(Board board, char side, Random random)
        {
            char[,] cells = board.GetGameBoardAsCharArray();
            List<KeyValuePair<Point, Tile>> moves = LegalMoves(board, cells, side)
                .Where(m => board.CheckForVictory(After(cells, m.Key, Square(m.Value))) == null).ToList();
            // With no such move the list is empty: random.Next(0) returns 0 and moves[0] throws
            // ArgumentOutOfRangeException.
            KeyValuePair<Point, Tile> move = moves[random.Next(moves.Count)];
            return new Move(move.Key, Square(move.Value));
        }

        /// <summary>The computer's move from before, legal; returns the position after it.</summary>
        char[,] AssertAnswer(Board board, char[,] before, char mover)
        {
            // 15 s covers one answer of the slowest engines here, which think 7 s (Hard) and 5 s
            // (Impossible).
            char[,] after = Answer(board, before, 15000);
            AssertLegal(board, before, after, mover);
            return after;
        }

        /// <summary>Waits for the position to change from before, and returns it.</summary>
        char[,] Answer(Board board, char[,] before, int milliseconds)
        {
            char[,] after = before;
            // after is set inside the predicate, so the position returned is the one seen when the
            // change was first noticed. Cast<char> compares the 2D arrays cell by cell.
            Assert.True(driver.WaitFor(() => !(after = Cells(board)).Cast<char>().SequenceEqual(before.Cast<char>()), milliseconds), "no move");
            return after;
        }

        /// <summary>One piece of the mover went from before to after as the board's rules let it.</summary>
        void AssertLegal(Board board, char[,] before, char[,] after, char mover)
        {
            List<Point> from = new List<Point>(), to = new List<Point>();
            for (int row = 0; row < before.GetLength(0); row++)
                for (int col = 0; col < before.GetLength(1); col++)
                    if (before[row, col] != after[row, col])
                        (after[row, col] == mover ? to : from).Add(new Point(col, row));
            Assert.Single(from);
            Assert.Single(to);
            // Squares are (column, row), so the array is read [Y, X].
            Assert.Equal(mover, before[from[0].Y, from[0].X]);
            // Legality is judged against the position before the move, on the game thread.
            Assert.Contains(driver.Invoke(() => LegalMoves(board, before, mover)), m => m.Key == from[0] && Square(m.Value) == to[0]);
        }

        static List<KeyValuePair<Point, Tile>> LegalMoves(Board board, char[,] cells, char side)
        {
            // There is one pair per piece and target: Key is the piece's square (column, row),
            // Value is the target tile. A tile reachable by two pieces shows up twice.
            List<KeyValuePair<Point, Tile>> moves = new List<KeyValuePair<Point, Tile>>();
            for (int row = 0; row < cells.GetLength(0); row++)
                for (int col = 0; col < cells.GetLength(1); col++)
                    if (cells[row, col] == side)
                        foreach (Tile tile in board.GetPossibleMoves(row, col, cells))
                            moves.Add(new KeyValuePair<Point, Tile>(new Point(col, row), tile));
            return moves;
        }

        static List<Point> WinningMoves(Board board, char[,] cells, char side)
        {
            // Any side other than 'W' is taken as Black.
            Color color = side == 'W' ? Color.White : Color.Black;
            // Returns the squares moved from, once per winning target.
            return LegalMoves(board, cells, side).Where(m => board.CheckForVictory(After(cells, m.Key, Square(m.Value))) == color)
                .Select(m => m.Key).ToList();
        }

        static char[,] After(char[,] cells, Point from, Point to)
        {
            // Works on a copy, so the caller's array stays as it was; a capture simply overwrites
            // the opponent's piece.
            char[,] after = (char[,])cells.Clone();
            after[to.Y, to.X] = after[from.Y, from.X];
            after[from.Y, from.X] = ' ';
            return after;
        }

        /// <summary>The node's child after the move, put in the tree; both are visited as often as the search's cutoff.</summary>
        static MCTSNode Child(MCTSNode parent, string move)
        {
            int[] d = move.Select(c => c - '0').ToArray();
            char[,] cells = After(parent.piecePlacement, new Point(d[1], d[0]), new Point(d[3], d[2]));
            // The child has the other side to move and is one deeper than its parent.
            MCTSNode child = new MCTSNode(cells, new Move(new Point(d[1], d[0]), new Point(d[3], d[2])), Other(parent.whoToMove),
                new LookupTable(cells), parent, parent.depth + 1);
            parent.AddChild(child);
            // The parent's visit count is overwritten, not added to.
            parent.visitCount = child.visitCount = 5;
            return child;
        }

        char[,] Cells(Board board) { return driver.Invoke(() => board.GetGameBoardAsCharArray()); }

        static char[,] Cells(params string[] rows)
        {
            // The number of rows sets both sides of the square; '.' marks an empty cell, stored as
            // ' '.
            char[,] cells = new char[rows.Length, rows.Length];
            for (int row = 0; row < rows.Length; row++)
                for (int col = 0; col < rows.Length; col++)
                    cells[row, col] = rows[row][col] == '.' ? ' ' : rows[row][col];
            return cells;
        }

        /// <summary>
        /// Divides the tile's pixel position by the tile size, so Globals.TileSize must already be
        /// that of this board's grid.
        /// </summary>
        static Point Square(Tile tile) { return new Point(tile.Me.X / Globals.TileSize, tile.Me.Y / Globals.TileSize); }

        static char Other(char side) { return side == 'B' ? 'W' : 'B'; }

        /// <summary>Saves Globals, both players and the guide's answer; returns what puts them back.</summary>
        static Action SaveGlobals()
        {
            Action restore = GameDriver.SaveGlobals();
            // The guide's answer is saved too, since the constructor replaces it.
            Func<string, string, IList<string>, int?> answer = Guide.AnswerMessageBox;
            return () => { restore(); Guide.AnswerMessageBox = answer; };
        }

        #endregion
    }
}
