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
    /// board's own rules. Positions are drawn with Black on the left and right edges at the start (the
    /// game may deal them turned a quarter, then the moves are turned with them); moves are "rcrc", row
    /// and column from and to.
    /// </summary>
    [Collection("Game")]
    public class AITests : IDisposable
    {
        readonly GameDriver driver;
        readonly Action restore;
        bool turned;

        public AITests(GameDriver driver)
        {
            this.driver = driver;
            driver.ToMainMenu();
            restore = driver.Invoke(SaveGlobals);
            // The winner's achievements show a box: the player answers Ok.
            driver.Invoke(() => Guide.AnswerMessageBox = (title, text, buttons) => 0);
        }

        public void Dispose()
        {
            driver.ToMainMenu();
            driver.Invoke(restore);
        }

        #region Jobs

        // Hard and Impossible think 7 s and 5 s a move, so a whole game of theirs takes 15-30 s even on 4x4:
        // their opening and mid-game answers are checked below.
        [Theory]
        [InlineData(Globals.AIDifficulty.Easy)]
        [InlineData(Globals.AIDifficulty.Medium)]
        public void ComputerAgainstComputerPlaysAWholeGameToItsEnd(Globals.AIDifficulty difficulty)
        {
            Board board = NewBoard(difficulty, Globals.GridType.FourByFour, true, true);
            Go(board, 'B');

            char mover = 'B';
            char[,] before = Cells(board);
            for (int moves = 0; ; moves++)
            {
                Assert.True(moves < 40, "no end");
                char[,] after = Answer(board, before, 30000);
                AssertLegal(board, before, after, mover);
                if (driver.Invoke(() => Globals.gameState == Globals.GameState.GameOver))
                    break;
                mover = Other(mover);
                before = after;
            }
            Assert.NotNull(driver.Invoke(() => Game1.winner));
        }

        [Theory]
        [InlineData(Globals.AIDifficulty.Hard)]
        [InlineData(Globals.AIDifficulty.Impossible)]
        public void ComputerAnswersTheOpeningAndAMidGamePositionWithALegalMove(Globals.AIDifficulty difficulty)
        {
            Board board = NewBoard(difficulty, Globals.GridType.EightByEight, true, false);
            Go(board, 'B');
            char[,] before = Cells(board);
            AssertLegal(board, before, Answer(board, before, 15000), 'B');

            board = NewBoard(difficulty, Globals.GridType.EightByEight, true, false);
            driver.Invoke(() => PlayAtRandom(board, 16, new Random(6)));
            Go(board, 'B');
            before = Cells(board);
            Console.Error.WriteLine("POS " + string.Join("/", Enumerable.Range(0, 8).Select(r => new string(Enumerable.Range(0, 8).Select(c => before[r, c] == ' ' ? '.' : before[r, c]).ToArray()))));
            AssertLegal(board, before, Answer(board, before, 15000), 'B');
        }

        [Fact]
        public void HintShowsTheComputersLegalMoveForThePlayerWhoPlaysIt()
        {
            // You play White against Medium (hints are offered against Easy and Medium), which opens.
            Board board = NewBoard(Globals.AIDifficulty.Medium, Globals.GridType.EightByEight, true, false);
            Go(board, 'B');
            char[,] before = Cells(board);
            before = Answer(board, before, 15000);
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.CurrentPlayer.Color == Color.White && !board.IsAiThinking())));

            driver.Click(1075, 511);
            List<Point> shown = null;
            Assert.True(driver.WaitFor(() => (shown = driver.Invoke(() => LegalMoves(board, before, 'W').Select(m => m.Value).Distinct()
                .Where(t => t.IsMoveLocation).Select(t => t.Me.Center).ToList())).Count > 0, 15000), "no legal square shown");
            Assert.Single(shown);

            driver.Click(131 + shown[0].X, 75 + shown[0].Y);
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
                Assert.True(Evaluation.QuadsScore(won, 'W', ref gameOver) >= 1000000);
                Assert.True(gameOver);
                gameOver = false;
                Assert.True(Evaluation.QuadsScore(won, 'B', ref gameOver) < 1000000);
                Assert.True(gameOver);
                Assert.True(Evaluation.ScoreThisBoard(won, 'W', null) > 800);
                Assert.True(Evaluation.ScoreThisBoard(won, 'B', null) <= 800);

                won[4, 4] = ' ';
                won[5, 5] = 'W';
                gameOver = false;
                Assert.True(Evaluation.QuadsScore(won, 'W', ref gameOver) < 1000000);
                Assert.False(gameOver);
            });
        }

        // SimpleRules.cs:565 compared pixels with squares: every move "blocked" the threat, so Easy played
        // its first move, B (0,0) to (1,1), and White won with (3,2) to (1,0).
        [Fact]
        public void EasyBlocksTheOnlyMoveWithWhichThePlayerWouldWin()
        {
            Board board = NewBoard(Globals.AIDifficulty.Easy, Globals.GridType.FourByFour, true, false,
                "2000", "3120");
            // B W W .
            // B . . B
            // W . . B
            // . . W .
            char[,] before = Cells(board);
            Assert.Single(driver.Invoke(() => WinningMoves(board, before, 'W')));
            Go(board, 'B');

            char[,] after = Answer(board, before, 15000);
            AssertLegal(board, before, after, 'B');
            Assert.Empty(driver.Invoke(() => WinningMoves(board, after, 'W')));
        }

        // The tree of the search before the undo holds no child for the position after it; and there
        // random play-outs reach a side that cannot move, which the search must get through.
        [Theory]
        [InlineData(Globals.AIDifficulty.Hard)]
        [InlineData(Globals.AIDifficulty.Impossible)]
        public void TreeSearchAnswersLegallyAfterAnUndoNearTheEnd(Globals.AIDifficulty difficulty)
        {
            Board board = NewBoard(difficulty, Globals.GridType.FourByFour, true, false,
                "2321", "0222", "2011", "0100", "1102", "3120", "2131");
            // W . B .
            // B . . B
            // W . W .
            // . B W .
            Go(board, 'W');
            char[,] start = Cells(board);

            driver.Invoke(() => board.MovePieceCheckCapture(Move(board, "3223")));
            char[,] before = Cells(board);
            AssertLegal(board, before, Answer(board, before, 15000), 'B');
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.CurrentPlayer.Color == Color.White && !board.IsAiThinking())));

            driver.Invoke(() => board.Undo());
            Assert.Equal(start, Cells(board));
            driver.Invoke(() => board.MovePieceCheckCapture(Move(board, "3202")));
            // W . W .
            // B . . B
            // W . W .
            // . B . .
            before = Cells(board);
            AssertLegal(board, before, Answer(board, before, 15000), 'B');
        }

        // Leaving the game screen stops the board's AI: the move of the search it was running is dropped.
        [Fact]
        public void LeavingTheGameDropsTheRunningSearch()
        {
            Board board = NewBoard(Globals.AIDifficulty.Easy, Globals.GridType.EightByEight, true, false);
            Go(board, 'B');
            Assert.True(driver.WaitFor(() => driver.Invoke(() => board.IsAiThinking())));
            driver.ToMainMenu();

            AIManager ai = (AIManager)typeof(Board).GetField("AI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
            // Easy's search ends 2 s after it starts.
            Assert.False(driver.WaitFor(() => driver.Invoke(() => ai.MoveIsReady || ai.Thinking), 3500));
        }

        #endregion

        #region Helpers

        /// <summary>A new board set up as the custom game does (Black first), then the moves played on it.</summary>
        Board NewBoard(Globals.AIDifficulty difficulty, Globals.GridType size, bool blackIsAI, bool whiteIsAI, params string[] moves)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try { return NewBoard0(difficulty, size, blackIsAI, whiteIsAI, moves); } finally { Console.Error.WriteLine("NEWBOARD " + sw.ElapsedMilliseconds); }
        }
        Board NewBoard0(Globals.AIDifficulty difficulty, Globals.GridType size, bool blackIsAI, bool whiteIsAI, params string[] moves)
        {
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
                Board board = new Board(driver.Game);
                board.Initialize();
                board.LoadContent();
                turned = board.GetGameBoardAsCharArray()[1, 0] == 'W';
                foreach (string move in moves)
                    board.MovePieceCheckCapture(Move(board, move));
                board.PlayerMadeMove = false;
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
                Globals.GameBoard = board;
                Globals.gameState = Globals.GameState.Playing;
                Screen_Manager.ScreenManager.JumpToScreenByName("GameScreen");
            });
        }

        /// <summary>A legal move in the picture's terms, turned as the board was dealt.</summary>
        Move Move(Board board, string move)
        {
            int[] d = move.Select(c => c - '0').ToArray();
            if (turned)
                d = new[] { d[1], d[0], d[3], d[2] };
            char[,] cells = board.GetGameBoardAsCharArray();
            Assert.Contains(board.GetPossibleMoves(d[0], d[1], cells), t => Square(t) == new Point(d[3], d[2]));
            return new Move(new Point(d[1], d[0]), new Point(d[3], d[2]));
        }

        static void PlayAtRandom(Board board, int plies, Random random)
        {
            char side = 'B';
            for (int i = 0; i < plies; i++, side = Other(side))
            {
                char[,] cells = board.GetGameBoardAsCharArray();
                List<KeyValuePair<Point, Tile>> moves = LegalMoves(board, cells, side)
                    .Where(m => board.CheckForVictory(After(cells, m.Key, Square(m.Value))) == null).ToList();
                KeyValuePair<Point, Tile> move = moves[random.Next(moves.Count)];
                board.MovePieceCheckCapture(new Move(move.Key, Square(move.Value)));
            }
            board.PlayerMadeMove = false;
        }

        /// <summary>Waits for the position to change from before, and returns it.</summary>
        char[,] Answer(Board board, char[,] before, int milliseconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            try { return Answer0(board, before, milliseconds); } finally { Console.Error.WriteLine("ANSWER " + sw.ElapsedMilliseconds); }
        }
        char[,] Answer0(Board board, char[,] before, int milliseconds)
        {
            char[,] after = before;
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
            Assert.Equal(mover, before[from[0].Y, from[0].X]);
            Assert.Contains(driver.Invoke(() => LegalMoves(board, before, mover)), m => m.Key == from[0] && Square(m.Value) == to[0]);
        }

        static List<KeyValuePair<Point, Tile>> LegalMoves(Board board, char[,] cells, char side)
        {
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
            Color color = side == 'W' ? Color.White : Color.Black;
            return LegalMoves(board, cells, side).Where(m => board.CheckForVictory(After(cells, m.Key, Square(m.Value))) == color)
                .Select(m => m.Key).ToList();
        }

        static char[,] After(char[,] cells, Point from, Point to)
        {
            char[,] after = (char[,])cells.Clone();
            after[to.Y, to.X] = after[from.Y, from.X];
            after[from.Y, from.X] = ' ';
            return after;
        }

        char[,] Cells(Board board) { return driver.Invoke(() => board.GetGameBoardAsCharArray()); }

        static char[,] Cells(params string[] rows)
        {
            char[,] cells = new char[rows.Length, rows.Length];
            for (int row = 0; row < rows.Length; row++)
                for (int col = 0; col < rows.Length; col++)
                    cells[row, col] = rows[row][col] == '.' ? ' ' : rows[row][col];
            return cells;
        }

        static Point Square(Tile tile) { return new Point(tile.Me.X / Globals.TileSize, tile.Me.Y / Globals.TileSize); }

        static char Other(char side) { return side == 'B' ? 'W' : 'B'; }

        /// <summary>Saves Globals, both players and the guide's answer; returns what puts them back.</summary>
        static Action SaveGlobals()
        {
            Action restore = GameDriver.SaveGlobals();
            Func<string, string, IList<string>, int?> answer = Guide.AnswerMessageBox;
            return () => { restore(); Guide.AnswerMessageBox = answer; };
        }

        #endregion
    }
}
