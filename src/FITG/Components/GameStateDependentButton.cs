using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using LOA;

namespace FITG.Components
{
    /// <summary>
    /// A button that is enabled only while the game is in one state.
    /// </summary>
    public class GameStateDependentButton : ThreeStateButton
    {
        private Globals.GameState state;

        public GameStateDependentButton(ContentManager content, string prefix, Vector2 position, Globals.GameState state)
            : base(content, prefix, position)
        {
            this.state = state;
        }

        public override void Update(GameTime gameTime)
        {
            Enabled = Globals.gameState == state;
            base.Update(gameTime);
        }
    }
}
