/*
 * Checks the game's message boxes and the campaign outro clip on the one game that GameDriver runs
 * for every test in the "Game" collection. Each test starts from the main menu and installs a
 * Guide.AnswerMessageBox hook through AnswerBoxes, which records every box and returns a scripted
 * answer. It then clicks or presses keys through the driver and reads state with driver.Invoke, so
 * every read happens on the game thread between updates. A finally block puts back the hook, the
 * globals and the screen, because a later test sees whatever this one leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Screen_Manager;
using Xunit;

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// The guide's message boxes (exit, quit a network game, an achievement) and the campaign's outro clip.
    /// </summary>
    [Collection("Game")]
    public class GamerServicesTests
    {
        /// <summary>
        /// Shared through the collection fixture, so state leaks between tests unless each one
        /// restores it.
        /// </summary>
        readonly GameDriver driver;
        public GamerServicesTests(GameDriver driver) { this.driver = driver; }

        // The menu and exit buttons of every screen (Screen.LoadContent), 75x40 each.
        const int MenuButtonX = 887, ExitButtonX = 1047, ButtonsY = 100;

        [Fact]
        public void ExitButtonAsksThenStaysOnNoAndExitsOnYes()
        {
            driver.ToMainMenu();
            // The answer is an index into the buttons "Yes,No": 1 picks No and 0 picks Yes. Exits
            // counts the Exiting events.
            int answer = 1, exits = 0;
            // The hook reads answer through the lambda at each box, so setting answer to 0 later
            // changes only the reply to the second box.
            List<string> asked = AnswerBoxes(() => answer);
            // Yes ends Game.Run: the Exiting event shows the exit, and cancelling it keeps the game the tests share.
            EventHandler<ExitingEventArgs> cancelExit = (sender, e) => { exits++; e.Cancel = true; };
            driver.Invoke(() => driver.Game.Exiting += cancelExit);
            try
            {
                driver.Click(ExitButtonX, ButtonsY);
                Assert.True(driver.WaitFor(() => driver.Invoke(() => asked.Count) > 0, 3000), "no exit box");
                // Two more updates after the box is recorded give the screen time to act on the No
                // before the state is checked.
                Updates(2);
                Assert.Equal(new[] { "Fun in the Gulf - Exit?|Are you sure you want to exit Fun in the Gulf?|Yes,No" }, driver.Invoke(() => asked.ToArray()));
                // "0/MainMenu" means the No neither raised Exiting nor left the menu.
                Assert.Equal("0/MainMenu", driver.Invoke(() => exits + "/" + ScreenManager.ActiveScreen.Name));

                answer = 0;
                driver.Click(ExitButtonX, ButtonsY);
                // Exits only counts the event; the handler cancels it, so the shared game keeps
                // running.
                Assert.True(driver.WaitFor(() => driver.Invoke(() => exits) > 0, 3000), "Yes did not exit");
            }
            finally
            {
                // The screen keeps the Yes and exits again every update: forget it before exits go through.
                driver.Invoke(() => typeof(Screen).GetField("exitConfirmationResult", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(ScreenManager.GetScreenByName("MainMenu"), null));
                // Runs even when an assert fails, so no later test inherits the cancel handler or
                // the scripted answers.
                driver.Invoke(() => { driver.Game.Exiting -= cancelExit; Guide.AnswerMessageBox = null; });
            }
        }

        [Fact]
        public void MenuButtonInANetworkGameAsksThenStaysOnNoAndLeavesTheSessionOnYes()
        {
            driver.ToMainMenu();
            // A snapshot of everything the test overwrites to fake a networked game; the finally
            // block restores it item by item.
            var before = driver.Invoke(() => Tuple.Create(Globals.GameBoard, Globals.CurrentPlayer, Globals.player1.Color, Globals.player2.Color, Globals.myColor));
            int answer = 1;
            List<string> asked = AnswerBoxes(() => answer);
            try
            {
                // Create on the network screen hosts a session; with the other player in, the game starts on the
                // game screen, the host playing Black and first (NetworkScreen.GetColors).
                driver.Invoke(() => { Globals.networkManager.LoadService(Globals.networkService); Globals.networkManager.HostGame(0); });
                // Hosting is asynchronous, so the test polls until the session appears, with
                // WaitFor's default 10 s limit.
                Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.networkSession) != null), "no session");
                // Sets the board, colors and screen on the game thread as a started network game
                // would have them, the host as Black and moving first. It returns the session so
                // the test can check later that it was disposed.
                NetworkSession session = driver.Invoke(() =>
                {
                    Globals.gameType = Globals.GameType.Networked;
                    Globals.player1.Color = Globals.myColor = Color.Black;
                    Globals.player2.Color = Color.White;
                    Globals.CurrentPlayer = Globals.player1;
                    Globals.GameBoard = new Board(driver.Game);
                    Globals.GameBoard.Initialize();
                    Globals.GameBoard.LoadContent();
                    Globals.gameState = Globals.GameState.Playing;
                    ScreenManager.JumpToScreenByName("GameScreen");
                    return Globals.networkSession;
                });

                driver.Click(MenuButtonX, ButtonsY);
                Assert.True(driver.WaitFor(() => driver.Invoke(() => asked.Count) > 0, 3000), "no quit box");
                Updates(2);
                Assert.Equal(new[] { "Quit Networking Game?|Are you sure you want to exit Networking Game?|Yes,No" }, driver.Invoke(() => asked.ToArray()));
                // After No the game screen stays, the game is still Networked and the session is
                // not disposed.
                Assert.Equal("GameScreen/Networked/False", driver.Invoke(() =>
                    ScreenManager.ActiveScreen.Name + "/" + Globals.gameType + "/" + session.IsDisposed));

                answer = 0;
                driver.Click(MenuButtonX, ButtonsY);
                // Count above one means a second box was asked; the Yes from that box is what
                // leaves the session.
                Assert.True(driver.WaitFor(() => driver.Invoke(() => asked.Count) > 1, 3000), "no second quit box");
                // After Yes the expected state is the main menu, Menu state, local single player,
                // SignIn network state, no current session, and the old session disposed.
                Assert.Equal("MainMenu/Menu/SinglePlayerLocal/SignIn/True/True", driver.Invoke(() => ScreenManager.ActiveScreen.Name + "/" +
                    Globals.gameState + "/" + Globals.gameType + "/" + Globals.currentNetworkState + "/" + (Globals.networkSession == null) + "/" + session.IsDisposed));
            }
            finally
            {
                driver.Invoke(() =>
                {
                    Guide.AnswerMessageBox = null;
                    // Cleans up a session that the Yes path may have left, so that no later test
                    // runs networked.
                    if (Globals.networkSession != null) Globals.networkSession.Dispose();
                    Globals.networkSession = null;
                    Globals.networkManager.Abort();
                    Globals.gameType = Globals.GameType.SinglePlayerLocal;
                    Globals.currentNetworkState = Globals.NetState.SignIn;
                    Globals.GameBoard = before.Item1;
                    Globals.CurrentPlayer = before.Item2;
                    Globals.player1.Color = before.Item3;
                    Globals.player2.Color = before.Item4;
                    Globals.myColor = before.Item5;
                });
                driver.ToMainMenu();
            }
        }

        [Fact]
        public void PointerLurkingInTheMainMenusCornerPopsTheAchievementOnce()
        {
            driver.ToMainMenu();
            Achievement lurker = driver.Invoke(() => Achievements.GetAchievements()["Lurker"]);
            // The original count and flag, saved so the finally block can restore them whatever
            // the test does.
            int countBefore = lurker.count;
            bool hadIt = lurker.hasAchievement;
            List<string> asked = AnswerBoxes(() => 0);
            try
            {
                // Sets the achievement's count and flag before the click so the corner can pop it
                // during this test.
                driver.Invoke(() => { lurker.count = -1; lurker.hasAchievement = false; });
                // (3, 3) lies in the top left corner of the 1280x720 window.
                driver.Click(3, 3);
                Assert.True(driver.WaitFor(() => driver.Invoke(() => asked.Count) > 0, 3000), "no achievement box");
                Updates(2);
                Assert.Equal(new[] { "Hooray for yous!|You did a cool thing: Lurker! |Ok" }, driver.Invoke(() => asked.ToArray()));
                // The hook answered 0, and the game stored that answer as the achievement box
                // result.
                Assert.Equal(0, driver.Invoke(() => Achievements.achievementBoxResult));
            }
            finally
            {
                // Moves the pointer out of the corner before the hook is removed.
                driver.Click(640, 30);
                driver.Invoke(() =>
                {
                    Guide.AnswerMessageBox = null;
                    lurker.count = countBefore;
                    lurker.hasAchievement = hadIt;
                    Achievements.achievementBoxResult = null;
                });
            }
        }

        [Fact]
        public void CampaignOutroPlaysItsClipThenLeavesAtItsEndOrOnAKey()
        {
            driver.ToMainMenu();
            Player currentBefore = driver.Invoke(() => Globals.CurrentPlayer);
            Screen outro = driver.Invoke(() => ScreenManager.GetScreenByName("CampaignOutroVideo"));
            // Video and VideoPlayer are named both in MonoGame and in the game's stand-in: reach them by reflection.
            Func<MediaState> state = () => driver.Invoke(() => { object player = Field(outro, "player"); return (MediaState)player.GetType().GetProperty("State").GetValue(player); });
            // ContentManager caches what it has loaded, so loading a clip name again returns the
            // same object the screen holds, and == compares those references.
            Func<string, object> clip = name => typeof(Microsoft.Xna.Framework.Content.ContentManager).GetMethod("Load")
                .MakeGenericMethod(typeof(VideoScreen).Assembly.GetType("Microsoft.Xna.Framework.Media.Video")).Invoke(driver.Game.Content, new object[] { name });
            try
            {
                // Where Game1 goes when a campaign game ends. The last level won: the won clip plays its 5 s, then the credits.
                Stopwatch watch = Stopwatch.StartNew();
                Assert.True(driver.Invoke(() =>
                {
                    Globals.player1.didJustWinCampaign = true;
                    Globals.CurrentPlayer = Globals.player1;
                    ScreenManager.JumpToScreenByName("CampaignOutroVideo");
                    return Field(outro, "video") == clip("Video/campaign outro 2");
                }));
                Assert.True(driver.WaitFor(() => state() == MediaState.Playing, 2000), "won clip not playing");
                Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name) == "Credits", 10000), "no credits");
                // The watch starts before the jump, so the credits must come after about the
                // clip's 5 s. The lower bound of 4500 ms leaves a little slack for timing.
                Assert.InRange(watch.ElapsedMilliseconds, 4500, 10000);
                // The outro clears the won flag, so a second visit does not play the won clip
                // again.
                Assert.False(driver.Invoke(() => Globals.player1.didJustWinCampaign));

                // Lost: the lost clip, which a key stops at once, back to the level select.
                Assert.True(driver.Invoke(() =>
                {
                    Globals.CurrentPlayer = Globals.player2;
                    ScreenManager.JumpToScreenByName("CampaignOutroVideo");
                    return Field(outro, "video") == clip("Video/campaign outro 1");
                }));
                Assert.True(driver.WaitFor(() => state() == MediaState.Playing, 2000), "lost clip not playing");
                watch.Restart();
                // Key returns only once the game has read the key down and up, so the screen has
                // handled it before the checks below.
                driver.Key("space");
                Assert.Equal("CampaignLevelSelect", driver.Invoke(() => ScreenManager.ActiveScreen.Name));
                Assert.Equal(MediaState.Stopped, state());
                // The screen left well before the clip could have ended, which shows the key ended
                // it.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 4000);
            }
            finally
            {
                driver.Invoke(() =>
                {
                    Globals.player1.didJustWinCampaign = false;
                    // Restores the current player that was saved at the start, because the test
                    // switched to player2.
                    Globals.CurrentPlayer = currentBefore;
                });
                driver.ToMainMenu();
            }
        }

        #region Helpers
        // The message boxes asked (title|text|buttons), answered by the test instead of a player.
        static List<string> AnswerBoxes(Func<int?> answer)
        {
            List<string> asked = new List<string>();
            // Replaces the game's box with a function that records title|text|buttons in order and
            // returns the test's answer in place of a player's.
            Guide.AnswerMessageBox = (title, text, buttons) =>
            {
                asked.Add(title + "|" + text + "|" + string.Join(",", buttons));
                return answer();
            };
            return asked;
        }

        static object Field(object owner, string name)
        {
            // Reads a private instance field by name.
            return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        // Each Invoke waits for the next update.
        void Updates(int count)
        {
            // Each Invoke runs in the next Update and waits for it, so count calls let at least
            // count updates pass.
            for (int i = 0; i < count; i++)
                driver.Invoke(() => 0);
        }
        #endregion
    }
}
