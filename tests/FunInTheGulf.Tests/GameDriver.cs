using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// Runs the real Game1 on its own thread, as Program.Main does, and drives it
    /// as a player would: keys and clicks through xdotool on the X display.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        public Game1 Game { get; private set; }
        readonly Thread thread;
        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        readonly ManualResetEventSlim started = new ManualResetEventSlim();
        long frames;
        Exception failure;

        public GameDriver()
        {
            // Keep the player's own save file out of the tests.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fitg-test-" + Environment.ProcessId));
            // Game1 is built and run on this thread, so its window and input belong to it; the
            // tests touch the game only through Invoke.
            thread = new Thread(() =>
            {
                try
                {
                    Game = new Game1();
                    // The placeholder clips end by themselves after a few seconds: an hour long, only a key that skips them ends them.
                    Type video = typeof(VideoScreen).Assembly.GetType("Microsoft.Xna.Framework.Media.Video");
                    // ContentManager caches assets by name, so setting Duration on the loaded clip
                    // changes the one the intro screens play.
                    foreach (string clip in new[] { "Video/company", "Video/game" })
                        video.GetProperty("Duration").SetValue(typeof(Microsoft.Xna.Framework.Content.ContentManager).GetMethod("Load")
                            .MakeGenericMethod(video).Invoke(Game.Content, new object[] { clip }), TimeSpan.FromHours(1));
                    Game.Window.Title = "FunInTheGulfTest";
                    // Added before Run, so the very first update already counts frames and runs
                    // queued actions.
                    Game.Components.Add(new Invoker(Game, actions, () => frames++));
                    // Set before Run, because Run returns only when the game ends; the constructor
                    // waits only for construction.
                    started.Set();
                    Game.Run();
                }
                catch (Exception ex) { failure = ex; started.Set(); }
            });
            // Background, so the test process can end while Run still loops; Dispose does not stop
            // it.
            thread.IsBackground = true;
            thread.Start();
            started.Wait();
            // A construction error is rethrown on the test thread, so the fixture fails with it.
            if (failure != null) throw failure;
            Assert.True(WaitFor(() => Game.IsActive && Globals.player1 != null, 30000), "game did not start");
            // The fixture hands every test a game already at the main menu.
            StartToMainMenu();
        }

        /// <summary>What the player saw on the way from the start to the main menu.</summary>
        public readonly List<string> Started = new List<string>();

        void StartToMainMenu()
        {
            See(() => Globals.gameState == Globals.GameState.CompanyIntro && VideoPlaying());
            Key("space");
            See(() => Globals.gameState == Globals.GameState.GameIntro && VideoPlaying());
            Key("space");
            See(() => Globals.gameState == Globals.GameState.Splash && Screen_Manager.ScreenManager.ActiveScreen.Name == "Splash");
            Key("space");
            See(() => Globals.gameState == Globals.GameState.Menu && Screen_Manager.ScreenManager.ActiveScreen.Name == "MainMenu");
        }

        /// <summary>
        /// Never fails: waits up to 15 s and records the state reached, e.g. "Menu/MainMenu", or
        /// "not: Splash/" when the sight never held.
        /// </summary>
        void See(Func<bool> sight)
        {
            bool seen = WaitFor(() => Invoke(sight), 15000);
            Started.Add((seen ? "" : "not: ") + Invoke(() => Globals.gameState + "/" + (Screen_Manager.ScreenManager.ActiveScreen == null ? "" : Screen_Manager.ScreenManager.ActiveScreen.Name)));
        }

        bool VideoPlaying()
        {
            var field = typeof(Game1).GetField("videoScreen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return ((VideoScreen)field.GetValue(Game)).VideoState == MediaState.Playing;
        }

        /// <summary>Back to the main menu, as Game1 does when a game ends.</summary>
        public void ToMainMenu()
        {
            Invoke(() =>
            {
                Screen_Manager.ScreenManager.JumpToScreenByName("MainMenu");
                Globals.gameState = Globals.GameState.Menu;
                Globals.tutorialState = Globals.TutorialState.Zero;
                Game1.winner = null;
            });
        }

        /// <summary>Runs the action on the game thread between two updates.</summary>
        public T Invoke<T>(Func<T> func)
        {
            // Never call this from the game thread: the action waits for an update that is itself
            // blocked waiting, and the call fails after 120 s.
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                // Exceptions are caught on the game thread so they do not end Run, then rethrown
                // wrapped on the caller's thread.
                actions.Enqueue(() => { try { result = func(); } catch (Exception ex) { error = ex; } done.Set(); });
                if (!WaitFor(() => done.IsSet, 120000)) Assert.Fail("game thread did not run the action");
            }
            if (error != null) throw new Exception("on the game thread", error);
            return result;
        }

        public void Invoke(Action action) { Invoke(() => { action(); return 0; }); }

        public bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            // Polls every 20 ms and checks once more after the deadline, so a condition that came
            // true during the last sleep still counts.
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                // A dead game thread ends the wait at once instead of after the full timeout.
                if (failure != null) throw new Exception("the game stopped", failure);
                if (condition()) return true;
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>Presses and releases a key (X keysym name, e.g. Return, Escape, space).</summary>
        public void Key(string key)
        {
            // The game sees a key only if a frame starts while it is down: held for a fixed time, a key
            // was missed whenever a frame took longer (a loaded machine), so hold it until the game has read it.
            Focus();
            Keys seen;
            // Keysyms whose names differ from Keys come from the table; others parse
            // case-insensitively, e.g. "Escape" to Keys.Escape, "a" to Keys.A.
            if (!keys.TryGetValue(key, out seen) && !Enum.TryParse(key, true, out seen))
                throw new ArgumentException("no XNA key known for " + key);
            Xdo("keydown " + key);
            Assert.True(Read(() => Keyboard.GetState().IsKeyDown(seen)), "the game did not read " + key + " down");
            Xdo("keyup " + key);
            Assert.True(Read(() => Keyboard.GetState().IsKeyUp(seen)), "the game did not read " + key + " up");
        }

        /// <summary>
        /// Only the keysyms whose names are not XNA Keys names.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, Keys> keys = new System.Collections.Generic.Dictionary<string, Keys>
        {
            { "Return", Keys.Enter }, { "space", Keys.Space }, { "Shift_L", Keys.LeftShift }, { "Shift_R", Keys.RightShift },
            { "Control_L", Keys.LeftControl }, { "BackSpace", Keys.Back }
        };

        // Without a window manager nothing gives the focus back once the window has lost it.
        void Focus()
        {
            // --sync waits until X reports the focus moved.
            Xdo("search --name FunInTheGulfTest windowfocus --sync");
            WaitFor(() => Invoke(() => Game.IsActive), 3000);
            // One more update, so the game has taken in the focus before input is sent.
            Invoke(() => 0);
        }

        /// <summary>Clicks at a position of the 1280x720 game window.</summary>
        public void Click(int x, int y)
        {
            // Every frame the game puts the pointer back where it last read it (Game1.Update), mostly before
            // it has read a move made from outside: so the game itself puts the pointer there. Then hold the
            // button, and release it, until the game has read each (a slow frame would miss both).
            Focus();
            Point at = new Point(x, y);
            // Called on the game thread, between updates.
            Invoke(() => Mouse.SetPosition(x, y));
            Assert.True(Read(() => Mouse.GetState().Position == at), "the pointer did not stay at " + at);
            Xdo("mousedown 1");
            Assert.True(Read(() => Mouse.GetState().LeftButton == ButtonState.Pressed), "the game did not read the press");
            Xdo("mouseup 1");
            Assert.True(Read(() => Mouse.GetState().LeftButton == ButtonState.Released), "the game did not read the release");
        }

        // Seen after one frame's update and still after a later one, not paused: that later update read it.
        bool Read(Func<bool> input)
        {
            // The frame count when the input was first seen; -1 while it is not seen.
            long first = -1;
            // Paused updates do not count: input read then may not reach the game.
            Func<long> seen = () => input() && Globals.gameState != Globals.GameState.Paused ? frames : -1;
            return WaitFor(() =>
            {
                long frame = Invoke(seen);
                // E.g. seen at frame 41, then at 43: true. A poll that does not see the input in
                // between resets first to -1.
                first = frame < 0 ? -1 : first < 0 ? frame : first;
                return first >= 0 && frame > first;
            }, 5000);
        }

        static void Xdo(string args)
        {
            // Waits for xdotool to exit, so the event has been sent before the game is asked
            // whether it read it.
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        /// <summary>
        /// Only fields that can be written back; constants and readonly fields are left out.
        /// </summary>
        static readonly FieldInfo[] globalFields = typeof(Globals).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
        static readonly FieldInfo[] playerFields = typeof(Player).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Saves Globals and both players; returns what puts them back.</summary>
        public static Action SaveGlobals()
        {
            // Shallow: reference values are kept as references, so a list or object changed in
            // place is not put back.
            object[] globals = globalFields.Select(f => f.GetValue(null)).ToArray();
            // The player objects themselves are kept, so the restore writes their fields back into
            // these same instances.
            Player[] players = { Globals.player1, Globals.player2 };
            object[][] fields = players.Select(p => playerFields.Select(f => f.GetValue(p)).ToArray()).ToArray();
            return () =>
            {
                for (int i = 0; i < globalFields.Length; i++) globalFields[i].SetValue(null, globals[i]);
                for (int p = 0; p < players.Length; p++)
                    for (int i = 0; i < playerFields.Length; i++) playerFields[i].SetValue(players[p], fields[p][i]);
            };
        }

        /// <summary>The game's board as the rows have it, the first player to move.</summary>
        public void Arrange(params string[] rows)
        {
            Invoke(() =>
            {
                // Stopped first, so the AI does not move pieces while they are rearranged.
                Globals.GameBoard.StopAIThread();
                Globals.CurrentPlayer = Globals.player1;
                Arrange(Globals.GameBoard, rows);
            });
        }

        /// <summary>Leaves pieces only where the rows have them: M the first player's, T the second's.</summary>
        public static void Arrange(Board board, params string[] rows)
        {
            // The tiles are indexed [column, row].
            Tile[,] tiles = (Tile[,])typeof(Board).GetField("GameBoard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
            List<Piece> pieces = (List<Piece>)typeof(Board).GetField("GamePieces", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
            // Existing pieces are reused, not made: a row can name no more M's than the first
            // player has pieces, else Dequeue throws InvalidOperationException.
            Queue<Piece> mine = new Queue<Piece>(pieces.Where(p => p.Color == Globals.player1.Color));
            Queue<Piece> theirs = new Queue<Piece>(pieces.Where(p => p.Color == Globals.player2.Color));
            // Pieces the rows do not name are dropped from the board.
            pieces.Clear();
            for (int row = 0; row < rows.Length; row++)
                for (int col = 0; col < rows[row].Length; col++)
                    if (rows[row][col] != '.')
                    {
                        // Any character but '.' and 'M' takes a second player's piece; "M.T" fills
                        // tiles[0,0] and tiles[2,0].
                        Piece piece = (rows[row][col] == 'M' ? mine : theirs).Dequeue();
                        piece.HoldingTile = tiles[col, row];
                        piece.IsMoving = false;
                        pieces.Add(piece);
                    }
        }

        /// <summary>
        /// Nothing to release: the game thread is a background thread.
        /// </summary>
        public void Dispose() { }

        class Invoker : GameComponent
        {
            readonly ConcurrentQueue<Action> actions;
            readonly Action frame;
            public Invoker(Game game, ConcurrentQueue<Action> actions, Action frame) : base(game) { this.actions = actions; this.frame = frame; }
            public override void Update(GameTime gameTime)
            {
                // Counted before the actions, so an action reads the count of the update it runs
                // in.
                frame();
                Action action;
                while (actions.TryDequeue(out action)) action();
            }
        }
    }

    /// <summary>
    /// One GameDriver, and so one game, is shared by every class in the "Game" collection; with
    /// parallelization off, tests run one at a time on it.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameDriver> { }
}
