/*
 * Drives the running game through its front end the way a player would, with clicks and key
 * presses sent through the shared GameDriver. It checks the results by reading screen and Globals
 * state, much of it private fields fetched by reflection. Most tests start from a known menu state
 * through CloseRotary or OpenRotary. They wait with See because input takes effect on later game
 * updates, not at once. Tests that change Globals, trial mode, options, files or handlers undo
 * them in finally blocks, since every test in the Game collection works on the one game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LOA;
using Microsoft.Xna.Framework;
using ElementalEntrapment.Components;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Screen_Manager;
using Xunit;

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time and gives each class the collection's
    /// single GameDriver, so whatever one test leaves behind is where the next one starts.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameDriver driver;
        public MenuTests(GameDriver driver) { this.driver = driver; }

        // Trial row: four 200-wide labels 20 apart from x = 210, at y = 200; under a label without radio buttons, its Go button.
        static Point Label(int i) { return new Point(210 + 220 * i + 100, 235); }
        /// <summary>
        /// Example: Go(2), for the third item, is (750, 340), 105 pixels below its label point
        /// (750, 235).
        /// </summary>
        static Point Go(int i) { return new Point(210 + 220 * i + 100, 340); }

        [Fact]
        public void SplashAdvancesOnAClick()
        {
            CloseRotary();
            // Both the state and the screen are set, so the splash shows again even if an earlier
            // test left the game past it.
            driver.Invoke(() => { Globals.gameState = Globals.GameState.Splash; ScreenManager.JumpToScreenByName("Splash"); });
            // (900, 500) is also where Play sits on the main menu (see the next test), so the last
            // assert checks that the click leaving the splash is not handled a second time by the
            // menu.
            driver.Click(900, 500);
            Assert.True(See(() => Globals.gameState == Globals.GameState.Menu && Active() == "MainMenu"));
            Assert.False(driver.Invoke(() => RotaryEnabled()), "the same click also pressed Play");
        }

        [Fact]
        public void PlayOpensTheRotaryMenuAndEscapeClosesIt()
        {
            CloseRotary();
            driver.Click(900, 500);
            Assert.True(See(() => RotaryEnabled()));
            driver.Key("Escape");
            // Escape closes the rotary menu and re-enables Play; Return then reopens it from the
            // keyboard.
            Assert.True(See(() => !RotaryEnabled() && Field<bool>(MainMenu(), "playEnabled")));
            driver.Key("Return");
            Assert.True(See(() => RotaryEnabled()));
            driver.Key("Escape");
            Assert.True(See(() => !RotaryEnabled()));
        }

        [Fact]
        public void CustomGameGoesBackOrStartsTheGameChosen()
        {
            // SaveGlobals gives back an action that restores the Globals that starting a game
            // changes; Back runs it once the menu is reached.
            Action restore = driver.Invoke(GameDriver.SaveGlobals);
            try
            {
                OpenRotary();
                Pick(2);
                Assert.True(See(() => Active() == "CustomGameScreen"));
                // (1075, 650) goes back, so both the screen and the game state must return to the
                // menu.
                driver.Click(1075, 650);
                Assert.True(See(() => Active() == "MainMenu" && Globals.gameState == Globals.GameState.Menu));

                Pick(2);
                Assert.True(See(() => Active() == "CustomGameScreen"));
                // Two clicks change choices on the custom game screen and (775, 650) starts; the
                // asserts below pin the factions, grid and AI flags these clicks must produce.
                driver.Click(60, 260);
                driver.Click(260, 215);
                driver.Click(775, 650);
                Assert.True(See(() => Active() == "GameScreen" && Globals.gameState == Globals.GameState.Playing));
                Assert.Equal(Globals.FactionType.Nature, driver.Invoke(() => Globals.player1.Faction));
                Assert.Equal(Globals.FactionType.Rogue, driver.Invoke(() => Globals.player2.Faction));
                Assert.Equal(Globals.GridType.SixBySix, driver.Invoke(() => Globals.gridType));
                Assert.True(driver.Invoke(() => Globals.player2.IsAI && !Globals.player1.IsAI && Globals.GameBoard != null));
            }
            finally { Back(restore); }
        }

        [Fact]
        public void BuyingTheGameAddsTheCampaignToTheRotaryMenu()
        {
            // The menu built for trial mode is kept so finally can put that same object back.
            Screen trial = driver.Invoke(() => ScreenManager.GetScreenByName("MainMenu"));
            Assert.Equal(new[] { "Tutorial", "QuickPlay", "CustomGame", "Multiplayer" }, driver.Invoke(() => ItemNames(trial)));
            FieldInfo isTrial = typeof(Game1).GetField("isTrial", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                driver.Invoke(() => Guide.SimulateTrialMode = false);
                // Leaving trial mode makes the game build a new MainMenu, so the screen is
                // compared by reference, then its items, with Campaign now fourth of five.
                Assert.True(See(() => ScreenManager.GetScreenByName("MainMenu") != trial));
                Assert.Equal(new[] { "Tutorial", "QuickPlay", "CustomGame", "Campaign", "Multiplayer" },
                    driver.Invoke(() => ItemNames(ScreenManager.GetScreenByName("MainMenu"))));
            }
            finally
            {
                // All three are undone: the kept menu returns, the game's private isTrial is set
                // back to true and trial mode is simulated again, so later tests see the four-item
                // menu.
                driver.Invoke(() => { ScreenManager.ReplaceScreen(ref trial); isTrial.SetValue(driver.Game, true); Guide.SimulateTrialMode = true; });
                CloseRotary();
            }
        }

        [Fact]
        public void ShootingAnAnimalScoresAndTheBearResetsTheScore()
        {
            CloseRotary();
            // The menu spawns its animals and bears over time; the test waits until each list
            // holds at least one.
            Assert.True(See(() => Field<System.Collections.IList>(MainMenu(), "mFireballs").Count > 0
                && Field<System.Collections.IList>(MainMenu(), "bears").Count > 0));
            // Hold one animal, then the bear, still where the player will click: above y = 50, where none flies.
            Fireball animal = driver.Invoke(() => (Fireball)Field<System.Collections.IList>(MainMenu(), "mFireballs")[0]);
            Fireball bear = driver.Invoke(() => (Fireball)Field<System.Collections.IList>(MainMenu(), "bears")[0]);
            try
            {
                // Placing the animal at (300, -20) aims the click at (330, 20), 30 pixels right
                // and 40 down from that point.
                driver.Invoke(() => animal.Fire(new Vector2(300, -20), Vector2.Zero, Vector2.UnitX, 0));
                int before = driver.Invoke(() => Field<int>(MainMenu(), "count"));
                driver.Click(330, 20);
                // count is the score; any rise shows the hit scored.
                Assert.True(See(() => Field<int>(MainMenu(), "count") > before));

                driver.Invoke(() => bear.Fire(new Vector2(300, -20), Vector2.Zero, Vector2.UnitX, 3));
                driver.Click(330, 20);
                // Hitting the bear resets the score to zero instead of adding to it.
                Assert.True(See(() => Field<int>(MainMenu(), "count") == 0));
            }
            finally
            {
                driver.Invoke(() =>
                {
                    // Both go past the right edge, ScreenWidth + 1, so they are not left parked
                    // above the clicks of later tests.
                    animal.Fire(new Vector2(Globals.ScreenWidth + 1, 0), Vector2.Zero, Vector2.UnitX, 0);
                    bear.Fire(new Vector2(Globals.ScreenWidth + 1, 0), Vector2.Zero, Vector2.UnitX, 3);
                });
            }
        }

        [Fact]
        public void OptionsToggleMusicSoundFullScreenAndCheatsThenGoBack()
        {
            CloseRotary();
            // The device manager is read to check that full screen reached the graphics device,
            // not only Globals.
            GraphicsDeviceManager graphics = (GraphicsDeviceManager)driver.Game.Services.GetService(typeof(IGraphicsDeviceManager));
            Func<bool[]> options = () => new[] { Globals.MusicIsEnabled, Globals.SoundEffectsEnabled, Globals.FullScreenEnabled, Globals.CheatMode };
            bool[] found = driver.Invoke(options);
            // Round 0 toggles all four options and leaves by clicking (776, 484); round 1 toggles
            // them back and leaves with Escape, so the options end as found.
            for (int round = 0; round < 2; round++)
            {
                driver.Click(960, 100);
                Assert.True(See(() => ScreenManager.OptionsEnabled));
                for (int i = 0; i < 4; i++)
                    driver.Click(470, 235 + 50 * i);
                bool[] now = driver.Invoke(options);
                // Example: found {true, true, false, false} must read {false, false, true, true}
                // after round 0 and match found again after round 1.
                Assert.Equal(found.Select(b => round == 0 ? !b : b), now);
                Assert.True(See(() => graphics.IsFullScreen == Globals.FullScreenEnabled));
                // Requesting a track must leave MediaPlayer playing exactly when music is enabled.
                Assert.Equal(now[0], driver.Invoke(() => { Audio.PlayMusic("Sounds/Music/Parody"); return MediaPlayer.State == MediaState.Playing; }));
                if (round == 0) driver.Click(776, 484);
                else driver.Key("Escape");
                Assert.True(See(() => !ScreenManager.OptionsEnabled && Active() == "MainMenu"));
            }
            // Two full-screen toggles must leave the back buffer at 1280 by 720.
            Assert.Equal(new Point(1280, 720), driver.Invoke(() => driver.Game.GraphicsDevice.PresentationParameters.Bounds.Size));
        }

        [Fact]
        public void CreditsScrollTheCreditsFileThenReturnToTheMainMenu()
        {
            try
            {
                // Where the campaign's outro goes once the last level is won
                driver.Invoke(() => ScreenManager.JumpToScreenByName("Credits"));
                Screen credits = driver.Invoke(() => ScreenManager.ActiveScreen);
                int start = driver.Invoke(() => Field<int>(credits, "whereToBeginCredits"));
                // whereToBeginCredits falls as the credits scroll; a drop of over 30 within five
                // seconds shows movement.
                Assert.True(See(() => Field<int>(credits, "whereToBeginCredits") < start - 30));
                Assert.InRange(driver.Invoke(() => Field<int>(credits, "totalCreditsHeight")), 1, 1000);
                // The credits hand over to MainMenu by themselves; this wait allows 15 seconds.
                Assert.True(driver.WaitFor(() => driver.Invoke(() => Active() == "MainMenu"), 15000));
            }
            finally { CloseRotary(); }
        }

        [Fact]
        public void ACreditsLineWrappedOneCharacterBeforeItsEndTakesTwoRows()
        {
            string file = Path.GetTempFileName();
            try
            {
                Screen credits = driver.Invoke(() => ScreenManager.GetScreenByName("Credits"));
                int row = driver.Invoke(() =>
                {
                    ScreenManager.JumpToScreenByName("Credits");
                    SpriteFont font = Field<SpriteFont>(credits, "spriteFont");
                    string line = "x";
                    while (font.MeasureString(line).X < 800) line += "x";
                    File.WriteAllText(file, line + "y");
                    // Replacing the private files array makes the credits read only the temp file.
                    credits.GetType().GetField("files", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(credits, new[] { file });
                    // A row is taken as 1.5 times the alphabet's height in that font; the one line
                    // must count as two rows once the credits end.
                    return (int)(font.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZ").Y * 1.5);
                });
                Assert.True(See(() => Active() == "MainMenu" && Field<int>(credits, "totalCreditsHeight") == 2 * row));
            }
            finally { File.Delete(file); CloseRotary(); }
        }

        [Fact]
        public void ACustomGameRadioButtonTellsOfAKeyLetGoAndIsDeselected()
        {
            OpenRotary();
            Pick(2);
            Assert.True(See(() => Active() == "CustomGameScreen"));
            RadioButton button = driver.Invoke(() => Field<RadioButtonGroup>(ScreenManager.ActiveScreen, "sizeGroup").SelectedButton);
            List<Keys> up = new List<Keys>();
            try
            {
                // The button is made Selected, and the handler records each key released.
                driver.Invoke(() => { button.Selected = true; button.OnKeyUp = (sender, key, shift) => up.Add(key); });
                driver.Key("a");
                // One press of a must give exactly one key-up, Keys.A.
                Assert.Equal(new[] { Keys.A }, driver.Invoke(() => up.ToArray()));
                Assert.False(driver.Invoke(() => { button.Selected = false; return button.Selected; }));
            }
            finally
            {
                // Unhooking stops later key presses from reaching the test's list.
                driver.Invoke(() => button.OnKeyUp = null);
                CloseRotary();
            }
        }

        [Fact]
        public void TheSessionsBoxHoldsFiveNamesAndAfterAClearPicksAmongTheNewOnes()
        {
            driver.Invoke(() =>
            {
                BoxList box = new BoxList(driver.Game, Vector2.Zero);
                // The private slots array is read once; the test sets states on these slots both
                // before and after ClearBox.
                BoxListItem[] items = Field<BoxListItem[]>(box, "listItems");
                for (int i = 0; i < 6; i++)
                    box.AddItem("host" + i);
                // Six names go in but the box keeps five.
                Assert.Equal(5, box.ItemCount);
                items[3].state = BoxListItem.ItemState.Selected;
                box.Update();
                box.ClearBox();
                box.AddItem("again0");
                box.AddItem("again1");
                // After the clear, selecting slot 1 must yield the new name again1, not the name
                // selected before.
                items[1].state = BoxListItem.ItemState.Selected;
                box.Update();
                Assert.Equal("again1", box.Name(box.selectedItem));
            });
        }

        #region Helpers
        /// <summary>
        /// Polls the condition through driver.Invoke until it holds or 5000 ms pass; false on
        /// time-out, which callers assert.
        /// </summary>
        bool See(Func<bool> sight) { return driver.WaitFor(() => driver.Invoke(sight), 5000); }

        static string Active() { return ScreenManager.ActiveScreen.Name; }

        static MainMenu MainMenu() { return (MainMenu)ScreenManager.GetScreenByName("MainMenu"); }

        /// <summary>
        /// GetField returns null for a name not declared on the runtime type itself (private fields
        /// of base classes are not searched), and GetValue then throws NullReferenceException.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static bool RotaryEnabled() { return Field<rotary.RotaryMenu>(MainMenu(), "rotaryMenu").Enabled; }

        static string[] ItemNames(Screen menu)
        {
            // Names in menu order, since the trial and full menus are compared in order.
            var items = Field<System.Collections.Generic.List<rotary.RotaryMenuItem>>(Field<rotary.RotaryMenu>(menu, "rotaryMenu"), "items");
            return items.Select(item => item.Name).ToArray();
        }

        /// <summary>To the main menu, with neither the options nor the rotary menu open.</summary>
        void CloseRotary()
        {
            // Options is closed first so the main menu takes input.
            driver.Invoke(ScreenManager.DisableOptionsScreen);
            driver.ToMainMenu();
            // playEnabled is false while the rotary menu is open, and Escape closes it.
            if (!driver.Invoke(() => Field<bool>(MainMenu(), "playEnabled")))
                driver.Key("Escape");
            Assert.True(See(() => !RotaryEnabled()));
        }

        void OpenRotary()
        {
            CloseRotary();
            // Clicks Play.
            driver.Click(900, 500);
            Assert.True(See(() => RotaryEnabled()));
        }

        /// <summary>Clicks the item's label and its Go button.</summary>
        void Pick(int item)
        {
            Point p = Label(item);
            driver.Click(p.X, p.Y);
            p = Go(item);
            driver.Click(p.X, p.Y);
        }

        /// <summary>Back to the main menu, its rotary menu closed, Globals as they were.</summary>
        void Back(Action restore)
        {
            CloseRotary();
            driver.Invoke(restore);
        }

        #endregion
    }
}
