using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LOA;

namespace Screen_Manager
{
    /// <summary>
    /// The title screen: waits for a key, a button or a click, takes the pad that pressed it
    /// as the first player's and goes on to the main menu.
    /// </summary>
    class SplashScreen : Screen
    {
        private const string prompt = "Press any key to start";

        public SplashScreen(GraphicsDevice device, Game g)
            : base(device, g, "Splash")
        {
            LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
            {
                if (UserAction.AdvanceFromSplash(index) || UserAction.LeftMouseJUSTClicked())
                {
                    Globals.player1.Index = index;
                    UserAction.SetPlayerIndex(index);
                    Globals.gameState = Globals.GameState.Menu;
                    ScreenManager.JumpToScreenByName("MainMenu");
                    return;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Vector2 size = spriteFont.MeasureString(prompt);
            spriteBatch.Begin();
            spriteBatch.DrawString(spriteFont, prompt,
                new Vector2((Globals.ScreenWidth - size.X) / 2, Globals.ScreenHeight * 3 / 4), Color.White);
            spriteBatch.End();
        }
    }
}
