/*
 * Plays the campaign through GameDriver with trial mode off and checks which levels open, which
 * screen follows a won or lost level, and what a save and a restart keep. The constructor
 * snapshots the player records, achievements and settings on the game thread. Dispose turns trial
 * mode back on with a fresh main menu, then Restore writes the snapshot back. EnterCampaign,
 * PlayLevel and WinLevel chain the menu clicks, the intro skip, a one-move win and the outro skip.
 * The restart test starts a second copy of the game as its own process and steers it with xdotool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Screen_Manager;
using Xunit;

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// The campaign of the bought game (faction, level, intro, a game against the computer,
    /// outro, next level or credits) and the save file that keeps it over a restart.
    /// </summary>
    [Collection("Game")]
    public class CampaignTests : IDisposable
    {
        /// <summary>
        /// These flags find the private instance fields and properties that the reflection calls
        /// read and write.
        /// </summary>
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        readonly GameDriver driver;

        // What a campaign changes, put back after each test
        Player player1, player2;
        bool player1Moves;
        Dictionary<string, Achievement> achievements;
        bool music, sounds, fullScreen, cheats, firstTime;
        Globals.AIDifficulty difficulty;
        Globals.GameType gameType;
        Globals.ArrangementType arrangement;
        Globals.GridType grid;
        Board board;

        public CampaignTests(GameDriver driver)
        {
            this.driver = driver;
            // The game is brought to the main menu before the snapshot, so the snapshot is taken
            // from a settled state.
            driver.ToMainMenu();
            driver.Invoke(() =>
            {
                // The records are copied rather than referenced because tests change them in
                // place, for example MaxCampaignLevelNature.
                player1 = Copy(Globals.player1);
                player2 = Copy(Globals.player2);
                // Who was to move is kept as a flag, because the restored players are new copies
                // and the old reference would match neither.
                player1Moves = Globals.CurrentPlayer == Globals.player1;
                // Each achievement is copied under its key so that later changes to its count or
                // flag do not reach the snapshot.
                achievements = Achievements.GetAchievements().ToDictionary(a => a.Key, a => Copy(a.Value));
                music = Globals.MusicIsEnabled; sounds = Globals.SoundEffectsEnabled;
                fullScreen = Globals.FullScreenEnabled; cheats = Globals.CheatMode; firstTime = Globals.FirstTime;
                difficulty = Globals.AIdifficulty; gameType = Globals.gameType;
                arrangement = Globals.BoardArrangement; grid = Globals.gridType; board = Globals.GameBoard;
                // An achievement unlocked by a win shows a box: close it at once
                Guide.AnswerMessageBox = (title, text, buttons) => 0;
            });
        }

        public void Dispose()
        {
            driver.Invoke(() =>
            {
                // Trial mode goes back on, the box hook is removed, a new MainMenu replaces the
                // current screen and the game's private isTrial is set, all before returning to
                // the menu and restoring.
                Guide.SimulateTrialMode = true;
                Guide.AnswerMessageBox = null;
                Screen trialMenu = new MainMenu(driver.Game.GraphicsDevice, driver.Game, true);
                ScreenManager.ReplaceScreen(ref trialMenu);
                typeof(Game1).GetField("isTrial", Hidden).SetValue(driver.Game, true);
            });
            driver.ToMainMenu();
            driver.Invoke(Restore);
        }

        void Restore()
        {
            // Restore copies the snapshot again so the stored one stays unchanged, since Restore
            // runs inside the restart test and once more in Dispose.
            Globals.player1 = Copy(player1);
            Globals.player2 = Copy(player2);
            Globals.CurrentPlayer = player1Moves ? Globals.player1 : Globals.player2;
            foreach (var a in achievements)
                Achievements.GetAchievements()[a.Key] = Copy(a.Value);
            Globals.MusicIsEnabled = music; Globals.SoundEffectsEnabled = sounds;
            Globals.FullScreenEnabled = fullScreen; Globals.CheatMode = cheats; Globals.FirstTime = firstTime;
            Globals.AIdifficulty = difficulty; Globals.gameType = gameType;
            Globals.BoardArrangement = arrangement; Globals.gridType = grid; Globals.GameBoard = board;
        }

        static T Copy<T>(T thing)
        {
            // MemberwiseClone is protected and so is called by reflection. The clone shares every
            // reference field with the original except the int[] fields of T, which get their own
            // arrays.
            T copy = (T)typeof(object).GetMethod("MemberwiseClone", Hidden).Invoke(thing, null);
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (field.GetValue(copy) is int[] array)
                    field.SetValue(copy, array.Clone());
            return copy;
        }

        [Fact]
        public void WonLevelOpensTheNextShowsTheOutroThenTheNextLevelsIntro()
        {
            // With MaxCampaignLevelNature at 0 only the first level is open.
            driver.Invoke(() => Globals.player1.MaxCampaignLevelNature = 0);
            EnterCampaign(1);
            // Choosing Nature makes the computer's side Rogue.
            Assert.Equal(Globals.FactionType.Rogue, driver.Invoke(() => Globals.player2.Faction));
            Assert.Equal(1, LevelsOpen());

            WinLevel(0);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignLevelSelect"));
            Assert.Equal(2, LevelsOpen());
            Assert.Equal(1, driver.Invoke(() => Globals.player1.MaxCampaignLevelNature));
            // Level 1, opened by the win, can now be chosen and its intro plays.
            PlayLevel(1);
        }

        [Fact]
        public void ReplayedEarlierLevelWonOpensNoLevel()
        {
            // With the highest level at 2, three levels are open.
            driver.Invoke(() => Globals.player1.MaxCampaignLevelNature = 2);
            EnterCampaign(1);
            Assert.Equal(3, LevelsOpen());
            WinLevel(0);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignLevelSelect"));
            // Winning level 0 again leaves both the open levels and the highest level at 2.
            Assert.Equal(3, LevelsOpen());
            Assert.Equal(2, driver.Invoke(() => Globals.player1.MaxCampaignLevelNature));
        }

        [Fact]
        public void WithEveryLevelOpenOnlyTheLastLevelWonShowsTheCredits()
        {
            EnterCampaign(0);
            // Level 8 returns to level select after its outro; only level 9 leads on to the
            // credits.
            WinLevel(8);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignLevelSelect"));
            WinLevel(9);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "Credits"));
            driver.Key("space");
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "MainMenu"));
        }

        [Fact]
        public void LevelIntroStepsTheCharactersOnceASecond()
        {
            EnterCampaign(3);
            // The first level of the Rogue campaign is chosen.
            driver.Click(160, 115);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignIntroVideo"));
            // The intro is left to run for 2.5 s to see it still showing and its characters moved.
            Thread.Sleep(2500);
            Assert.Equal("CampaignIntroVideo", driver.Invoke(() => ScreenManager.ActiveScreen.Name));
            // Starting from 128 at 50 pixels a step, the range allows 2 to 4 steps, that is x from
            // 228 to 328, to absorb timing slack.
            Assert.InRange(driver.Invoke(() => ((Vector2)typeof(CampaignIntroVideoScreen).GetField("imagePositionYou", Hidden)
                .GetValue(ScreenManager.ActiveScreen)).X), 128 + 50 * 2, 128 + 50 * 4);
        }

        [Fact]
        public void LostLevelReturnsToLevelSelectWithNothingOpened()
        {
            // With nothing above level 0 open in Oil, only one level is listed.
            driver.Invoke(() => Globals.player1.MaxCampaignLevelOil = 0);
            EnterCampaign(2);
            PlayLevel(0);
            // Taking the lone piece joins the computer's pieces: the computer wins
            driver.Arrange("M.......",
                           "........",
                           "....M...",
                           "........",
                           "....T...",
                           "........",
                           "........",
                           "TT......");
            // Column 4 holds two pieces, so (4, 2) goes two squares and takes the T on (4, 4). The
            // T pieces left on (0, 7) and (1, 7) touch and the M pieces do not, so player2 wins.
            MovePiece(new Point(4, 2), new Point(4, 4));
            Assert.True(See(() => Globals.gameState == Globals.GameState.GameOver && Game1.winner == Globals.player2.Color));

            driver.Key("Return");
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignOutroVideo"));
            driver.Key("space");
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignLevelSelect"));
            // A loss opens no level and leaves the highest Oil level at 0.
            Assert.Equal(1, LevelsOpen());
            Assert.Equal(0, driver.Invoke(() => Globals.player1.MaxCampaignLevelOil));
        }

        [Fact]
        public void ProgressSettingsAndAchievementsSurviveARestart()
        {
            // A fresh directory, named with a GUID, keeps the second run away from any other save.
            string home = Path.Combine(Path.GetTempPath(), "fitg-restart-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(home, "FunInTheGulf", "save.xml");
            try
            {
                driver.Invoke(() =>
                {
                    Globals.player1.GamerTag = "Saver";
                    Globals.player1.Faction = Globals.FactionType.Oil;
                    Globals.player1.MaxCampaignLevelOil = 3;
                    Globals.player1.LevelScoresOil[2] = 17;
                    Globals.CheatMode = true;
                    Globals.MusicIsEnabled = false;
                    Achievements.GetAchievements()["Getting There"].hasAchievement = true;
                    Achievements.GetAchievements()["Getting There"].count = 1;
                    Achievements.GetAchievements()["Fun Buttonin'"].count = 3;
                    // After saving, Restore puts the in-memory values back, so the Load below must
                    // bring the changed ones back from the file.
                    MasterSave.Save(file);
                    Restore();
                });
                // The write time is taken before the second run so a later one proves the game
                // wrote the file itself.
                DateTime saved = File.GetLastWriteTimeUtc(file);

                // The game reads it at start and writes it again when the player exits
                RunTheGameAndExit(home);
                Assert.True(File.GetLastWriteTimeUtc(file) > saved, "the game did not save on exit");

                driver.Invoke(() =>
                {
                    // The file read here is the one the second run wrote back on exit.
                    MasterSave.Load(file);
                    Player p = Globals.player1;
                    Assert.Equal(new object[] { "Saver", Globals.FactionType.Oil, 3, 17, 9 },
                        new object[] { p.GamerTag, p.Faction, p.MaxCampaignLevelOil, p.LevelScoresOil[2], p.MaxCampaignLevelNature });
                    Assert.True(Globals.CheatMode);
                    Assert.False(Globals.MusicIsEnabled);
                    Assert.True(Achievements.GetAchievements()["Getting There"].hasAchievement);
                    Assert.Equal(3, Achievements.GetAchievements()["Fun Buttonin'"].Count);
                    Assert.False(Achievements.GetAchievements()["Fun Buttonin'"].hasAchievement);
                });
            }
            finally
            {
                // The directory is removed even when an assertion failed.
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
            driver.Key("Shift_L");   // the test game's window back in front
        }

        [Fact]
        public void AchievementMadeWithSavedProgressShowsNoBox()
        {
            // The hook records the text of any box shown; constructing these two achievements must
            // show none.
            List<string> boxes = new List<string>();
            driver.Invoke(() =>
            {
                Guide.AnswerMessageBox = (title, text, buttons) => { boxes.Add(text); return 0; };
                new Achievement("Getting There", 1, true, 1);
                new Achievement("Game Loser", 0, false, 1);
            });
            Assert.Empty(boxes);
        }

        #region Playing the campaign

        bool See(Func<bool> sight)
        {
            // Polls the condition on the game thread until it holds, with WaitFor's default time
            // limit.
            return driver.WaitFor(() => driver.Invoke(sight));
        }

        /// <summary>Main menu, Play, Campaign, a faction (0 Conservation, 1 Nature, 2 Oil, 3 Rogue), Go.</summary>
        void EnterCampaign(int faction)
        {
            // Trial mode is switched off and the test waits until the game's own isTrial field
            // follows.
            driver.Invoke(() => Guide.SimulateTrialMode = false);
            Assert.True(See(() => !(bool)typeof(Game1).GetField("isTrial", Hidden).GetValue(driver.Game)));
            driver.ToMainMenu();
            // Play is at (976, 506) and the Campaign item at (860, 235). Faction radios are 45
            // pixels apart from y = 285 at x = 780, so Oil (2) is at (780, 375). Go is at (860,
            // 520).
            driver.Click(976, 506);
            driver.Click(860, 235);
            driver.Click(780, 285 + 45 * faction);
            driver.Click(860, 520);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignLevelSelect"));
        }

        int LevelsOpen()
        {
            // Level select holds one menu item per open level: a highest level of 0 gives 1 item
            // and 2 gives 3, as the tests expect.
            return driver.Invoke(() => ((List<MenuItem>)typeof(MenuWithItems).GetField("MenuItems", Hidden)
                .GetValue(ScreenManager.ActiveScreen)).Count);
        }

        /// <summary>Picks a level, watches its intro a moment, skips the rest of it.</summary>
        void PlayLevel(int level)
        {
            // Levels are listed 50 pixels apart from y = 115, so level 8 is clicked at (160, 515).
            driver.Click(160, 115 + 50 * level);
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignIntroVideo"));
            // A short wait shows the intro stays up on its own and the chosen level is already
            // recorded.
            Thread.Sleep(300);
            Assert.Equal("CampaignIntroVideo", driver.Invoke(() => ScreenManager.ActiveScreen.Name));
            Assert.Equal(level, driver.Invoke(() => Globals.player1.CurrentCampaignLevel));
            driver.Key("space");
            Assert.True(See(() => Globals.gameState == Globals.GameState.Playing && ScreenManager.ActiveScreen.Name == "GameScreen"));
        }

        /// <summary>Plays the level, wins it in one move, goes on from the game over to the outro and past it.</summary>
        void WinLevel(int level)
        {
            PlayLevel(level);
            // The mover has 'M' pieces on (0, 0) and (3, 0); the other side has 'T' pieces on (0,
            // 7) and (7, 7), which lie apart.
            driver.Arrange("M..M....",
                           "........",
                           "........",
                           "........",
                           "........",
                           "........",
                           "........",
                           "T......T");
            // Row 0 holds two pieces, so (3, 0) goes two squares to (1, 0), next to (0, 0), and
            // joins the mover's pieces.
            MovePiece(new Point(3, 0), new Point(1, 0));
            Assert.True(See(() => Globals.gameState == Globals.GameState.GameOver && Game1.winner == Globals.player1.Color));
            driver.Key("Return");
            Assert.True(See(() => ScreenManager.ActiveScreen.Name == "CampaignOutroVideo"));
            driver.Key("space");
        }

        /// <summary>Clicks a piece, then the square it goes to (the board is drawn at 131, 75).</summary>
        void MovePiece(Point from, Point to)
        {
            // The tile size is fixed for an 8x8 board, the size these campaign games are arranged
            // on, and BoardPixels is read directly.
            int tile = Globals.BoardPixels / 8;
            driver.Click(131 + from.X * tile + tile / 2, 75 + from.Y * tile + tile / 2);
            driver.Click(131 + to.X * tile + tile / 2, 75 + to.Y * tile + tile / 2);
        }

        #endregion

        #region A second run of the game

        /// <summary>
        /// Starts the game as its own program, skips to the main menu and exits with its button and the box's Yes.
        /// Its frames are not seen from here: each step is repeated, held long, until the game has gone.
        /// </summary>
        static void RunTheGameAndExit(string dataHome)
        {
            // The game's executable is started from next to the test assembly, with that folder as
            // its working directory.
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "FunInTheGulf"))
            {
                WorkingDirectory = AppContext.BaseDirectory,
                UseShellExecute = false
            };
            // XDG_DATA_HOME points the second run at the temporary directory, so its save file is
            // the one this test prepared.
            start.Environment["XDG_DATA_HOME"] = dataHome;
            using (Process game = Process.Start(start))
            {
                try
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    // The loop stops when the game has exited or after 60 s.
                    while (!game.HasExited && watch.ElapsedMilliseconds < 60000)
                    {
                        // This is the first visible window of the process; it stays empty until
                        // the window appears.
                        string window = Xdo("search --onlyvisible --pid " + game.Id).Split('\n')[0];
                        if (window == "")
                        {
                            Thread.Sleep(200);
                            continue;
                        }
                        Xdo("windowfocus --sync " + window);

                        // SDL shows the box from a process of its own, over the middle of the screen,
                        // its buttons (Yes, No) side by side in the middle of its bottom
                        Xdo("mousemove 640 256");
                        // The window under the pointer is found, and its position and size are
                        // read in KEY=VALUE form.
                        string under = Shell(Xdo("getmouselocation --shell"))["WINDOW"];
                        Dictionary<string, string> box = Shell(Xdo("getwindowgeometry --shell " + under));
                        // A different window narrower than 1280 is taken as the box. The click
                        // lands 45 pixels left of its bottom middle and 28 above its bottom edge:
                        // a box at X 440, Y 200, 400 wide and 150 high is clicked at (595, 322).
                        if (under != window && int.Parse(box["WIDTH"]) < 1280)
                            Xdo("mousemove " + (int.Parse(box["X"]) + int.Parse(box["WIDTH"]) / 2 - 45) + " "
                                + (int.Parse(box["Y"]) + int.Parse(box["HEIGHT"]) - 28) + " click 1");
                        else
                        {
                            // Past the intro clips and the splash, then the exit button of the main menu
                            Xdo("keydown space sleep 0.4 keyup space");
                            // --window makes the coordinates relative to the game's window. The
                            // button is held 0.4 s so the game sees it pressed.
                            Xdo("mousemove --window " + window + " 1040 100 mousedown 1 sleep 0.4 mouseup 1");
                        }
                        // There is a short pause before the next attempt.
                        Thread.Sleep(300);
                    }
                    Assert.True(game.HasExited, "the game did not exit");
                }
                finally
                {
                    // Kill(true) ends the process and any processes it started.
                    if (!game.HasExited)
                        game.Kill(true);
                }
            }
        }

        static Dictionary<string, string> Shell(string lines)
        {
            // Only KEY=VALUE lines are kept, as key and the text up to a second '=', if there is
            // one. A repeated key would make ToDictionary throw.
            return lines.Split('\n').Where(l => l.Contains('=')).ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
        }

        static string Xdo(string args)
        {
            // Output is redirected so it can be returned; errors are redirected so they are not
            // shown.
            ProcessStartInfo info = new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                // Reading the output to its end before WaitForExit keeps a full output pipe from
                // blocking xdotool.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // The output is trimmed so a lone window id compares cleanly and an empty result
                // becomes "".
                return output.Trim();
            }
        }

        #endregion
    }
}
