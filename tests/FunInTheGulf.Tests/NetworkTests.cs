/*
 * Plays system link games between the running game and a second NetworkSession that the test holds
 * in its own process, checking hosting, joining, the move exchange and how the game reports a lost
 * or vanished session. The game is driven by clicks and keys through GameDriver. The test's
 * session is pumped by hand with Update and swaps packets of Int32 values through Send and
 * Receive: a message type first, then its arguments. The constructor gives the run its own port,
 * answers message boxes and snapshots Globals. Dispose, called by xUnit after each test, closes
 * the test's session and puts all three back.
 */
using System;
using System.Reflection;
using LOA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Screen_Manager;
using Tomahawk.Runtime.Networking;
using Xunit;

namespace FunInTheGulf.Tests
{
    /// <summary>
    /// The running game is one copy of a system link game; the test plays the other copy
    /// with its own NetworkSession in this process, over loopback.
    /// </summary>
    [Collection("Game")]
    public class NetworkTests : IDisposable
    {
        readonly GameDriver driver;
        /// <summary>
        /// Saved so Dispose can restore the variable, null included.
        /// </summary>
        readonly string oldPort = Environment.GetEnvironmentVariable("FITG_NET_PORT");
        readonly PacketWriter writer = new PacketWriter();
        readonly PacketReader reader = new PacketReader();
        /// <summary>
        /// The previous message box hook, put back in Dispose.
        /// </summary>
        readonly Func<string, string, System.Collections.Generic.IList<string>, int?> oldAnswer = Guide.AnswerMessageBox;
        readonly Action restoreGlobals;
        /// <summary>
        /// The test's own session; null until a test creates or joins one.
        /// </summary>
        NetworkSession other;

        public NetworkTests(GameDriver driver)
        {
            this.driver = driver;
            // A port of this run's own: no other copy on the machine is found or finds us.
            Environment.SetEnvironmentVariable("FITG_NET_PORT", (20000 + Environment.ProcessId % 10000 * 4).ToString());
            // A first win unlocks an achievement, shown in a message box: dismissed here.
            Guide.AnswerMessageBox = (title, text, buttons) => null;
            driver.ToMainMenu();
            // Captures the player, board and grid Globals the tests overwrite and returns a
            // closure that writes them back; Dispose runs it.
            restoreGlobals = driver.Invoke(() =>
            {
                Color color1 = Globals.player1.Color, color2 = Globals.player2.Color;
                Globals.FactionType faction1 = Globals.player1.Faction, faction2 = Globals.player2.Faction;
                bool ai1 = Globals.player1.IsAI, ai2 = Globals.player2.IsAI, firstTime = Globals.FirstTime;
                Player current = Globals.CurrentPlayer;
                Board board = Globals.GameBoard;
                Globals.GridType grid = Globals.gridType;
                Globals.ArrangementType arrangement = Globals.BoardArrangement;
                return (Action)(() =>
                {
                    Globals.player1.Color = color1;
                    Globals.player2.Color = color2;
                    Globals.player1.Faction = faction1;
                    Globals.player2.Faction = faction2;
                    Globals.player1.IsAI = ai1;
                    Globals.player2.IsAI = ai2;
                    Globals.FirstTime = firstTime;
                    Globals.CurrentPlayer = current;
                    Globals.GameBoard = board;
                    Globals.gridType = grid;
                    Globals.BoardArrangement = arrangement;
                });
            });
        }

        public void Dispose()
        {
            // other stays null when a test fails before making one.
            if (other != null)
                other.Dispose();
            Environment.SetEnvironmentVariable("FITG_NET_PORT", oldPort);
            Guide.AnswerMessageBox = oldAnswer;
            driver.Invoke(restoreGlobals);
            driver.ToMainMenu();
        }

