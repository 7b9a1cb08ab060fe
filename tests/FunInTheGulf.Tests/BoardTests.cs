/*
 * Drives the running game through GameDriver the way a player would. Clicks at screen pixels and
 * key presses go to the game, and reads of the game's state go through driver.Invoke so they run
 * on the game thread. The Games tests open a mode from the main menu with Start, run inside Play
 * so Globals and the message-box hook are put back afterwards, and poll with See until the game
 * reaches the state they expect. The Rules tests skip the screens: OnNewBoard builds a fresh 8x8
 * Board on the game thread and calls its methods directly. Squares are Points of (column, row),
 * while char grids are indexed [row, column], with pieces read as 'B' or 'W' and an empty square
 * as a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Screen_Manager;
using Xunit;

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// Games played from the main menu as a player plays them, then the rules of Lines of Action.
    /// Squares are (column, row); the board is drawn at (131, 75).
    /// </summary>
    [Collection("Game")]
    public class BoardTests
    {
        readonly GameDriver driver;
        public BoardTests(GameDriver driver) { this.driver = driver; }

        // The trial row of the rotary menu: Tutorial, QuickPlay, CustomGame, Multiplayer.
        const int Tutorial = 0, QuickPlay = 1, CustomGame = 2, Multiplayer = 3;

        #region Games

        [Fact]
        public void QuickPlayAgainstTheComputerToAWinThenEnterGoesBackToTheMainMenu()
        {
            Play(() =>
            {
                // QuickPlay has no radio buttons, so radio -1 skips that click and Go is clicked
                // at the height of a zero-row radio block.
                Start(QuickPlay, -1, 0);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameState == Globals.GameState.Playing
                    && Globals.gameType == Globals.GameType.SinglePlayerLocal && Globals.player2.IsAI && !Globals.player1.IsAI));
                // QuickPlay draws the computer's strength; the easiest answers soonest.
                driver.Invoke(() => Globals.AIdifficulty = Globals.AIDifficulty.Easy);
                // The computer may open the game, so the test waits up to 30 s for the turn to
                // come back to the player before making a move.
                Assert.True(See(() => Globals.CurrentPlayer == Globals.player1, 30000), "the computer did not play its first move");

                int turns = Turns();
                PlayAnyMove();
                // The turn count grows by one per move, so the player's move plus the computer's
                // answer give turns + 2.
                Assert.True(See(() => Globals.CurrentPlayer == Globals.player1 && Globals.GameBoard.TotalTurnCount == turns + 2, 30000), "the computer did not answer");

                // Only the mover's 'M' pieces at (0, 0) and (0, 3) and the other side's 'T' pieces
                // at (4, 7) and (7, 7) are left on the board.
                driver.Arrange("M.......",
                               "........",
                               "........",
                               "M.......",
                               "........",
                               "........",
                               "........",
                               "....T..T");
                // Column 0 holds two pieces, so the piece on (0, 3) goes exactly two squares up to
                // (0, 1), next to (0, 0). Both M pieces then form one group while the two T pieces
                // lie apart, so player1 wins.
                Move(new Point(0, 3), new Point(0, 1));
                Assert.True(See(() => Globals.gameState == Globals.GameState.GameOver && Game1.winner == Globals.player1.Color));

                // On the game-over screen, Return goes back to the main menu and the winner is
                // cleared.
                driver.Key("Return");
                Assert.True(See(() => Active() == "MainMenu" && Globals.gameState == Globals.GameState.Menu && Game1.winner == null));
            });
        }

        [Fact]
        public void MultiplayerLocalTwoPeopleTakeTurns()
        {
            Play(() =>
            {
                // The first radio button with two radio rows: x = 210 + 220 · 3 = 870, so the
                // clicks land on the item at (970, 235), the radio at (885, 290) and Go at (970,
                // 430).
                Start(Multiplayer, 0, 2);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameType == Globals.GameType.TwoPlayerLocal
                    && !Globals.player1.IsAI && !Globals.player2.IsAI));
                for (int turn = 0; turn < 3; turn++)
                {
                    // The mover is read before the move so that the change of turn, and the letter
                    // on the target square, can be checked against it.
                    Player mover = driver.Invoke(() => Globals.CurrentPlayer);
                    Point[] move = PlayAnyMove();
                    Assert.True(See(() => Globals.CurrentPlayer != mover), "turn " + turn);
                    char[,] cells = Cells();
                    // The start square is now empty and the target holds the mover's letter. cells
                    // is indexed [row, column] while the Points are (column, row), hence Y before
                    // X.
                    Assert.Equal(' ', cells[move[0].Y, move[0].X]);
                    Assert.Equal(Label(mover.Color), cells[move[1].Y, move[1].X]);
                }
                // The arrow keys move the pointer a square
                Click(new Point(3, 4));
                driver.Key("Right");
                // Dividing the pointer's pixel position by the tile size gives its square: one
                // Right step from (3, 4) should land in column 4, with the row still 4.
                Assert.True(See(() => Globals.MousePosition.X / Globals.TileSize == 4 && Globals.MousePosition.Y / Globals.TileSize == 4));
                driver.Key("Left");
                Assert.True(See(() => Globals.MousePosition.X / Globals.TileSize == 3));
            });
        }

        [Fact]
        public void AClickOnTheOpponentsPieceOrOnASquareOutOfReachIsRefused()
        {
            Play(() =>
            {
                Start(Multiplayer, 0, 2);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameState == Globals.GameState.Playing));
                // The mover has 'M' pieces on (1, 1) and (6, 6); the other side has 'T' pieces on
                // (4, 3) and (0, 7).
                driver.Arrange("........",
                               ".M......",
                               "........",
                               "....T...",
                               "........",
                               "........",
                               "......M.",
                               "T.......");
                // The mover, the cells and the turn are kept so the test can show that the refused
                // clicks changed none of them.
                Player mover = driver.Invoke(() => Globals.CurrentPlayer);
                char[,] before = Cells();

                // (4, 3) holds a T piece, which the player to move cannot pick up, so no piece
                // becomes selected.
                Click(new Point(4, 3));
                // SelectedPiece is not public, so it is read by reflection through Field.
                Assert.Null(driver.Invoke(() => Field<Piece>(Globals.GameBoard, "SelectedPiece")));
                Click(new Point(1, 1));
                Assert.True(See(() => Field<Piece>(Globals.GameBoard, "SelectedPiece") != null));
                // Two squares down a column that holds only this piece.
                Click(new Point(1, 3));
                // A refused target square drops the selection and leaves the board and the turn as
                // they were.
                Assert.True(See(() => Field<Piece>(Globals.GameBoard, "SelectedPiece") == null));
                Assert.Equal(before, Cells());
                Assert.Same(mover, driver.Invoke(() => Globals.CurrentPlayer));

                // One square is the legal distance in a column holding one piece, so this move is
                // played and passes the turn.
                Move(new Point(1, 1), new Point(1, 2));
                Assert.True(See(() => Globals.CurrentPlayer != mover));
            });
        }

        /// <summary>
        /// size picks from 4, 6, 8, 10 and 12; arrangement 0 is Standard, 1 Scrambled Eggs and 2
        /// Parachute; secondPlayer 0 is you and 1 the computer.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0)]   // 4x4, Standard, you vs. the computer
        [InlineData(1, 1, 1)]   // 6x6, Scrambled Eggs, computer vs. computer
        [InlineData(2, 2, 0)]   // 8x8, Parachute
        [InlineData(3, 2, 1)]   // 10x10
        [InlineData(4, 1, 0)]   // 12x12
        public void CustomGameOnEachBoardSizeArrangementAndSecondPlayer(int size, int arrangement, int secondPlayer)
        {
            Play(() =>
            {
                // A custom game keeps the computer's strength last drawn by QuickPlay; the easiest answers soonest.
                driver.Invoke(() => Globals.AIdifficulty = Globals.AIDifficulty.Easy);
                Start(CustomGame, -1, 0);
                Assert.True(See(() => Active() == "CustomGameScreen"));
                // The options stand in columns at x = 260 (size), 460 (arrangement) and 700
                // (second player), in rows 45 pixels apart from y = 170. For example size 3
                // (10x10) is clicked at (260, 305). The click at (775, 650) then starts the game.
                Click(260, 170 + 45 * size);
                Click(460, 170 + 45 * arrangement);
                Click(700, 170 + 45 * secondPlayer);
                Click(775, 650);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameState == Globals.GameState.Playing));

                int n = new[] { 4, 6, 8, 10, 12 }[size];
                Assert.Equal(n, driver.Invoke(() => Globals.GridSize));
                // The tile size is the board's pixel width divided by the grid size, using integer
                // division.
                Assert.Equal(Globals.BoardPixels / n, driver.Invoke(() => Globals.TileSize));
                char[,] cells = Cells();
                // Line reads indices 1 to n − 2, so each edge is taken without its corners: left
                // is column 0, right is column n − 1, top is row 0 and bottom is row n − 1.
                string left = Line(cells, (i) => cells[i, 0]), right = Line(cells, (i) => cells[i, n - 1]);
                string top = Line(cells, (i) => cells[0, i]), bottom = Line(cells, (i) => cells[n - 1, i]);
                // For n = 8, alternate is "BWBWBW". other swaps B and W through a temporary 'w'
                // and gives "WBWBWB".
                string alternate = string.Concat(Enumerable.Range(0, n - 2).Select(i => i % 2 == 0 ? 'B' : 'W'));
                string other = alternate.Replace('B', 'w').Replace('W', 'B').Replace('w', 'W');
                switch (arrangement)
                {
                    // Standard: each edge is a single colour, opposite edges match, and the side
                    // edges differ from the top and bottom.
                    case 0:
                        Assert.Equal(1, left.Distinct().Count());
                        Assert.Equal(left, right);
                        Assert.Equal(1, top.Distinct().Count());
                        Assert.Equal(top, bottom);
                        Assert.NotEqual(left, top);
                        break;
                    // Scrambled Eggs: left and bottom follow the alternate pattern, top and right
                    // follow the swapped one.
                    case 1:
                        Assert.Equal(new[] { alternate, other, alternate, other }, new[] { left, top, bottom, right });
                        break;
                    // Parachute: the side edges carry the two alternating patterns and the top and
                    // bottom edges are empty.
                    case 2:
                        Assert.Equal(new[] { alternate, other, new string(' ', n - 2), new string(' ', n - 2) }, new[] { left, right, top, bottom });
                        break;
                }

                int turns = Turns();
                // Against the computer the player moves first and plays one move so the computer
                // must answer; with computer against computer both sides play on their own.
                if (secondPlayer == 0)
                {
                    Assert.True(driver.Invoke(() => !Globals.player1.IsAI && Globals.player2.IsAI && Globals.CurrentPlayer == Globals.player1));
                    PlayAnyMove();
                }
                else
                    Assert.True(driver.Invoke(() => Globals.player1.IsAI && Globals.player2.IsAI));
                // A small board can be won at once.
                Assert.True(See(() => Globals.GameBoard.TotalTurnCount >= turns + 2 || Globals.gameState == Globals.GameState.GameOver, 30000), "the computer did not play");
            });
        }

        [Fact]
        public void TutorialFromItsFirstStepToItsEnd()
        {
            Play(() =>
            {
                // The Tutorial item has no radio buttons, so only the item and Go are clicked.
                Start(Tutorial, -1, 0);
                Assert.True(See(() => Active() == "GameScreen" && Globals.GameBoard is Tutorial && Globals.tutorialState == Globals.TutorialState.One));

                // One: the highlighted piece; Two: where it goes. The computer then takes it.
                Click(new Point(7, 3));
                // Each click moves the tutorial to its next step only when it is the step it asks
                // for.
                Assert.True(See(() => Globals.tutorialState == Globals.TutorialState.Two));
                Click(new Point(5, 3));
                Assert.True(See(() => Globals.tutorialState == Globals.TutorialState.Three, 30000));
                // Row 3, column 5 now holds White, which shows the computer took the piece just
                // placed on (5, 3).
                Assert.Equal('W', Cells()[3, 5]);

                // Three: take it back; the computer takes a piece of the left side.
                Move(new Point(7, 5), new Point(5, 3));
                Assert.True(See(() => Globals.tutorialState == Globals.TutorialState.Four, 30000));
                // [3, 5] is the recaptured square, now Black again; [5, 0] is row 5 of column 0 on
                // the left edge, now White.
                Assert.Equal(new[] { 'B', 'W' }, new[] { Cells()[3, 5], Cells()[5, 0] });

                // Four: a move over an own piece; then the computer plays as it likes.
                Move(new Point(7, 1), new Point(4, 4));
                Assert.True(See(() => Globals.tutorialState == Globals.TutorialState.Five, 30000));

                // The same one-move win as in QuickPlay: the piece on (0, 3) goes two squares up,
                // next to (0, 0).
                driver.Arrange("M.......",
                               "........",
                               "........",
                               "M.......",
                               "........",
                               "........",
                               "........",
                               "....T..T");
                Move(new Point(0, 3), new Point(0, 1));
                // Winning the game takes the tutorial to its last step and ends the game.
                Assert.True(See(() => Globals.tutorialState == Globals.TutorialState.Seven && Globals.gameState == Globals.GameState.GameOver));

                driver.Key("Return");
                // Return leaves for the main menu and resets the tutorial to Zero.
                Assert.True(See(() => Active() == "MainMenu" && Globals.tutorialState == Globals.TutorialState.Zero));
            });
        }

        [Fact]
        public void MenuButtonMidGameThenResumeGoesOnWithTheSameGame()
        {
            Play(() =>
            {
                Start(Multiplayer, 0, 2);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameState == Globals.GameState.Playing));
                PlayAnyMove();
                // The board object, the next player and the cells are kept to prove that resuming
                // brings back the very same game.
                Board board = driver.Invoke(() => Globals.GameBoard);
                Player next = driver.Invoke(() => Globals.CurrentPlayer);
                char[,] cells = Cells();

                // buttonMenu is declared on the Screen base type, so ButtonCenter is given
                // typeof(Screen) to find it by reflection.
                Point menu = ButtonCenter(driver.Invoke(() => ScreenManager.ActiveScreen), typeof(Screen), "buttonMenu");
                Click(menu.X, menu.Y);
                // The resume button is read once; its public Enabled property is then read by
                // reflection on each poll.
                object resume = driver.Invoke(() => Field<object>(MainMenu(), "resumeButton"));
                Assert.True(See(() => Active() == "MainMenu" && Globals.gameState == Globals.GameState.Menu
                    && (bool)resume.GetType().GetProperty("Enabled").GetValue(resume)));
                // Out of the menu and Play again: the game can still be resumed
                driver.Key("Escape");
                // Escape sets playEnabled; Return then clears it again while the resume button
                // stays enabled.
                Assert.True(See(() => Field<bool>(MainMenu(), "playEnabled")));
                driver.Key("Return");
                Assert.True(See(() => !Field<bool>(MainMenu(), "playEnabled") && (bool)resume.GetType().GetProperty("Enabled").GetValue(resume)));

                Point resumeAt = ButtonCenter(driver.Invoke(MainMenu), typeof(MainMenu), "resumeButton");
                Click(resumeAt.X, resumeAt.Y);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameState == Globals.GameState.Playing));
                // Assert.Same checks object identity, so a rebuilt board or player would fail even
                // with equal contents.
                Assert.Same(board, driver.Invoke(() => Globals.GameBoard));
                Assert.Same(next, driver.Invoke(() => Globals.CurrentPlayer));
                Assert.Equal(cells, Cells());
                PlayAnyMove();
                Assert.True(See(() => Globals.CurrentPlayer != next));
            });
        }

        [Fact]
        public void UndoRedoAndHintAreOfferedAgainstAnEasyComputerButNotAHardOne()
        {
            Play(() =>
            {
                // A custom 8x8 game against the computer: the player moves first.
                driver.Invoke(() => { Globals.AIdifficulty = Globals.AIDifficulty.Easy; Globals.CheatMode = false; });
                Start(CustomGame, -1, 0);
                // (260, 260) is the third row of the size column, 170 + 45 · 2, which is the 8x8
                // board. The other options are left unclicked.
                Click(260, 260);
                Click(775, 650);
                Assert.True(See(() => Active() == "GameScreen" && Globals.GridSize == 8 && Globals.CurrentPlayer == Globals.player1 && Globals.player2.IsAI));

                int turns = Turns();
                char[,] before = Cells();
                PlayAnyMove();
                // The test waits until both moves are made and the computer has stopped thinking,
                // so after is a settled board.
                Assert.True(See(() => Globals.CurrentPlayer == Globals.player1 && Globals.GameBoard.TotalTurnCount == turns + 2 && !Globals.GameBoard.IsAiThinking(), 30000));
                char[,] after = Cells();
                // This is the index the next move will take in AllMovesThisGame. For example, if
                // CurrentMoveListLoc is 1 after these two moves, the hinted move is looked for at
                // index 2.
                int played = driver.Invoke(() => Field<int>(Globals.GameBoard, "CurrentMoveListLoc")) + 1;

                // Undo, redo and hint sit in one row at y = 511, at x = 807, 941 and 1075.
                Click(807, 511);
                // A single undo brings back the board from before the player's move, so it also
                // takes back the computer's answer, and the player is to move again.
                Assert.True(See(() => Globals.GameBoard.GetGameBoardAsCharArray().Cast<char>().SequenceEqual(before.Cast<char>())), "undo");
                Assert.Same(driver.Invoke(() => Globals.player1), driver.Invoke(() => Globals.CurrentPlayer));
                Click(941, 511);
                Assert.True(See(() => Globals.GameBoard.GetGameBoardAsCharArray().Cast<char>().SequenceEqual(after.Cast<char>())), "redo");

                // Against a hard computer neither undo nor hint is offered.
                driver.Invoke(() => Globals.AIdifficulty = Globals.AIDifficulty.Hard);
                // Against a Hard computer, clicks on undo and hint change neither the board nor
                // GiveHint.
                Click(807, 511);
                Click(1075, 511);
                Assert.Equal(after, Cells());
                Assert.False(driver.Invoke(() => Globals.GameBoard.GiveHint));
                // Easy is set again so the hint is offered for the rest of the test.
                driver.Invoke(() => Globals.AIdifficulty = Globals.AIDifficulty.Easy);

                // The hint picks up a piece and shows the one square to put it on.
                Click(1075, 511);
                Assert.True(See(() => Field<Piece>(Globals.GameBoard, "SelectedPiece") != null, 30000), "no hint");
                Point[] hint = driver.Invoke(() =>
                {
                    Move move = Field<Move>(Globals.GameBoard, "HintedMove");
                    return new[] { move.startingPosition, move.endingPosition };
                });
                // Exactly one tile is marked as a move location, and it is the hinted end square.
                Assert.Equal(new[] { hint[1] }, driver.Invoke(() => Tiles().Where(t => t.IsMoveLocation).Select(Square).ToArray()));
                // The hint's start square held one of player1's pieces in the board read after the
                // computer's answer.
                Assert.Equal(Mine(), after[hint[0].Y, hint[0].X]);
                // Clicking the marked square plays the piece the hint picked up.
                Click(hint[1]);
                Assert.True(See(() => Globals.GameBoard.TotalTurnCount >= turns + 3));
                Assert.Equal(hint, driver.Invoke(() =>
                {
                    // The move recorded at that index must be the hinted one, start and end.
                    Move move = Field<List<HistoricalMove>>(Globals.GameBoard, "AllMovesThisGame")[played].move;
                    return new[] { move.startingPosition, move.endingPosition };
                }));
            });
        }

        #endregion

        #region Rules

        [Fact]
        public void APieceGoesAsFarAsThereArePiecesOnItsLineOverItsOwnButNotOverTheOpponents()
        {
            // OnNewBoard makes player1 Black and the player to move, so the 'M' pieces are Black
            // and the 'T' pieces White.
            OnNewBoard(board =>
            {
                // Row 3 holds three pieces, column 3 two, the diagonal down to the right three, the other diagonal two.
                GameDriver.Arrange(board, "........",
                                          ".M......",
                                          "........",
                                          "T..M.M..",
                                          "....T...",
                                          ".M.T....",
                                          "........",
                                          "........");
                // GetPossibleMoves takes the row, then the column, as in PlayAnyMove; (3, 3) reads
                // the same either way. Along the row it reaches (0, 3), taking the T, and (6, 3)
                // over its own (5, 3). Along the column it reaches (3, 1) and takes on (3, 5). One
                // diagonal gives (0, 0) over its own (1, 1), the other gives (5, 1). The key X ·
                // 10 + Y sorts by column, then row, while both stay below 10.
                Point[] moves = board.GetPossibleMoves(3, 3, board.GetGameBoardAsCharArray()).Select(Square).OrderBy(p => p.X * 10 + p.Y).ToArray();
                // Not (6, 6): over the opponent's (4, 4); not (1, 5): onto its own.
                Assert.Equal(new[] { new Point(0, 0), new Point(0, 3), new Point(3, 1), new Point(3, 5), new Point(5, 1), new Point(6, 3) }, moves);
            });
        }

        [Fact]
        public void ACaptureTakesThePieceAndUndoAndRedoPutItBackAndTakeItAgain()
        {
            OnNewBoard(board =>
            {
                GameDriver.Arrange(board, "........",
                                          "........",
                                          "........",
                                          ".M.T....",
                                          "........",
                                          "......T.",
                                          "........",
                                          "M.......");
                char[,] start = board.GetGameBoardAsCharArray();
                // Row 3 holds two pieces, so the piece on (1, 3) goes two squares, onto the T on
                // (3, 3).
                Move capture = new Move(new Point(1, 3), new Point(3, 3));
                Assert.True(board.MoveIsCapture(capture, start));
                // Column 1 holds only the moving piece and (1, 1) is empty, so this move takes
                // nothing.
                Assert.False(board.MoveIsCapture(new Move(new Point(1, 3), new Point(1, 1)), start));

                board.MovePieceCheckCapture(capture);
                // A White reply makes two moves for the single undo to take back.
                board.MovePieceCheckCapture(new Move(new Point(6, 5), new Point(6, 4)));
                char[,] end = board.GetGameBoardAsCharArray();
                Assert.Equal(new[] { 'B', ' ' }, new[] { end[3, 3], end[3, 1] });
                // The capture leaves Black with both of its pieces and White with one.
                Assert.Equal(new[] { 2, 1 }, new[] { board.BlackCount, board.WhiteCount });

                Assert.True(board.CanUndo);
                // One Undo takes back both moves: the board and both counts return to the start
                // and nothing is left to undo.
                board.Undo();
                Assert.Equal(start, board.GetGameBoardAsCharArray());
                Assert.Equal(new[] { 2, 2 }, new[] { board.BlackCount, board.WhiteCount });
                Assert.False(board.CanUndo);

                Assert.True(board.CanRedo);
                // One Redo plays both moves again, captured piece included, and leaves nothing to
                // redo.
                board.Redo();
                Assert.Equal(end, board.GetGameBoardAsCharArray());
                Assert.Equal(new[] { 2, 1 }, new[] { board.BlackCount, board.WhiteCount });
                Assert.False(board.CanRedo);
            });
        }

        [Fact]
        public void OneConnectedGroupWinsAndAMoveThatJoinsBothSidesWinsForTheMover()
        {
            OnNewBoard(board =>
            {
                // Black's (0, 0), (1, 1) and (1, 2) touch diagonally and vertically, while White's
                // (4, 4) and (6, 6) are a square apart.
                char[,] blackJoined = Cells("B.......",
                                            ".B......",
                                            ".B......",
                                            "........",
                                            "....W...",
                                            "........",
                                            "......W.",
                                            "........");
                // Both sides are joined: Black's pieces are side by side and White's touch
                // diagonally, so the result is the mover's colour.
                char[,] bothJoined = Cells("BB......",
                                           "........",
                                           "........",
                                           "........",
                                           "....W...",
                                           ".....W..",
                                           "........",
                                           "........");
                // Neither side is joined: each pair has an empty square between its pieces, so
                // there is no winner.
                char[,] neither = Cells("B.B.....",
                                        "........",
                                        "........",
                                        "........",
                                        "....W...",
                                        "........",
                                        "....W...",
                                        "........");
                // Each player takes a turn as the mover, which shows that only the both-joined
                // case depends on who moved.
                foreach (Player mover in new[] { Globals.player1, Globals.player2 })
                {
                    // The check already runs on the game thread inside OnNewBoard, so
                    // CurrentPlayer is set directly.
                    Globals.CurrentPlayer = mover;
                    Assert.Equal(Color.Black, board.CheckForVictory(blackJoined));
                    Assert.Equal(mover.Color, board.CheckForVictory(bothJoined));
                    Assert.Null(board.CheckForVictory(neither));
                }
            });
        }

        #endregion

        #region Helpers

        /// <summary>Main menu, Play, then an item of the rotary menu, its radio button (if any) and its Go button.</summary>
        void Start(int item, int radio, int radios)
        {
            driver.Invoke(ScreenManager.DisableOptionsScreen);
            driver.ToMainMenu();
            // Escape sets playEnabled when it is off, so the Play button can be used.
            if (!driver.Invoke(() => Field<bool>(MainMenu(), "playEnabled")))
                driver.Key("Escape");
            Assert.True(See(() => Field<bool>(MainMenu(), "playEnabled")));
            // (976, 506) is the Play button of the main menu.
            driver.Click(976, 506);
            // Items are 220 pixels apart. Radios sit at x + 15, 45 pixels apart from y = 290, and
            // Go sits below them at 340 + 45 · radios. For example QuickPlay (x = 430) with no
            // radios clicks (530, 235) and then Go at (530, 340).
            int x = 210 + 220 * item;
            driver.Click(x + 100, 235);
            if (radio >= 0)
                driver.Click(x + 15, 290 + 45 * radio);
            driver.Click(x + 100, 340 + 45 * radios);
        }

        /// <summary>
        /// Plays the game, then back to the main menu, Globals as they were. The player answers Ok to
        /// the boxes the game shows (an achievement won).
        /// </summary>
        void Play(Action game)
        {
            // SaveGlobals returns an Action that puts the current Globals back, taken before the
            // game so the finally block can undo it.
            Action restore = driver.Invoke(GameDriver.SaveGlobals);
            // The current message-box hook is kept and set back at the end.
            Func<string, string, IList<string>, int?> answer = driver.Invoke(() => Guide.AnswerMessageBox);
            // Every box is answered with its first button, index 0.
            driver.Invoke(() => Guide.AnswerMessageBox = (title, text, buttons) => 0);
            try { game(); }
            finally
            {
                // The finally block first returns to the main menu, then restores Globals and the
                // old hook on the game thread, even when an assertion failed.
                driver.ToMainMenu();
                driver.Invoke(() => { restore(); Guide.AnswerMessageBox = answer; });
            }
        }

        /// <summary>Clicks a square of the board.</summary>
        void Click(Point square)
        {
            // For example, square (3, 4) with a 60-pixel tile is clicked at (131 + 180 + 30, 75 +
            // 240 + 30) = (341, 345), the middle of that square.
            int tile = driver.Invoke(() => Globals.TileSize);
            driver.Click(131 + square.X * tile + tile / 2, 75 + square.Y * tile + tile / 2);
        }

        void Click(int x, int y) { driver.Click(x, y); }

        void Move(Point from, Point to)
        {
            Click(from);
            Click(to);
        }

        /// <summary>The player to move picks up the first piece that can move and plays its first move.</summary>
        Point[] PlayAnyMove()
        {
            // The search runs on the game thread and goes row by row, column by column; the first
            // own piece with any move plays its first listed target. The clicks happen outside
            // Invoke so the game takes them as input.
            Point[] move = driver.Invoke(() =>
            {
                char[,] cells = Globals.GameBoard.GetGameBoardAsCharArray();
                char me = Label(Globals.CurrentPlayer.Color);
                for (int row = 0; row < Globals.GridSize; row++)
                    for (int col = 0; col < Globals.GridSize; col++)
                        if (cells[row, col] == me)
                        {
                            List<Tile> moves = Globals.GameBoard.GetPossibleMoves(row, col, cells);
                            if (moves.Count > 0)
                                return new[] { new Point(col, row), Square(moves[0]) };
                        }
                // null is returned when no piece of the mover can move.
                return null;
            });
            Move(move[0], move[1]);
            return move;
        }

        /// <summary>
        /// The tile's pixel position divided by the tile size gives its column and row.
        /// </summary>
        static Point Square(Tile tile) { return new Point(tile.Me.X / Globals.TileSize, tile.Me.Y / Globals.TileSize); }

        /// <summary>
        /// Any colour other than White is labelled 'B'.
        /// </summary>
        static char Label(Color color) { return color == Color.White ? 'W' : 'B'; }

        /// <summary>
        /// This is player1's letter, the human side in these games.
        /// </summary>
        char Mine() { return driver.Invoke(() => Label(Globals.player1.Color)); }

        int Turns() { return driver.Invoke(() => Globals.GameBoard.TotalTurnCount); }

        char[,] Cells() { return driver.Invoke(() => Globals.GameBoard.GetGameBoardAsCharArray()); }

        /// <summary>
        /// The board's private Tile[,] is flattened into one sequence.
        /// </summary>
        static IEnumerable<Tile> Tiles() { return Field<Tile[,]>(Globals.GameBoard, "GameBoard").Cast<Tile>(); }

        static string Line(char[,] cells, Func<int, char> at)
        {
            // Indices 1 to n − 2 skip both corners of the edge; at selects the row or column read.
            return string.Concat(Enumerable.Range(1, cells.GetLength(0) - 2).Select(at));
        }

        static char[,] Cells(params string[] rows)
        {
            // The grid is square, sized by the number of rows, so each row string must be at least
            // that long. '.' becomes a space and any other character is copied.
            char[,] cells = new char[rows.Length, rows.Length];
            for (int row = 0; row < rows.Length; row++)
                for (int col = 0; col < rows.Length; col++)
                    cells[row, col] = rows[row][col] == '.' ? ' ' : rows[row][col];
            return cells;
        }

        /// <summary>Runs the check on the game thread on a new 8x8 board, set up as for a game against the computer.</summary>
        void OnNewBoard(Action<Board> check)
        {
            // The state is saved first so the finally block can restore it even if the check
            // fails.
            Action restore = driver.Invoke(GameDriver.SaveGlobals);
            try
            {
                // Setup, construction and the check share one Invoke, so the check runs on the
                // game thread with the state set here.
                driver.Invoke(() =>
                {
                    Globals.gridType = Globals.GridType.EightByEight;
                    Globals.BoardArrangement = Globals.ArrangementType.Standard;
                    Globals.gameType = Globals.GameType.SinglePlayerLocal;
                    Globals.tutorialState = Globals.TutorialState.Zero;
                    Globals.player1.Color = Color.Black;
                    Globals.player2.Color = Color.White;
                    Globals.CurrentPlayer = Globals.player1;
                    Board board = new Board(driver.Game);
                    board.Initialize();
                    check(board);
                });
            }
            finally { driver.Invoke(restore); }
        }

        Point ButtonCenter(object screen, Type declaring, string name)
        {
            return driver.Invoke(() =>
            {
                // The field is looked up on the declaring type only, because private fields of a
                // base type are not found through a derived type. Bounds is a non-public property
                // whose Center is the point to click.
                object button = declaring.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                return ((Rectangle)button.GetType().GetProperty("Bounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(button)).Center;
            });
        }

        /// <summary>
        /// See polls the condition on the game thread until it holds or the time runs out, 10 s by
        /// default, and returns whether it held.
        /// </summary>
        bool See(Func<bool> sight, int milliseconds = 10000) { return driver.WaitFor(() => driver.Invoke(sight), milliseconds); }

        static string Active() { return ScreenManager.ActiveScreen.Name; }

        static MainMenu MainMenu() { return (MainMenu)ScreenManager.GetScreenByName("MainMenu"); }

        static T Field<T>(object o, string name)
        {
            // The lookup walks up the base types, because a private field declared on a base class
            // is not found through the derived type.
            for (Type type = o.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(o);
            }
            // The exception is thrown when no type in the chain declares the field.
            throw new MissingFieldException(o.GetType().Name, name);
        }


        #endregion
    }
}
