/*
 * Drives one XNA network session through a small state machine for a two-player game. To host,
 * CreateGame calls BeginCreate and OnSessionCreatedCallback finishes the creation. To join,
 * StartJoinGame calls BeginFind, and OnGamesFoundCallback then OnGamesFound lead to JoinGame,
 * BeginJoin and OnGameJoinedCallback. Both paths end in changeState(InLobby), which makes the new
 * session current and hooks its events. Update must be called every frame: it counts down the host
 * timeout and pumps the session, and in the lobby the host starts the game once all remote gamers
 * are ready. Session errors and session end dispose the session, return to Idle and show the
 * BusyNetwork screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using LOA;

namespace Tomahawk.Runtime.Networking
{
    public abstract class NetworkService
    {
        /// <summary>
        /// Stored as integers in the session properties. The last member's value, 5, equals the
        /// number of members before it.
        /// </summary>
        public enum DefaultGameTypes
        {
            Coop,
            TeamCoop,
            CaptureTheFlag,
            DeathMatch,
            TeamDeathMatch,
            MAX_DEFAULT_GAME_TYPES
        }
        /// <summary>
        /// GameType is index 0 into the session property set.
        /// </summary>
        public enum DefaultSessionPropertiesSections
        {
            GameType,       
            MAX_DEFAULT_SESSION_PROPERTIES_SECTIONS
        }
        /// <summary>
        /// In changeState, only InLobby and Playing do extra work; Update acts only in Starting,
        /// InLobby and Playing.
        /// </summary>
        public enum NetServiceStates
        {
            Idle,
            CreatingGame,
            SearchingGames,
            GamesFound,
            JoiningGame,
            InLobby,
            Starting,
            Playing
        }
        /// <summary>
        /// Changed only through changeState after construction.
        /// </summary>
        private NetServiceStates currentState;

        protected abstract void getConfigGamers(out int maxLocalGamers, out int privateGamerSlots, out int maxGamers);
        protected abstract NetworkSessionProperties getNetworkSessionProperties();
        
        /// <summary>
        /// currentNetSession is the session that Update pumps. The created and joined fields hold
        /// the result of the last create or join until changeState(InLobby) promotes one of them.
        /// </summary>
        protected NetworkSession currentNetSession = null;
        private NetworkSession createdNetSession = null;
        private NetworkSession joinedNetSession = null;
        /// <summary>
        /// Result of the last search, indexed by SelectedSession.
        /// </summary>
        protected AvailableNetworkSessionCollection foundNetSessions = null;

        protected Microsoft.Xna.Framework.Graphics.GraphicsDevice _device = null; 
        protected Microsoft.Xna.Framework.Game game = null;

        /// <summary>
        /// Remaining time in the units Update receives. It counts down only while
        /// checkServerTimeOut is true and this side hosts, and -1 means no timeout is set.
        /// </summary>
        private float serverTimeOut = -1;
        private bool checkServerTimeOut = false;

        protected int SelectedSession = 0;

        public NetworkService(GraphicsDevice device, Game g)
        {
            currentState = NetServiceStates.Idle;
            _device = device;
            game = g;
        }

        /// <summary>
        /// Defaults to a local-network session; subclasses may override.
        /// </summary>
        protected virtual NetworkSessionType getNetworkSessionType()
        {
            return NetworkSessionType.SystemLink;
        }
        /// <summary>
        /// Does nothing when no session is current. Otherwise it disposes the session, ignoring
        /// errors, goes Idle and clears all three references, so a later entry to InLobby sees a
        /// new session and hooks its events.
        /// </summary>
        protected void disposeSession()
        {
            if (currentNetSession != null)
            {
                try { currentNetSession.Dispose(); }
                    catch(Exception) {}
                changeState(NetServiceStates.Idle);
                currentNetSession = null;
                createdNetSession = null;
                joinedNetSession = null;
            }
        }
        protected void changeState(NetServiceStates newState)
        {
            switch (newState)
            {
                case NetServiceStates.InLobby:
                    // Remembers the session that was current before the switch, so the comparison
                    // below can detect a newly created or joined one.
                    NetworkSession lobbyNetSession = currentNetSession;
                    if (createdNetSession != null)
                        currentNetSession = createdNetSession;
                    // Checked after the created session, so a joined session wins if both are set.
                    if (joinedNetSession != null)
                        currentNetSession = joinedNetSession;
                    // back in the lobby of the same session (a game ended): its events are handled already
                    if (currentNetSession != lobbyNetSession)
                    {
                        // Adding the same handlers twice to one session would run each handler
                        // twice per event.
                        currentNetSession.GameStarted += new EventHandler<GameStartedEventArgs>(currentNetSession_GameStarted);
                        currentNetSession.SessionEnded += new EventHandler<NetworkSessionEndedEventArgs>(currentNetSession_SessionEnded);
                        currentNetSession.HostChanged += new EventHandler<HostChangedEventArgs>(currentNetSession_HostChanged);
                        currentNetSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(currentNetSession_GamerLeft);
                        currentNetSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(currentNetSession_GamerJoined);
                        currentNetSession.GameEnded += new EventHandler<GameEndedEventArgs>(currentNetSession_GameEnded);
                    }
                    // Runs on every entry to InLobby, including the return after a game ends.
                    OnSessionCreated();
                    break;
                case NetServiceStates.Playing:
                    OnGameStarted();
                    break;
                case NetServiceStates.Idle:
                    break;
                case NetServiceStates.Starting:
                    break;
            }
            // The state is assigned after the hooks above, so OnSessionCreated and OnGameStarted
            // still see the previous state.
            currentState = newState;
            Console.WriteLine("Network Service: state changed to: " + currentState.ToString());
        }

        void currentNetSession_GameEnded(object sender, GameEndedEventArgs e)
        {
            Console.WriteLine("Network Service: Game ended!");
            // The state goes back to the lobby before the subclass hook runs.
            changeState(NetServiceStates.InLobby);
            OnGameEnded(e);
        }
        protected virtual void OnGameEnded(GameEndedEventArgs e)
        {}
            
        void currentNetSession_GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            Console.WriteLine(String.Format("Network Service: Gamer {0} joined!",e.Gamer.Gamertag));
            if (!e.Gamer.IsHost)
            {
                // A non-host joining cancels the host's start timeout, so OnServerTimeout will not
                // fire.
                checkServerTimeOut = false;
            }
            OnGamerJoined(e);
        }
        protected virtual void OnGamerJoined(GamerJoinedEventArgs e)
        { }
        

        void currentNetSession_GamerLeft(object sender, GamerLeftEventArgs e)
        {
            Console.WriteLine(String.Format("Network Service: Gamer {0} Left!", e.Gamer.Gamertag));
            OnGamerLeft(e);
        }
        protected virtual void OnGamerLeft(GamerLeftEventArgs e)
        {}

        void currentNetSession_HostChanged(object sender, HostChangedEventArgs e)
        {
            Console.WriteLine("Network Service: Host changed to: " + e.NewHost.Gamertag);
            OnHostChanged(e);   
        }
        protected virtual void OnHostChanged(HostChangedEventArgs e)
        {}
                        
        void currentNetSession_SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            Console.WriteLine("Network Session: Session Ended! Reason: " + e.EndReason.ToString());
            // disposeSession goes Idle again, so OnSessionEnded runs only when a session was still
            // current.
            changeState(NetServiceStates.Idle);
            if (currentNetSession != null)
            {
                disposeSession();
                OnSessionEnded(e);
            }
        }
        protected virtual void OnSessionEnded(NetworkSessionEndedEventArgs e)
        {}

        /// <summary>
        /// These defaults are overwritten by getConfigGamers on every create or join.
        /// </summary>
        int configMaxLocalGamers = 1;
        int configPrivateGamerSlots = 0;
        int configMaxGamers = 2;
        internal void CreateGame(float waitTime)
        {
            // A positive waitTime arms the host timeout; otherwise the timeout fields keep their
            // previous values.
            if (waitTime > 0)
            {
                checkServerTimeOut = true;
                serverTimeOut = waitTime;
            }            
            NetworkSessionProperties properties = getNetworkSessionProperties();
            getConfigGamers(out configMaxLocalGamers, out configPrivateGamerSlots, out configMaxGamers);
            NetworkSessionType sessionType = getNetworkSessionType();
            changeState(NetServiceStates.CreatingGame);
            List<SignedInGamer> list = new List<SignedInGamer>(1);
            // Only the gamer signed in as PlayerIndex.One enters the session.
            list.Add(SignedInGamer.SignedInGamers[PlayerIndex.One]);
            try
            {
                // The call returns at once and the session arrives in OnSessionCreatedCallback;
                // errors thrown here go straight to the error handler.
                NetworkSession.BeginCreate(sessionType, list, configMaxGamers,
                                          configPrivateGamerSlots, properties,
                                          OnSessionCreatedCallback, null);
                Console.WriteLine("Network service: begin created executed.");
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        private void OnSessionCreatedCallback(IAsyncResult ar)
        {
            try
            {
                // The session is stored both in Globals and in createdNetSession, and
                // changeState(InLobby) then makes it current.
                Globals.networkSession = createdNetSession = NetworkSession.EndCreate(ar);
                // Host migration and joining a game in progress are both allowed on the new
                // session.
                Globals.networkSession.AllowHostMigration = createdNetSession.AllowHostMigration = true;
                Globals.networkSession.AllowJoinInProgress = createdNetSession.AllowJoinInProgress = true;
                changeState(NetServiceStates.InLobby);
                Console.WriteLine("Network service: session created.");
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }
        internal void StartJoinGame(int index)
        {
            // The index chooses which found session to join when the search returns. The timeout
            // is cleared because only a host counts it.
            SelectedSession = index;
            checkServerTimeOut = false;
            serverTimeOut = -1;
            NetworkSessionProperties properties = getNetworkSessionProperties(); 
            getConfigGamers(out configMaxLocalGamers, out configPrivateGamerSlots, out configMaxGamers);
            NetworkSessionType sessionType = getNetworkSessionType();
            changeState(NetServiceStates.SearchingGames);              
            List<SignedInGamer> list = new List<SignedInGamer>(1);
            list.Add(SignedInGamer.SignedInGamers[PlayerIndex.One]);
            try
            {
                NetworkSession.BeginFind(sessionType, list, properties, OnGamesFoundCallback, null);
                Console.WriteLine("Network service: Begin find executed.");
            }            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        private void OnGamesFoundCallback(IAsyncResult ar)
        {
            try
            {
                foundNetSessions = NetworkSession.EndFind(ar);
                Console.WriteLine("Network service: Games found: " + foundNetSessions.Count.ToString());
                // A missing entry at the chosen index counts as no session found; for example,
                // index 0 with zero sessions gives 0 <= 0.
                if (foundNetSessions.Count <= SelectedSession)
                {
                    OnNoGamesFound();
                }
                else
                {
                    changeState(NetServiceStates.GamesFound);                    
                    OnGamesFound();
                }
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        protected virtual void OnNoGamesFound()
        {
            changeState(NetServiceStates.Idle);
            LOA.Globals.NetworkErrorMessage = "Session not found. It may have ended, or there may be no network connectivity between the local machine and session host.";
            Screen_Manager.ScreenManager.JumpToScreenByName("BusyNetwork");
        }

        protected virtual void OnGamesFound()
        {
            Console.WriteLine("Network services: Try joining game found");
            // A successful search joins the chosen session without asking the player.
            JoinGame(foundNetSessions[SelectedSession]);        
        }
        public void JoinGame(AvailableNetworkSession avNetSession)
        {
            // The state changes before the asynchronous join starts, and OnGameJoinedCallback then
            // moves it on to InLobby.
            changeState(NetServiceStates.JoiningGame);
            try
            {   
                NetworkSession.BeginJoin(avNetSession,OnGameJoinedCallback, null);
                Console.WriteLine("Network services: begin join executed");
            }            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }
        private void OnGameJoinedCallback(IAsyncResult ar)
        {
            try
            {
                Globals.networkSession = joinedNetSession = NetworkSession.EndJoin(ar);
                Console.WriteLine("Network services: game joined!");
                changeState(NetServiceStates.InLobby);       
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            } 
        }

        private void updateSession()
        {
            if (currentNetSession != null && !currentNetSession.IsDisposed)
            {                
                try
                {
                    // Session events such as GameStarted, GamerLeft and GameEnded are raised from
                    // inside NetworkSession.Update, so their handlers run during this call.
                    currentNetSession.Update();
                    // Globals.networkSession is reassigned on each pump, so it follows host
                    // migration and rejoins.
                    Globals.networkSession = currentNetSession;
                }
                catch (Exception ex)
                {
                    handleNetworkingException(ex);
                }                
            }
       }
        internal void Update(float elapsedTime)
        {
            // Only the host counts down. With waitTime 30 and 0.016 per frame, OnServerTimeout
            // fires once, after about 1,876 frames, when the value drops below zero.
            if (currentNetSession != null && currentNetSession.IsHost)
            {
                if (checkServerTimeOut)
                {
                    serverTimeOut -= elapsedTime;
                    if (serverTimeOut < 0)
                    {
                        OnServerTimeout();
                        checkServerTimeOut = false;
                    }
                }
            } 
            switch (currentState)
            {
                // While Starting, the session is pumped until its GameStarted event moves the
                // state to Playing.
                case NetServiceStates.Starting:
                    updateSession();
                    break;
                case NetServiceStates.InLobby:
                    if (currentNetSession != null)
                    {
                        updateSession();
                        OnUpdateLobby(elapsedTime);               
                    }
                    break;                
                case NetServiceStates.Playing:
                    if (currentNetSession != null)
                    {               
                        // Outgoing data is queued before the session is pumped and incoming data
                        // is read after it within the same frame.
                        OnUpdateSend(elapsedTime);                                                                      
                        updateSession();                        
                        OnUpdateReceive(elapsedTime);                                        
                    }
                    break;
            }
        }
        public virtual void OnUpdateSend(float elapsedTime) { }
        public virtual void OnUpdateReceive(float elapsedTime) { }
        public virtual void OnServerTimeout() { }
        protected virtual void OnUpdateLobby(float elapsedTime)
        {
            if (currentNetSession != null && currentNetSession.IsHost)
            {
                // Only the host checks this; the state moves to Starting before StartGame, so
                // Update keeps pumping until the GameStarted event arrives.
                if (shouldStartGame())
                {
                    changeState(NetServiceStates.Starting);
                    try
                    {
                        currentNetSession.StartGame();
                    }
                    catch (Exception ex)
                    {
                        handleNetworkingException(ex);
                    }
                }                
            }            
        }
        /// <summary>
        /// Only remote gamers are counted, so the host's own readiness is not checked here. One
        /// ready remote gives true, and zero remotes gives false. After an exception, the error
        /// handler runs and the counts gathered so far decide the result.
        /// </summary>
        protected virtual bool shouldStartGame()
        {
            int numReady = 0;
            int numNotReady = 0;
            try
            {
                foreach (NetworkGamer g in currentNetSession.RemoteGamers)
                {
                    if (g.IsReady)
                        numReady++;
                    else numNotReady++;
                }
            }
            catch(Exception ex)
            {
                handleNetworkingException(ex);
            }
            return (numReady > 0 && numNotReady == 0);
        }
        void currentNetSession_GameStarted(object sender, GameStartedEventArgs e)
        {
            checkServerTimeOut = false;
            // If anyone is not ready, the state stays at Starting and no game begins on this side.
            if (Globals.networkSession.IsEveryoneReady)
                changeState(NetServiceStates.Playing);
        }
        protected virtual void OnSessionCreated()
        {
        }
        protected virtual void OnGameStarted()
        {
        }

        protected virtual void handleNetworkingException(Exception ex)
        {
            Console.WriteLine("Network Service: ERROR " + ex.Message);
            // disposeSession already goes Idle when a session exists; the call below also covers
            // the case where none was current.
            disposeSession();
            changeState(NetServiceStates.Idle);
            LOA.Globals.NetworkErrorMessage = "Aww snap... Something went wrong\n";
            Screen_Manager.ScreenManager.JumpToScreenByName("BusyNetwork");
        }

        internal void Abort()
        {
            // Ends any current session without showing the error screen.
            disposeSession();
        }
    }
}
