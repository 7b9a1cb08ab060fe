/*
 * Shows a network error screen: a background panel, the global network error message centered on
 * screen (split over two lines when long), a spinning and pulsing loading sprite, and a Back
 * button. Update advances the pulse and tracks the button's hover and press state from the mouse.
 * A Back click, Enter or the menu-exit input calls endErrorScreen, which tears down the network
 * session, resets the shared LOA.Globals game and network fields and jumps to the main menu. Draw
 * reads the button state and the pulse alpha that Update leaves in the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Screen_Manager // note: put your project namespace here
{
	class BusyNetwork : Screen 
	{

		public override bool Initialize()
		{
			return base.Initialize();
		}

		/// <summary>
		/// Values 0, 1 and 2 double as indexes into buttonBack, so this order decides which texture
		/// each state draws.
		/// </summary>
		private enum ControlState
		{
			Unpressed,
			Highlighted,
			Depressed
		};


        Texture2D[] buttonBack;
        Rectangle rectangleBack;
        Texture2D gradientTexture;
        Texture2D catTexture;
        SpriteFont font;
		ControlState backState;
		MouseState oldMouseState;
		/// <summary>
		/// Pulse alpha for the loading sprite. Draw lerps from White towards Transparent by this
		/// amount, so 1 draws the sprite fully transparent and 0 fully white.
		/// </summary>
		private float mAlphaValue = 1f;
        /// <summary>
        /// Signed step added to mAlphaValue; its sign flips each time the alpha reaches 0 or 1.
        /// </summary>
        private float mFadeIncrement = .02f;
        /// <summary>
        /// Seconds between pulse steps; at 0.001 s nearly every frame takes a step.
        /// </summary>
        private double mFadeDelay = .001;

        public BusyNetwork(GraphicsDevice device, Game g) : base(device, g, "BusyNetwork")
		{
			// Content is loaded once here at construction, not in Initialize.
			LoadContent();
		}

		public override void LoadContent()
		{
			gradientTexture = game.Content.Load<Texture2D>("Textures/Backgrounds/options");
            catTexture = game.Content.Load<Texture2D>("Textures/Loading2");
            font = game.Content.Load<SpriteFont>("Fonts/ComponentFont");
            // Four slots, though the loop below fills only indexes 0 to 2.
            buttonBack = new Texture2D[4];
            rectangleBack = new Rectangle(565, 570, 150, 66);
			List<ControlState> states = new List<ControlState>();
			states.Add(ControlState.Depressed);
			states.Add(ControlState.Highlighted);
			states.Add(ControlState.Unpressed);
			foreach (ControlState b in states)
			{
				// The asset name is the shared prefix plus the state's name, so the prefix
				// followed by "Highlighted" lands in slot 1.
				buttonBack[(int)b] = game.Content.Load<Texture2D>(LOA.Globals.ButtonBackPrefix + b.ToString());
			}
			base.LoadContent();
		}

		public override void Shutdown()
		{
			base.Shutdown();
		}

		public override void Update(GameTime gameTime)
		{
            MouseState ms = Mouse.GetState();

            // Worked example: starting at alpha 1, the first step gives 1.02, which flips the
            // increment to -0.02 and clamps the alpha back to 1. The alpha then falls 0.02 per
            // step and reaches 0 after about 50 steps before climbing again.
            mFadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;
            if (mFadeDelay <= 0)
            {
                mFadeDelay = .001;

                mAlphaValue += mFadeIncrement;
                if (mAlphaValue >= 1 || mAlphaValue <= 0)
                {
                    mFadeIncrement *= -1;
                    mAlphaValue = MathHelper.Clamp(mAlphaValue, 0, 1);
                }
            }

            // The hit test uses the globally tracked mouse position, while the button press is
            // read from ms.
            if (rectangleBack.Contains(new Point(LOA.Globals.MousePosition.X, LOA.Globals.MousePosition.Y)))
            {
                BackState = ControlState.Highlighted;
                if (ms.LeftButton == ButtonState.Pressed)
                    BackState = ControlState.Depressed;
                // A click completes on release: the button was pressed last frame and is released
                // now while the pointer is over it.
                if (oldMouseState.LeftButton == ButtonState.Pressed && ms.LeftButton == ButtonState.Released)
                {
                    BackState = ControlState.Depressed;
                    endErrorScreen();
                }
            }
            else
                BackState = ControlState.Unpressed;

            // Keyboard or controller route to the same exit, independent of the mouse.
            if (LOA.UserAction.EnterKeyJUSTPressed() || LOA.UserAction.ExitMenu(LOA.Globals.player1.Index))
            {
                endErrorScreen();
            }

            // Saved for the release test on the next frame.
            oldMouseState = ms;
            base.Update(gameTime);
		}

        /// <summary>
        /// Disposes and clears the session before aborting the network manager. It then resets the
        /// network flags, the start timers and the game type to single-player local, plays the back
        /// sound and jumps to MainMenu.
        /// </summary>
        private void endErrorScreen()
        {
            if (LOA.Globals.networkSession != null)
            {
                LOA.Globals.networkSession.Dispose();
                LOA.Globals.networkSession = null;
            }
            LOA.Globals.networkManager.Abort();
            LOA.Globals.currentNetworkState = LOA.Globals.NetState.SignIn;
            LOA.Globals.SearchSessions = true;
            LOA.Globals.sessionCreated = true;
            LOA.Audio.PlaySound(@"Sounds/Effects/MenuBack");
            ScreenManager.JumpToScreenByName("MainMenu");
            LOA.Globals.gameState = LOA.Globals.GameState.Menu;
            LOA.Globals.startTimer = 1;
            LOA.Globals.startCountDown = 3;
            LOA.Globals.remoteGamerLeft = false;
            LOA.Globals.gameType = LOA.Globals.GameType.SinglePlayerLocal;
        }

		public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
            string message = LOA.Globals.NetworkErrorMessage;
            Vector2 GDeviceDims = new Vector2(LOA.Globals.ScreenWidth, LOA.Globals.ScreenHeight);        // note: put your project's screen resolution here
            // A Vector2 built from one argument sets both components, so the sprite is measured as
            // a square of its width.
            Vector2 catDims = new Vector2(catTexture.Width);
            Vector2 textDims = font.MeasureString(message);
            // The block is at least as wide as the sprite and tall enough for the text, the sprite
            // and 16 pixels between them; textPos centers that block on screen.
            textDims.X = Math.Max(textDims.X, catDims.X);
            textDims.Y = textDims.Y + (catDims.Y + 16);       // note: 16 pixel padding here
            Vector2 textPos = (GDeviceDims - textDims) / 2;
            Rectangle back = new Rectangle(50, 50, 1180, 620);

            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, back, Color.White);
            spriteBatch.Draw(buttonBack[(int)BackState], new Vector2(rectangleBack.Left, rectangleBack.Top), Color.White);

            // Messages of 50 or more characters are cut at the midpoint and a hyphen is added. For
            // example, 60 characters gives characters 0-29 plus "-" and characters 30-59, each
            // centered on its own, with the first raised 25 pixels.
            if (message.Length >= 50)
            {
                string Line1, Line2;
                Line1 = message.Substring(0, message.Length / 2);
                Line1 += "-";
                Line2 = message.Substring(message.Length / 2);
                Vector2 GDeviceDims1 = new Vector2(LOA.Globals.ScreenWidth, LOA.Globals.ScreenHeight);

                Vector2 textDims1 = font.MeasureString(Line1);
                textDims1.X = Math.Max(textDims1.X, catDims.X);
                textDims1.Y = textDims1.Y + (catDims.Y + 16);
                Vector2 textPos1 = (GDeviceDims1 - textDims1) / 2;

                Vector2 textDims2 = font.MeasureString(Line2);
                textDims2.X = Math.Max(textDims2.X, catDims.X);
                textDims2.Y = textDims2.Y + (catDims.Y + 16);
                Vector2 textPos2 = (GDeviceDims1 - textDims2) / 2;



                spriteBatch.DrawString(font, Line1, new Vector2(textPos1.X, textPos1.Y - 25), Color.White);
                spriteBatch.DrawString(font, Line2, textPos2, Color.White);
            }
            else
                spriteBatch.DrawString(font, message, textPos, Color.White);
            spriteBatch.End();

            // Total game seconds serve as the rotation angle in radians, so the sprite turns once
            // about every 6.28 seconds.
            float timer = (float)gameTime.TotalGameTime.TotalSeconds * 1;
            


            // The sprite is placed using the unsplit message's block: centered horizontally, with
            // its center half a sprite height above the block's bottom. The origin catDims / 2
            // makes it spin about its own center.
            Vector2 catPosition = new Vector2(textPos.X + textDims.X / 2, textPos.Y + textDims.Y - catDims.Y / 2);
            // A separate additive batch draws the sprite over everything from the first batch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            spriteBatch.Draw(catTexture, catPosition, null, Color.Lerp(Color.White, Color.Transparent, mAlphaValue), timer, catDims / 2, 1f, SpriteEffects.None, 0f);
            spriteBatch.End();
		}

        private ControlState BackState
        {
            get { return backState; }
            set { backState = value; }
        }


	}
}
