using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Screen_Manager
{
    /// <summary>
    /// The screen before the intro videos; nothing is shown on it.
    /// </summary>
    class PreIntroScreen : Screen
    {
        public PreIntroScreen(GraphicsDevice device, Game g)
            : base(device, g, "PreIntro")
        {
        }
    }
}
