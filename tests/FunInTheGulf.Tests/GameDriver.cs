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
            Xdo("search --sync --name FunInTheGulfTest windowfocus --sync");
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
        public void Key(string key) { Xdo("keydown " + key); Thread.Sleep(150); Xdo("keyup " + key); Thread.Sleep(150); }

        /// <summary>Clicks at a position of the 1280x720 game window.</summary>
        public void Click(int x, int y)
        {
            MoveMouse(x, y);
            Xdo("mousedown 1"); Thread.Sleep(150); Xdo("mouseup 1"); Thread.Sleep(150);
        }

        public void MoveMouse(int x, int y)
        {
            Xdo("search --name FunInTheGulfTest mousemove --window %1 " + x + " " + y);
            Thread.Sleep(100);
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
