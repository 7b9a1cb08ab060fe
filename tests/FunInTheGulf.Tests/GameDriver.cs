using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using LOA;
using Microsoft.Xna.Framework;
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
        Exception failure;

        public GameDriver()
        {
            // Keep the player's own save file out of the tests.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fitg-test-" + Environment.ProcessId));
            thread = new Thread(() =>
            {
                try
                {
                    Game = new Game1();
                    Game.Window.Title = "FunInTheGulfTest";
                    Game.Components.Add(new Invoker(Game, actions));
                    started.Set();
                    Game.Run();
                }
                catch (Exception ex) { failure = ex; started.Set(); }
            });
            thread.IsBackground = true;
            thread.Start();
            started.Wait();
            if (failure != null) throw failure;
            Assert.True(WaitFor(() => Game.IsActive && Globals.player1 != null, 30000), "game did not start");
            StartToMainMenu();
        }

        /// <summary>What the player saw on the way from the start to the main menu.</summary>
        public readonly System.Collections.Generic.List<string> Started = new System.Collections.Generic.List<string>();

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

        void See(Func<bool> sight)
        {
            bool seen = WaitFor(() => Invoke(sight), 15000);
            Started.Add((seen ? "" : "not: ") + Invoke(() => Globals.gameState + "/" + (Screen_Manager.ScreenManager.ActiveScreen == null ? "" : Screen_Manager.ScreenManager.ActiveScreen.Name)));
        }

        bool VideoPlaying()
        {
            var field = typeof(Game1).GetField("videoScreen", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return ((VideoScreen)field.GetValue(Game)).VideoState == Microsoft.Xna.Framework.Media.MediaState.Playing;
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
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                actions.Enqueue(() => { try { result = func(); } catch (Exception ex) { error = ex; } done.Set(); });
                Assert.True(done.Wait(120000), "game thread did not run the action");
            }
            if (error != null) throw new Exception("on the game thread", error);
            return result;
        }

        public void Invoke(Action action) { Invoke(() => { action(); return 0; }); }

        public bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                if (failure != null) throw failure;
                if (condition()) return true;
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>Presses and releases a key (X keysym name, e.g. Return, Escape, space).</summary>
        public void Key(string key)
        {
            Focus();
            Xdo("keydown " + key); Thread.Sleep(150); Xdo("keyup " + key); Thread.Sleep(150);
        }

        // Without a window manager nothing gives the focus back once the window has lost it.
        void Focus()
        {
            Xdo("search --name FunInTheGulfTest windowfocus --sync");
            WaitFor(() => Invoke(() => Game.IsActive), 3000);
            Invoke(() => 0);
        }

        /// <summary>Clicks at a position of the 1280x720 game window.</summary>
        public void Click(int x, int y)
        {
            // One xdotool call: the game warps the pointer back to where it last saw it every frame.
            Focus();
            Xdo("search --name FunInTheGulfTest mousemove --window %1 " + x + " " + y + " mousedown 1");
            Thread.Sleep(150); Xdo("mouseup 1"); Thread.Sleep(150);
        }

        static void Xdo(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        public void Dispose() { }

        class Invoker : GameComponent
        {
            readonly ConcurrentQueue<Action> actions;
            public Invoker(Game game, ConcurrentQueue<Action> actions) : base(game) { this.actions = actions; }
            public override void Update(GameTime gameTime)
            {
                Action action;
                while (actions.TryDequeue(out action)) action();
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameDriver> { }
}
