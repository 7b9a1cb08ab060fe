/*
 * Runs the system-link lobby screen. It signs a player in, searches for sessions every ten
 * seconds, lets the player host or join one, waits for the second gamer, settles factions and
 * colours, counts down and then switches to the game screen. Update drives a state machine on
 * Globals.currentNetworkState, and Draw picks its overlays from the same state. The asynchronous
 * session search only sets flags in its callback, and Update consumes those flags on a later frame
 * to fill or clear the session list. Most shared state lives in Globals, so exitNetworking
 * restores it before the player leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LOA;
using LOA.Networking;


namespace Screen_Manager
{
    class NetworkScreen : Screen
    {

        /// <summary>
        /// Cap on listed sessions; PopulateSessionsList stops adding host names once the list holds
        /// this many.
        /// </summary>
        const int MaxSearchResults = 5;

        /// <summary>
        /// Selectable list of host gamertags; its selectedItem index is what the Join button passes
        /// to the network manager, and the opponent's name is read back from it after joining.
        /// </summary>
        BoxList AvailableSessionsList;
        /// <summary>
        /// Box showing the local gamertag; null until sign-in completes and cleared whenever the
        /// screen is left.
        /// </summary>
        BoxListItem signedInPlayer;
        /// <summary>
        /// Box showing the opponent's gamertag once both gamers are in the session.
        /// </summary>
        BoxListItem SelectedGamer;
        
        string errorMessage = string.Empty;

        /// <summary>
        /// Mouse state from the previous Update, used to detect a click as the frame where the left
        /// button goes from pressed to released.
        /// </summary>
        MouseState oldMouseState;

        string[] infos = new string[] { };
        SpriteFont font;
        SpriteFont CountDownFont;


        Texture2D gradientTexture;
        Texture2D catTexture;
        Texture2D YouAreLabel;

        /// <summary>
        /// Top-left of the session list; the "Available Sessions:" label is drawn 30 pixels above
        /// it.
        /// </summary>
        Vector2 position = new Vector2(125, 75);
        Vector2 SignedInPlayerPos = new Vector2(758, 190);
        Vector2 SelectedGamerPos = new Vector2(758, 450);

        GraphicsDevice d;

        /// <summary>
        /// Alpha driving the notification icon: Color.Lerp in NotifyUser makes 1 fully transparent
        /// and 0 fully white.
        /// </summary>
        float mAlphaValue = 1.0f;
        /// <summary>
        /// Step added to mAlphaValue on each fade tick; its sign flips at each end of the 0 to 1
        /// range.
        /// </summary>
        float mFadeIncrement = 0.01f;

        /// <summary>
        /// Seconds until the next session search; starting at 1 runs the first search about a
        /// second after updates begin, and later searches are spaced 10 seconds apart.
        /// </summary>
        double timer = 1f; // search for sessions timer
        /// <summary>
        /// Seconds until the next fade tick; it is reset to 0.001, so a tick happens on practically
        /// every frame.
        /// </summary>
        double mFadeDelay = 0.001;

        /// <summary>
        /// Set once a join is accepted; Draw then shows the Create button disabled.
        /// </summary>
        bool JoinButtonClicked;
        /// <summary>
        /// Set by the Create button; Draw then shows the Join button disabled.
        /// </summary>
        bool CreateButtonClicked;
        /// <summary>
        /// Raised by the search callback when sessions were found; Update then calls
        /// PopulateSessionsList, which lowers it.
        /// </summary>
        bool listSessions = false;
        /// <summary>
        /// Raised by the search callback when nothing was found, so the list is emptied on the next
        /// Update.
        /// </summary>
        bool clearAvailableSessionsList = false;
        /// <summary>
        /// Shows the "No Games available.." message and disables the Join button; cleared when
        /// sessions appear or Create is clicked.
        /// </summary>
        bool DrawNoSessionAvailable = false;
        
        /// <summary>
        /// Handle of the latest BeginFind; a null or completed handle lets hosting start, and Join
        /// requires a completed one.
        /// </summary>
        IAsyncResult asyncResult;

        /// <summary>
        /// Results handed from the search callback to PopulateSessionsList, which disposes them
        /// after reading.
        /// </summary>
        AvailableNetworkSessionCollection CurrentAvailableSessions;

        /// <summary>
        /// Declaration order gives the values 0 to 3, which index the four textures in each button
        /// array.
        /// </summary>
        enum ControlState { Unpressed, Highlighted, Depressed, Disabled };

        ControlState CreateState
        {
            get { return createState; }
            set { createState = value; }
        }
        
        ControlState createState;

        ControlState JoinState
        {
            get { return joinState; }
            set { joinState = value; }
        }

        ControlState joinState;

        ControlState BackState
        {
            get { return backState; }
            set { backState = value; }
        }

        ControlState backState;

        /// <summary>
        /// Four textures per button, indexed by (int)ControlState.
        /// </summary>
        Texture2D[] buttonCreate;
        Texture2D[] buttonJoin;
        Texture2D[] buttonBack;

        /// <summary>
        /// Screen-space hit areas; Draw also uses their top-left corners to place the button
        /// textures.
        /// </summary>
        Rectangle rectangleBack;
        Rectangle rectangleJoin;
        Rectangle rectangleCreate;


        /// <summary>
        /// Content is loaded before the network objects are created. Each new screen replaces the
        /// shared networkService and networkManager in Globals, and Initialize relies on both
        /// existing.
        /// </summary>
        public NetworkScreen(GraphicsDevice device, Game g)
            : base(device, g, "NetworkScreen")
        {
            LoadContent();
            
            d = device;
            Globals.networkService = new LOANetworkService(device, g);
            Globals.networkManager = new Tomahawk.Runtime.Networking.NetworkManager();
            Globals.networkManager.Initialize(g);
        }

        /// <summary>
        /// Clears the click flags, builds a fresh empty session list, then registers the lobby's
        /// network service with the manager made in the constructor.
        /// </summary>
        public override bool Initialize()
        {
            JoinButtonClicked = false;
            CreateButtonClicked = false;
            AvailableSessionsList = new BoxList(game, position);
            Globals.networkManager.LoadService(Globals.networkService);
            return base.Initialize();
        }

        public override void LoadContent()
        {
            buttonCreate = new Texture2D[4];
            rectangleCreate = new Rectangle(758, 570, 397, 125);
            buttonJoin = new Texture2D[4];
            rectangleJoin = new Rectangle(125, 570, 397, 125);
            buttonBack = new Texture2D[4];
            rectangleBack = new Rectangle(565, 570, 150, 66);

            // Each state name is appended to the button prefix to form the asset name, e.g. prefix
            // + "Highlighted", and the texture is stored at that state's integer index.
            foreach (ControlState cs in new List<ControlState>() { ControlState.Depressed, ControlState.Disabled, ControlState.Highlighted, ControlState.Unpressed })
            {
                buttonCreate[(int)cs] = game.Content.Load<Texture2D>(Globals.ButtonCreatePrefix + cs);
                buttonJoin[(int)cs] = game.Content.Load<Texture2D>(Globals.ButtonJoinPrefix + cs);
                buttonBack[(int)cs] = game.Content.Load<Texture2D>(Globals.ButtonBackPrefix + cs);
            }

            font = game.Content.Load<SpriteFont>("Fonts/ComponentFont");
            CountDownFont = game.Content.Load<SpriteFont>("Fonts/buzz26");
            gradientTexture = game.Content.Load<Texture2D>("Textures/Backgrounds/options");
            catTexture = game.Content.Load<Texture2D>("Textures/2");
           
            base.LoadContent();
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        /// <summary>
        /// Draws background, buttons, labels and player boxes in one batch, then the session list
        /// after that batch has ended, then any state overlay, with each overlay opening its own
        /// batch.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            Viewport v = new Viewport();
            v.Height = Globals.ScreenHeight;
            v.Width = Globals.ScreenWidth;
            // Resets the viewport to the full screen size before clearing, so drawing is not
            // limited to whatever viewport was set earlier.
            _device.Viewport = v;
            _device.Clear(Color.Black);
            
            spriteBatch.Draw(Globals.menuBackground, Vector2.Zero, Color.White);

             // Join shows disabled while no session is available or after Create was clicked;
             // otherwise it shows the state computed in Update.
             if (DrawNoSessionAvailable != true && CreateButtonClicked != true)
                 spriteBatch.Draw(buttonJoin[(int)JoinState], new Vector2(rectangleJoin.Left, rectangleJoin.Top), Color.White);
             else // disable button when clicked!
                 spriteBatch.Draw(buttonJoin[(int)ControlState.Disabled], new Vector2(rectangleJoin.Left, rectangleJoin.Top), Color.White);
             
             // Create shows disabled once a join has been accepted.
             if (JoinButtonClicked != true)
                 spriteBatch.Draw(buttonCreate[(int)CreateState], new Vector2(rectangleCreate.Left, rectangleCreate.Top), Color.White);
             else
                 spriteBatch.Draw(buttonCreate[(int)ControlState.Disabled], new Vector2(rectangleCreate.Left, rectangleCreate.Top), Color.White);
             
          
             spriteBatch.Draw(buttonBack[(int)BackState], new Vector2(rectangleBack.Left, rectangleBack.Top), Color.White);
              

            spriteBatch.DrawString(font, "Available Sessions:", new Vector2(position.X, position.Y -30), Color.White);

            spriteBatch.DrawString(font, "You are:", new Vector2(SignedInPlayerPos.X + 5, SignedInPlayerPos.Y - 30), Color.White);
            spriteBatch.DrawString(font, "Opponent:", new Vector2(SelectedGamerPos.X, SelectedGamerPos.Y - 20), Color.White);
         
            if (signedInPlayer != null)
                signedInPlayer.Draw(spriteBatch);

            if (SelectedGamer != null)
                SelectedGamer.Draw(spriteBatch);
            
            spriteBatch.End();

            AvailableSessionsList.Draw(spriteBatch);

            // At most one of these state overlays is drawn per frame; the "No Games" message below
            // is independent and can appear alongside one.
            if (Globals.currentNetworkState == Globals.NetState.FindPlayer)
            {
                NotifyUser(spriteBatch, "Waiting For Players..");
            }
            else if (Globals.currentNetworkState == Globals.NetState.Start)
            {
                spriteBatch.Begin();
                spriteBatch.DrawString(font, "Ready!", new Vector2(634, 330), Color.White);
                // The countdown value is decremented once per second by the Start case in Update.
                spriteBatch.DrawString(CountDownFont, Globals.startCountDown.ToString(), new Vector2(639, 359), Color.Black);
                spriteBatch.End();
            }
            
            else if (Globals.currentNetworkState == Globals.NetState.CreateSession)
            {
                NotifyUser(spriteBatch, "Creating Session..");
            }


            if (DrawNoSessionAvailable == true)
            {
                NotifyUser(spriteBatch, "No Games available..");
            }
            


            base.Draw(spriteBatch, gameTime);
        }



        /// <summary>
        /// Centres a block made of the message text above the pulsing icon. Example with a 1280x720
        /// screen, text measuring 200x30 and a 64-pixel icon: size becomes (200, 110), origin (540,
        /// 305), the text sits at y 315 and the icon is centred at (640, 383).
        /// </summary>
        private void NotifyUser(SpriteBatch spriteBatch, string message)
        {
            Vector2 screenSize = new Vector2(Globals.ScreenWidth, Globals.ScreenHeight);
            Vector2 size = font.MeasureString(message);

            // The icon is treated as square, using the texture height for both sides.
            Vector2 iconSize = new Vector2(catTexture.Height);
            size.X = Math.Max(size.X, iconSize.X);
            // Adds the icon height plus 16 pixels of spacing below the text.
            size.Y += (iconSize.Y + 16);

            Vector2 origin = (screenSize - size) / 2;



            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, new Vector2(origin.X, origin.Y + 10), Color.White);
            spriteBatch.End();

             Vector2 center = new Vector2(origin.X + size.X / 2, origin.Y + size.Y - iconSize.Y / 2);

            //Animation
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            // Additive blending with a colour faded from white toward transparent by mAlphaValue
            // makes the icon pulse; the origin of half the icon size puts its centre on the
            // computed point.
            spriteBatch.Draw(catTexture, center, null, Color.Lerp(Color.White, Color.Transparent, mAlphaValue),
            1f, iconSize / 2, 1f, SpriteEffects.None, 1f);
            
            spriteBatch.End();

        }


        public void checkVoiceOptions()
        {
            // Does nothing without a session; otherwise turns off voice sent from the first local
            // gamer to each remote gamer.
            if (Globals.networkSession != null)
            {
                LocalNetworkGamer gamer = Globals.networkSession.LocalGamers[0];
                foreach (NetworkGamer other in Globals.networkSession.RemoteGamers)
                {
                    gamer.EnableSendVoice(other, false);
                }
            }
        }
        // update sign in UI
        protected void Update_SignIn()
        {
            // With nobody signed in, opens the sign-in guide for one pane, not limited to online
            // profiles, unless it is already showing, and stays in SignIn so this repeats each
            // frame. Once a gamer is present, it shows player one's gamertag and moves to
            // actionUser.
            if (SignedInGamer.SignedInGamers.Count < 1)
            {
                // suggest we sign in a player
                if (!Guide.IsVisible)
                    Guide.ShowSignIn(1, false);
            }
            else
            {
                signedInPlayer = new BoxListItem(game, SignedInGamer.SignedInGamers[PlayerIndex.One].Gamertag, SignedInPlayerPos);
                Globals.currentNetworkState = Globals.NetState.actionUser;
            }
        }

        // FindSessions is the start to listing available matches
        private void FindSessions()
        {
            try { 
                // Starts an asynchronous system-link search. The handle is kept so Update and
                // ClickedJoinButton can test whether it has completed, and results arrive in
                // FindSessionsOperationCompleted. A thrown exception sends the player to the
                // BusyNetwork screen with its message.
                asyncResult = NetworkSession.BeginFind(
                    NetworkSessionType.SystemLink,
                    Globals.MaxLocalGamers,
                    null, 
                    new AsyncCallback(this.FindSessionsOperationCompleted),
                    null);
                
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        // FindSessionsOperationCompleted is called on completion of the find session operation, this contains 
        // all available (not necessarily open) sessions
        private void FindSessionsOperationCompleted(IAsyncResult ar)
        {
            try
            {
                // Runs as the search callback, so it only records results and flags; the list
                // itself is changed later in Update.
                AvailableNetworkSessionCollection availSessions = NetworkSession.EndFind(ar);

                // populate list with session names if any
                if (availSessions.Count != 0) 
                {
                    DrawNoSessionAvailable = false;
                    CurrentAvailableSessions = availSessions;
                    listSessions = true;
                    
                }
                else
                {
                    availSessions.Dispose();
                    clearAvailableSessionsList = true;
                    // While a session is being hosted, the "No Games" message is suppressed.
                    if (Globals.currentNetworkState != Globals.NetState.CreateSession)// in the event no sessions are being created
                         DrawNoSessionAvailable = true;
                }
            }
            catch (Exception ex)
            {
                handleNetworkingException(ex);
            }
        }

        // Populate sessions list with currently available sessions
        private void PopulateSessionsList()
        {
            // Rebuilds the list from scratch each time, adding host gamertags in the order the
            // search returned them.
            AvailableSessionsList.ClearBox();
            foreach (AvailableNetworkSession session in CurrentAvailableSessions)
            {
                AvailableSessionsList.AddItem(session.HostGamertag);
                // Stops at MaxSearchResults and forces the state to actionUser; for example, a
                // search returning 7 sessions lists only the first 5.
                if (AvailableSessionsList.ItemCount >= MaxSearchResults)
                {
                    Globals.currentNetworkState = Globals.NetState.actionUser;
                    break;
                }
            }

            listSessions = false;
            // listSessions is lowered before disposal, so Update does not read the disposed
            // collection again until the next search result replaces it.
            CurrentAvailableSessions.Dispose();
        }

        // Update relevent UI for creating a new match
        private void Update_CreateSession()
        {
            // Hands hosting to the network manager, then waits in FindPlayer for a second gamer.
            Globals.networkManager.HostGame(60);
            Globals.currentNetworkState = Globals.NetState.FindPlayer;
        }

        // assign current player to its right faction after match completes
        private void GetFactions()
        {
            // defaults to system link faction
            Globals.FactionType playerType = Globals.FactionType.Conservation;
            Globals.FactionType otherType = Globals.FactionType.Oil;
            // Stays 1 unless the host picks a value or the client receives one, so a client
            // without a faction packet falls back to Conservation against Oil.
            int network_faction = 1;
            
            if (Globals.networkSession != null)
            {
                // host sends faction to client when second player joins
                if (Globals.networkSession.IsHost)
                {
                    // randomizes faction between players
                    System.Random r = new Random();
                    // Random.Next has an exclusive upper bound, so this yields 1 or 2, matching
                    // the two cases of the switch below.
                    network_faction = r.Next(1, 3);
                    // host player
                    LocalNetworkGamer gamer = Globals.networkSession.LocalGamers[0];
                    // send to all players to respective factions
                    Globals.packetWriter.Write((int)Globals.MessageType.faction);
                    Globals.packetWriter.Write(network_faction);
                    gamer.SendData(Globals.packetWriter, SendDataOptions.ReliableInOrder);

                }
                else // client have to wait for packets
                {
                    // Drains every pending packet for each local gamer and keeps the last faction
                    // value from a remote sender; packets from local gamers and other message
                    // types are skipped.
                    foreach (LocalNetworkGamer gamer in Globals.networkSession.LocalGamers)
                    {
                        NetworkGamer sender;
                        while (gamer.IsDataAvailable)
                        {
                            gamer.ReceiveData(Globals.packetReader, out sender);
                            if (!sender.IsLocal)
                            {
                                Globals.messageType = (Globals.MessageType)Globals.packetReader.ReadInt32();

                                switch (Globals.messageType)
                                {
                                    case Globals.MessageType.faction:
                                        network_faction = (int)Globals.packetReader.ReadInt16();
                                        break;

                                    default:
                                        break;
                                }

                            }
                        }
                    }
                }
            }

            // updates according to each other
            switch (network_faction)
                {
                    // Case 1 gives Conservation against Oil and case 2 gives Nature against Rogue,
                    // with player1 as the local side before GetColors adjusts it on the host.
                    case 1:
                        playerType = Globals.FactionType.Conservation;
                        otherType = Globals.FactionType.Oil;
                        break;
                    case 2:
                        playerType = Globals.FactionType.Nature;
                        otherType = Globals.FactionType.Rogue;
                        break;
                }

            Globals.player1.Faction = playerType;
            Globals.player2.Faction = otherType;

            // A new board is built and loaded after factions are set, replacing any previous
            // board.
            Globals.BoardArrangement = Globals.ArrangementType.Standard;
            Globals.GameBoard = new Board(game);
            Globals.GameBoard.Initialize();
            Globals.GameBoard.LoadContent();
        }

        // takes care of assigning correct piece colors
        private void GetColors()
        {
            // host default set to black
            if (Globals.networkSession.IsHost)
            {
                Globals.myColor = Color.Black;
                Globals.netColor = Color.White;
                
                // the board is laid out as on the client (player1 White): the host takes the Black side, its faction and the first turn
                Globals.FactionType blackFaction = Globals.player2.Faction;
                Globals.player2.Faction = Globals.player1.Faction;
                Globals.player1.Faction = blackFaction;
                Globals.CurrentPlayer = Globals.player1;
            }
            else
            {
                Globals.myColor = Color.White;
                Globals.netColor = Color.Black;
            }
            // Traced for faction value 2: on both machines GetFactions gives player1 Nature and
            // player2 Rogue. The host then swaps, so its player1 is Rogue in Black, while the
            // client keeps player1 as Nature in White. Both sides thus agree that Black is Rogue
            // and White is Nature.
            Globals.player1.Color = Globals.myColor;
            Globals.player2.Color = Globals.netColor;

            Console.WriteLine("my color" + Globals.myColor.ToString());
        }

        // creates the second players game session obj
        private void PlayerJoined()
        {
            // Polled each frame in JoinNetwork. Nothing changes until the session holds MaxGamers
            // gamers and a packet is waiting, so GetFactions on the client has a packet to read.
            if (Globals.networkSession != null)
            {
                LocalNetworkGamer gamer = Globals.networkSession.LocalGamers[0];
                // the host sends the faction once it sees the second gamer, which is after the client does
                if (Globals.networkSession.AllGamers.Count == Globals.MaxGamers && gamer.IsDataAvailable)
                {
                    GetFactions();

                    // show player names next to respective factions
                    SelectedGamer = new BoxListItem(game, AvailableSessionsList.Name(AvailableSessionsList.selectedItem), SelectedGamerPos);
                    GetColors();

                    Globals.currentNetworkState = Globals.NetState.GamerReady;
                }
            }
        }

        // creates the first players game session obj
        private void PlayerCreated()
        {
            // Polled each frame in FindPlayer on the host until the session is full. The host then
            // picks and sends the faction, shows the first remote gamer's name and moves to
            // GamerReady.
            if (Globals.networkSession != null)
            {
                LocalNetworkGamer gamer = Globals.networkSession.LocalGamers[0];
                if (Globals.networkSession.AllGamers.Count == Globals.MaxGamers)
                {
                    GetFactions();

                    // show player names next to respective factions
                    SelectedGamer = new BoxListItem(game, Globals.networkSession.RemoteGamers[0].Gamertag, SelectedGamerPos);
                    GetColors();

                    Globals.currentNetworkState = Globals.NetState.GamerReady;
                }
            }
        }

        /// <summary>
        /// Session event handlers; the flag they set is checked in the FindPlayer and StartGame
        /// cases of Update.
        /// </summary>
        void GamerLeft(object sender, GamerLeftEventArgs e)
        {
            Globals.remoteGamerLeft = true;
        }

        void GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            Globals.remoteGamerLeft = false;
        }

        /// <summary>
        /// Timers, search scheduling, list filling and the fade run every frame before the state
        /// switch. The Back button and exit input are checked after it in every state.
        /// oldMouseState is stored last, so the next frame's release test compares against this
        /// frame.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            MouseState mouseState = Mouse.GetState();
           
            AvailableSessionsList.Update();

            mFadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;
            timer -= gameTime.ElapsedGameTime.TotalSeconds;

            // once session has been created attach event handlers for gamerleft and joined
            if (Globals.networkSession != null && Globals.sessionCreated)
            {
                // sessionCreated is lowered right after subscribing, so the handlers are attached
                // once per session; exitNetworking raises it again for the next one.
                Globals.networkSession.GamerLeft += new EventHandler<GamerLeftEventArgs>(GamerLeft);
                Globals.networkSession.GamerJoined += new EventHandler<GamerJoinedEventArgs>(GamerJoined);
                Globals.sessionCreated = false;
            }

            // search for sessions after every 10 sec
            if (timer <= 0 && Globals.SearchSessions)
            {
                // Searches only while Globals.SearchSessions is set; joining or creating clears
                // it, which stops further searches.
                timer = 10f; // XBOX needs at least 2 sec to make request 
                FindSessions();
            }

            // available sessions were found so add to box list
            if (listSessions == true && Globals.SearchSessions)
            {
                PopulateSessionsList();
            }

            // fade the notification icon in and out
            if(mFadeDelay <= 0)
            {
                // Each tick moves alpha by 0.01. Starting at 1.0, the first tick gives 1.01, which
                // flips the step to -0.01 and clamps back to 1.0, so alpha then falls to 0 and
                // climbs again.
                mFadeDelay = 0.001f;
                mAlphaValue += mFadeIncrement;
                if (mAlphaValue >= 1.0f || mAlphaValue <= 0.0f)
                {
                    mFadeIncrement *= -1;
                    mAlphaValue = MathHelper.Clamp(mAlphaValue, 0.0f, 1.0f);
                }

            }

            // Empties the list when a finished search reported no sessions.
            if (clearAvailableSessionsList)
            {
                AvailableSessionsList.ClearBox();
                clearAvailableSessionsList = false;
            }

            // update current state
            switch (Globals.currentNetworkState)
            {
                case Globals.NetState.SignIn:
                    Update_SignIn();
                    break;

                case Globals.NetState.CreateSession:

                    // Hosting waits until no session search is still pending.
                    if (asyncResult == null || asyncResult.IsCompleted)
                    {
                        Update_CreateSession();
                    }
                  
                    break;
                   
                case Globals.NetState.FindPlayer:
                    // remoteGamerLeft, set by GamerLeft, aborts to the BusyNetwork screen;
                    // otherwise PlayerCreated keeps polling.
                    if (!Globals.remoteGamerLeft)
                        PlayerCreated();
                    else
                    {
                        Globals.NetworkErrorMessage = "Networking is turned off or not connected";
                        ScreenManager.JumpToScreenByName("BusyNetwork");
                        signedInPlayer = null;
                        SelectedGamer = null;
                    }
                    break;

                case Globals.NetState.JoinNetwork:
                    PlayerJoined();
                    break;

                // After the countdown, play begins unless the opponent left meanwhile, with the
                // standard arrangement and the eight-by-eight grid set for the game screen.
                case Globals.NetState.StartGame:
                    if (!Globals.remoteGamerLeft)
                    {
                        Globals.gameState = Globals.GameState.Playing;
                        ScreenManager.JumpToScreenByName("GameScreen");
                        signedInPlayer = null;
                        SelectedGamer = null;

                        Globals.BoardArrangement = Globals.ArrangementType.Standard;
                        Globals.gridType = Globals.GridType.EightByEight;
                       
                    }
                    else
                    {
                        Globals.NetworkErrorMessage = "Network player left";
                        ScreenManager.JumpToScreenByName("BusyNetwork");
                        signedInPlayer = null;
                        SelectedGamer = null;
                    }
                    break;

                case Globals.NetState.Start:
                    // startTimer counts one-second steps. With startTimer 1 and startCountDown 3,
                    // as exitNetworking restores them, Draw shows 3, 2, 1 and the game starts
                    // about three seconds after entering Start.
                    Globals.startTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                    if (Globals.startTimer <= 0)
                    {
                        Globals.startCountDown--;
                        Globals.startTimer = 1;

                        if (Globals.startCountDown <= 0)
                        {
                            Globals.currentNetworkState = Globals.NetState.StartGame;
                            signedInPlayer = null;
                            SelectedGamer = null;
                        }
                    }
                    break;

                // Hovering highlights a button, holding the left mouse button or A shows it
                // pressed, and a click fires on release or on a fresh A press. The hit test uses
                // Globals.MousePosition, while the button state comes from Mouse.GetState.
                case Globals.NetState.actionUser:
                    if (rectangleJoin.Contains(new Point(Globals.MousePosition.X, Globals.MousePosition.Y)))
                    {
                        JoinState = ControlState.Highlighted;
                        if (mouseState.LeftButton == ButtonState.Pressed || UserAction.AButtonIsPressed())
                            JoinState = ControlState.Depressed;
                        if ((oldMouseState.LeftButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released) || UserAction.AButtonJUSTPressed())
                        {
                            JoinState = ControlState.Disabled;
                            // If the join is refused, the state stays actionUser and the button
                            // returns to Highlighted on the next frame.
                            ClickedJoinButton();
                        }
                    }
                    else
                        JoinState = ControlState.Unpressed;

                    if (rectangleCreate.Contains(new Point(Globals.MousePosition.X, Globals.MousePosition.Y)))
                    {
                        CreateState = ControlState.Highlighted;
                        if (mouseState.LeftButton == ButtonState.Pressed|| UserAction.AButtonIsPressed())
                            CreateState = ControlState.Depressed;
                        if ((oldMouseState.LeftButton == ButtonState.Pressed&& mouseState.LeftButton == ButtonState.Released) || UserAction.AButtonJUSTPressed())
                        {
                            CreateState = ControlState.Disabled;
                            ClickedCreateButton();
                        }
                    }
                    else
                        CreateState = ControlState.Unpressed;
                    break;
                case Globals.NetState.GamerReady:
                    // Marks each local gamer ready until the framework reports everyone ready or
                    // the session already playing, then starts the countdown.
                    if (Globals.networkSession != null)
                    {
                        if (Globals.networkSession.IsEveryoneReady == true || Globals.networkSession.SessionState == NetworkSessionState.Playing)
                        {
                            Globals.currentNetworkState = Globals.NetState.Start;
                        }
                        else
                        {
                            foreach (LocalNetworkGamer gamer in Globals.networkSession.LocalGamers)
                            {
                                if (!Globals.networkSession.IsEveryoneReady)
                                {
                                    gamer.IsReady = true;
                                }
                            }
                        }
                    }
                    break;
            }

            #region Back Button
            // Back is handled in every state, so the player can leave at any point in the lobby.
            if (rectangleBack.Contains(new Point(Globals.MousePosition.X, Globals.MousePosition.Y)))
            {
                BackState = ControlState.Highlighted;
                if (mouseState.LeftButton == ButtonState.Pressed || UserAction.AButtonIsPressed())
                    BackState = ControlState.Depressed;
                if ((oldMouseState.LeftButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released) || UserAction.AButtonJUSTPressed())
                {
                    BackState = ControlState.Depressed;
                    exitNetworking();
                }
            }
            else
                BackState = ControlState.Unpressed;
            #endregion

            if (UserAction.ExitMenu(Globals.player1.Index))
                exitNetworking();

            oldMouseState = mouseState;
            base.Update(gameTime);
        }

        private void ClickedJoinButton()
        {
            // Join is accepted only with a list item selected and a finished search. It then stops
            // searching and asks the manager to join the session at that list index.
            if (AvailableSessionsList.selectedItem >= 0 && asyncResult != null && asyncResult.IsCompleted)
            {
                JoinButtonClicked = true;
                Globals.SearchSessions = false;
                Globals.networkManager.JoinGame(AvailableSessionsList.selectedItem);
                Globals.currentNetworkState = Globals.NetState.JoinNetwork;
            }
        }

        // click disables the use of the button, flags so inputs can no longer be used
        private void ClickedCreateButton()
        {
            // Unlike Join, creation has no precondition; hosting itself is deferred to the
            // CreateSession case of Update.
            CreateButtonClicked = true;
            Globals.SearchSessions = false;
            DrawNoSessionAvailable = false;
            Globals.currentNetworkState = Globals.NetState.CreateSession;
        }
        
        /// <summary>
        /// Logs the message, stores it for the BusyNetwork screen and switches there; derived
        /// screens can override this.
        /// </summary>
        protected virtual void handleNetworkingException(Exception ex)
        {
            Console.WriteLine("Network Service: ERROR " + ex.Message);
            Globals.NetworkErrorMessage = ex.Message;
            ScreenManager.JumpToScreenByName("BusyNetwork");
        }

        private void exitNetworking()
        {
            // Disposes the session and aborts the manager, then restores the lobby's globals so
            // the next visit begins at SignIn with searching enabled, handlers ready to attach and
            // a three-second countdown. It then returns to the main menu as a single-player local
            // game.
            if (Globals.networkSession != null)
            {
                Globals.networkSession.Dispose();
                Globals.networkSession = null;
            }

            Globals.networkManager.Abort();

            
            Globals.currentNetworkState = Globals.NetState.SignIn;
            Globals.SearchSessions = true;
            Globals.sessionCreated = true;
            Audio.PlaySound("Sounds/Effects/MenuBack");
            ScreenManager.JumpToScreenByName("MainMenu");
            Globals.gameState = Globals.GameState.Menu;
            Globals.gameType = Globals.GameType.SinglePlayerLocal;
            Globals.startTimer = 1;
            Globals.startCountDown = 3;
            Globals.remoteGamerLeft = false;
            signedInPlayer = null;
            SelectedGamer = null;
           

        }
    }
}
