using Microsoft.Xna.Framework;

namespace Tomahawk.Runtime.Networking
{
    /// <summary>
    /// Forwards calls to the loaded service. Every call is a no-op until LoadService has been given
    /// one.
    /// </summary>
    public class NetworkManager
    {
        private NetworkService currentService;

        public void Initialize(Game game)
        {

        }

        /// <summary>
        /// The NetworkService that is loaded should handle updating, creating
        /// server, deleting server, changing server, etc...
        /// </summary>
        public void LoadService(NetworkService newService)
        {
            // Only swaps the reference. Call Abort first if the old service's session should be
            // disposed.
            currentService = newService;
        }

        /// <summary>
        /// Creates a game
        /// </summary>
        /// <param name="waitTime">The amount of time the host should 
        /// wait for other game instances before the game begins; 
        /// also the amount of time before the host disappears from 
        /// the main menu</param>
        public void HostGame(float waitTime)
        {
            if (currentService != null)
            {
                currentService.CreateGame(waitTime);
            }
        }

        /// <summary>
        /// Starts joining the game at the given index
        /// </summary>
        /// <param name="index"></param>
        public void JoinGame(int index)
        {
            if (currentService != null)
            {
                currentService.StartJoinGame(index);
            }
        }

        internal void Update(float elapsedTime)
        {
            if (currentService != null)
            {
                currentService.Update(elapsedTime);
            }
        }

        public void Abort()
        {
            if (currentService != null)
            {
                currentService.Abort();
            }
        }
    }
}