        [Fact]
        public void GameHostsTheOtherJoinsAndTheHostWinsWithTheWinButton()
        {
            OpenNetworkScreen();
            // Create waits for a running search: the player sees "No Games available.." first.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => (bool)Field(Screen("NetworkScreen"), "DrawNoSessionAvailable")), 5000));
            // (956, 632) creates a session; the game then hosts and waits in the FindPlayer state.
            driver.Click(956, 632);
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.currentNetworkState == Globals.NetState.FindPlayer && Globals.networkSession != null)));
            // The host's wait for a second player counts down; back in its lobby, the service handles each event once.
            FieldInfo timeOut = typeof(NetworkService).GetField("serverTimeOut", BindingFlags.NonPublic | BindingFlags.Instance);
            // A value below 60 within three seconds shows the host's timer running.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => (float)timeOut.GetValue(Globals.networkService) < 60), 3000), "the host's wait did not count down");
            driver.Invoke(() => Globals.networkService.EnterLobby());
            // Entering the lobby again must not add a second GameStarted handler: exactly one may
            // remain.
            Assert.Single(driver.Invoke(() => ((Delegate)Field(Globals.networkSession, "GameStarted")).GetInvocationList()));

            // Searching with the same properties and one local gamer must find only the game's
            // session, hosted under the gamertag both copies share as they run under the same
            // signed-in gamer.
            AvailableNetworkSessionCollection found = NetworkSession.EndFind(NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, Properties(), null, null));
            Assert.Equal(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, Assert.Single(found).HostGamertag);
            other = NetworkSession.EndJoin(NetworkSession.BeginJoin(found[0], null, null));

            // The host's first packet: type faction with a value of 1 or 2.
            int[] faction = Receive(2);
            Assert.Equal((int)Globals.MessageType.faction, faction[0]);
            Assert.InRange(faction[1], 1, 2);
            // Readying the other copy lets the host start; WaitForGameStart waits out the
            // countdown.
            other.LocalGamers[0].IsReady = true;
            WaitForGameStart();
            Assert.Equal(NetworkSessionState.Playing, other.SessionState);

            // The host plays Black, which moves first; the other copy (White) helps it to a quick win.
            int[][] moves =
            {
                new[] { 1, 0, 3, 2 }, new[] { 7, 5, 5, 5 }, new[] { 2, 0, 3, 1 }, new[] { 0, 2, 3, 2 }, new[] { 6, 0, 4, 2 },
                new[] { 7, 2, 5, 0 }, new[] { 4, 0, 4, 3 }, new[] { 5, 0, 3, 0 }, new[] { 4, 3, 4, 6 }, new[] { 0, 1, 3, 1 },
                new[] { 4, 2, 4, 5 }
            };
            // Even indices are the game's moves, made by clicks and checked against the packet it
            // sends; odd ones come from the other copy. Of the eleven, the game plays six, and its
            // last, index 10, ends the game.
            for (int i = 0; i < moves.Length; i++)
            {
                if (i % 2 == 0)
                    Assert.Equal(moves[i], PlayOnGame(moves[i]));
                else
                    SendToGame(moves[i]);
            }

            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.gameState == Globals.GameState.GameOver)));
            // The host played Black, so Black wins.
            Assert.Equal(Color.Black, driver.Invoke(() => Game1.winner));
            // What Game1 asks to show the win button rather than the loser's.
            Assert.True(driver.Invoke(() => Globals.GameBoard.CheckForVictory() == Globals.player1.Color));

            // Return must leave the session: the other copy then sees no remote gamers and the
            // game type falls back to SinglePlayerLocal.
            driver.Key("Return");
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "MainMenu" && Globals.networkSession == null)));
            Assert.True(driver.WaitFor(() => { other.Update(); return other.RemoteGamers.Count == 0; }), "the other copy did not see the host leave");
            Assert.Equal(Globals.GameType.SinglePlayerLocal, driver.Invoke(() => Globals.gameType));
        }

        [Fact]
        public void GameJoinsAListedSessionPlaysAndReportsTheHostLeaving()
        {
            // Here the other copy hosts, with room for two and ready at once, so only the game has
            // to become ready.
            other = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink, Gamer.SignedInGamers, 2, 0, Properties(), null, null));
            other.LocalGamers[0].IsReady = true;

            OpenNetworkScreen();
            SelectListedSession();
            // (323, 632) joins the selected session.
            driver.Click(323, 632);
            Assert.True(driver.WaitFor(() => { other.Update(); return other.AllGamers.Count == 2; }), "the game did not join");
            // The host's faction packet comes after the client has seen both gamers: the client waits for it.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.networkSession != null && Globals.networkSession.AllGamers.Count == 2)));
            driver.Invoke(() => { });
            // Faction value 2 from the host must leave the game's players as Nature and Rogue, and
            // the game ready.
            Send((int)Globals.MessageType.faction, 2);
            Assert.True(driver.WaitFor(() => { other.Update(); return other.RemoteGamers[0].IsReady; }), "the game did not get ready");
            Assert.Equal(new[] { Globals.FactionType.Nature, Globals.FactionType.Rogue }, driver.Invoke(() => new[] { Globals.player1.Faction, Globals.player2.Faction }));
            other.StartGame();
            WaitForGameStart();

            // The game joined as White; the host (Black) moves first.
            SendToGame(new[] { 1, 0, 3, 2 });
            Assert.Equal(new[] { 7, 5, 5, 5 }, PlayOnGame(new[] { 7, 5, 5, 5 }));

            // Disposing the host mid-game must bring up BusyNetwork with the left message; Return
            // then goes to the menu without a session.
            other.Dispose();
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "BusyNetwork")));
            Assert.Equal("Network player left", driver.Invoke(() => Globals.NetworkErrorMessage));
            driver.Key("Return");
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "MainMenu" && Globals.networkSession == null &&
                Globals.gameType == Globals.GameType.SinglePlayerLocal)));
        }

        [Fact]
        public void JoiningASessionThatEndedAfterItWasListedShowsTheNetworkErrorAndEscapeLeavesTheLobby()
        {
            // A session that is listed but gone by join time; it is never made ready.
            other = NetworkSession.EndCreate(NetworkSession.BeginCreate(NetworkSessionType.SystemLink, Gamer.SignedInGamers, 2, 0, Properties(), null, null));

            OpenNetworkScreen();
            SelectListedSession();
            // Disposed after the listing and before the join click.
            other.Dispose();
            driver.Click(323, 632);
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "BusyNetwork")));
            Assert.StartsWith("Session not found.", driver.Invoke(() => Globals.NetworkErrorMessage));
            Assert.Null(driver.Invoke(() => Globals.networkSession));

            // (640, 603) dismisses the error; the game returns to signing in and searching again.
            driver.Click(640, 603);
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "MainMenu" &&
                Globals.currentNetworkState == Globals.NetState.SignIn && Globals.SearchSessions)));

            // Reopening the network screen checks the lobby still opens and that Escape leaves it.
            OpenNetworkScreen();
            driver.Key("Escape");
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "MainMenu" &&
                Globals.gameState == Globals.GameState.Menu && Globals.gameType == Globals.GameType.SinglePlayerLocal)));
        }

        #region The player's way

        // Main menu: Play, Multiplayer, The Network, Go.
        void OpenNetworkScreen()
        {
            object menu = driver.Invoke(() => ScreenManager.ActiveScreen);
            // (976, 506) is Play, clicked only when the rotary menu is not already open.
            if (driver.Invoke(() => (bool)Field(menu, "playEnabled")))
                driver.Click(976, 506);
            rotary.RotaryMenuItem multiplayer = driver.Invoke(() =>
                ((System.Collections.Generic.List<rotary.RotaryMenuItem>)Field(Field(menu, "rotaryMenu"), "items")).Find(item => item.Name == "Multiplayer"));
            Vector2 at = driver.Invoke(() => multiplayer.Position);
            // These clicks are offsets from the Multiplayer item's position: its label at +100,
            // +35, then, once active, +15, +135 and Go at +100, +230.
            driver.Click((int)at.X + 100, (int)at.Y + 35);
            Assert.True(driver.WaitFor(() => driver.Invoke(() => multiplayer.IsActive), 3000), "Multiplayer did not open");
            driver.Click((int)at.X + 15, (int)at.Y + 135);
            driver.Click((int)at.X + 100, (int)at.Y + 230);
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ScreenManager.ActiveScreen.Name == "NetworkScreen" &&
                Globals.currentNetworkState == Globals.NetState.actionUser && Globals.gameType == Globals.GameType.Networked)));
        }

        // The first line of "Available Sessions", once the screen's search has listed the test's session.
        void SelectListedSession()
        {
            object list = driver.Invoke(() => Field(Screen("NetworkScreen"), "AvailableSessionsList"));
            // Allows 15 seconds for the screen's search to list exactly one session.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => ((BoxList)list).ItemCount == 1), 15000), "the session was not listed");
            Assert.Equal(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, driver.Invoke(() => ((BoxList)list).Name(0)));
            // (300, 127) is the list's first line.
            driver.Click(300, 127);
            Assert.Equal(0, driver.Invoke(() => ((BoxList)list).selectedItem));
        }

        void WaitForGameStart()
        {
            Assert.True(driver.WaitFor(() =>
            {
                // The other session only advances when Update is called, so every poll pumps it.
                other.Update();
                return driver.Invoke(() => ScreenManager.ActiveScreen.Name == "GameScreen" && Globals.gameState == Globals.GameState.Playing);
            }, 8000), "the countdown did not start the game");
        }

        // A move made with two clicks on the game's board; returns the move packet that reached the other copy.
        int[] PlayOnGame(int[] move)
        {
            // Clicks count only on the game's own turn.
            Assert.True(driver.WaitFor(() => driver.Invoke(() => Globals.CurrentPlayer.Color == Globals.myColor)), "not the game's turn");
            // Cell centres are x = 131 + 75 × column + 37 and y = 75 + 75 × row + 37; move {1, 0,
            // 3, 2} clicks (243, 112) then (393, 262).
            driver.Click(131 + move[0] * 75 + 37, 75 + move[1] * 75 + 37);
            driver.Click(131 + move[2] * 75 + 37, 75 + move[3] * 75 + 37);
            // A move packet is the type and four coordinates: five Int32 values.
            int[] packet = Receive(5);
            Assert.Equal((int)Globals.MessageType.move, packet[0]);
            return new[] { packet[1], packet[2], packet[3], packet[4] };
        }

        // A move of the other copy: the game plays it on its board and its turn comes.
        void SendToGame(int[] move)
        {
            // netColor is the colour the remote side plays; its pieces show as 'B' or 'W' in the
            // board's char array.
            char mover = driver.Invoke(() => Globals.netColor == Color.Black ? 'B' : 'W');
            Send((int)Globals.MessageType.move, move[0], move[1], move[2], move[3]);
            // The array is indexed [row, column], so for {7, 5, 5, 5} cell [5, 5] must hold the
            // mover, [5, 7] must be empty and the turn must be back with the game.
            Assert.True(driver.WaitFor(() => driver.Invoke(() =>
                Globals.GameBoard.GetGameBoardAsCharArray()[move[3], move[2]] == mover &&
                Globals.GameBoard.GetGameBoardAsCharArray()[move[1], move[0]] == ' ' &&
                Globals.CurrentPlayer.Color == Globals.myColor)), "the move did not reach the game");
        }

        #endregion

        #region The other copy

        // As LOANetworkService sets them.
        static NetworkSessionProperties Properties()
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            // Slot 0 carries the game type, and searches filter on it, so the test's sessions and
            // the game's must agree.
            properties[0] = (int)NetworkService.DefaultGameTypes.TeamCoop;
            return properties;
        }

        /// <summary>
        /// Writes each value as an Int32 and sends them as one reliable, in-order packet from the
        /// other copy's only local gamer.
        /// </summary>
        void Send(params int[] values)
        {
            foreach (int value in values)
                writer.Write(value);
            other.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
        }

        int[] Receive(int count)
        {
            // Waits up to five seconds, pumping the session, then reads one packet, which must
            // come from the remote game and not the test's own gamer.
            Assert.True(driver.WaitFor(() => { other.Update(); return other.LocalGamers[0].IsDataAvailable; }, 5000), "nothing came from the game");
            NetworkGamer sender;
            other.LocalGamers[0].ReceiveData(reader, out sender);
            Assert.False(sender.IsLocal);
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
                values[i] = reader.ReadInt32();
            return values;
        }

        #endregion

        static Screen Screen(string name)
        {
            return ScreenManager.GetScreenByName(name);
        }

        static object Field(object o, string name)
        {
            // The untyped form of MenuTests' Field: a name not declared on the runtime type gives
            // a null FieldInfo and a NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }
    }
}
