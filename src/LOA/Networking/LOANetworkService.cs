/*
 * Adapts the shared network service to this game. The session properties carry the TeamCoop game
 * type, and the gamer limits come from Globals. It adds public calls to enter the lobby and read
 * the sessions found by a search. When the other player leaves during an unfinished game, it sends
 * the player to the BusyNetwork screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace LOA.Networking
{
    public class LOANetworkService : Tomahawk.Runtime.Networking.NetworkService
    {      
        private NetworkSessionProperties sessionProperties;
        
        public LOANetworkService(GraphicsDevice device, Game g) : base(device, g)
        {
            sessionProperties = new NetworkSessionProperties();
            // The value goes into the GameType slot, and the base class passes this same property
            // set to both session creation and session search.
            sessionProperties[(int)DefaultSessionPropertiesSections.GameType] = (int)DefaultGameTypes.TeamCoop;
        }
        protected override void getConfigGamers(out int maxLocalGamers, out int privateGamerSlots, out int maxGamers)
        {
            maxLocalGamers = LOA.Globals.MaxLocalGamers;
            privateGamerSlots = 0;
            maxGamers = LOA.Globals.MaxGamers;
        }

        public void EnterLobby()
        {
            // Going through changeState makes the created or joined session current and hooks its
            // events.
            changeState(LOANetworkService.NetServiceStates.InLobby);    
        }
              
        protected override NetworkSessionProperties getNetworkSessionProperties()
        {
            return sessionProperties;
        }

        public AvailableNetworkSessionCollection GetAvailableSessions()
        {
            // Null until a session search has completed.
            return foundNetSessions;
        }

        // The lobby reports a leaving gamer itself; nothing else does during a game that is not yet won.
        protected override void OnGamerLeft(GamerLeftEventArgs e)
        {
            // A null result from CheckForVictory is treated as a game still in progress.
            if (Screen_Manager.ScreenManager.ActiveScreen.Name == "GameScreen" && LOA.Globals.GameBoard.CheckForVictory() == null)
            {
                LOA.Globals.NetworkErrorMessage = "Network player left";
                Screen_Manager.ScreenManager.JumpToScreenByName("BusyNetwork");
            }
        }
    }
}
