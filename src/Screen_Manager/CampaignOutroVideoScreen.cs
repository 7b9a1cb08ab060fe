/*
 * Plays one of two campaign outro videos, chosen by whether the current player is player1. It
 * leaves to the credits or the level select when playback finishes or a key is pressed, and to the
 * main menu on the menu-exit input. Initialize sets PlayerWon before it calls LoadContent, which
 * picks the video from that flag; the constructor loads nothing.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

namespace Screen_Manager // note: put your project namespace here
{
	class CampaignOutroVideoScreen : Screen  
	{
		Video video;
		VideoPlayer player;
		Texture2D videoTexture;
		bool HasPlayedVideo = false;
		bool PlayerWon;

        public CampaignOutroVideoScreen(GraphicsDevice device, Game g) : base(device, g, "CampaignOutroVideo")
		{
			game = g;
		}

		public override bool Initialize()
		{
            player = new VideoPlayer();
            // Decided before LoadContent below, which picks the video from it.
            PlayerWon = LOA.Globals.CurrentPlayer == LOA.Globals.player1;

			LoadContent();
			return base.Initialize();
		}

		public override void LoadContent()
		{
			if(PlayerWon) video = game.Content.Load<Video>("Video/campaign outro 2");
            else video = game.Content.Load<Video>("Video/campaign outro 1");
			base.LoadContent();
		}

		public override void Shutdown()
		{
			base.Shutdown();
		}

		public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
			spriteBatch.Begin();

			// Once playback stops, the last texture is kept, so the final frame stays on screen.
			if (player.State != MediaState.Stopped)
				videoTexture = player.GetTexture();

			// The viewport is offset to center the video. For example, a 1280x720 screen with a
			// 640x360 video gives X 320, Y 180, width 960 and height 540.
			Viewport vp0 = new Viewport
			{
				X = (LOA.Globals.ScreenWidth - video.Width) / 2,
				Y = (LOA.Globals.ScreenHeight - video.Height) / 2,
				Height = LOA.Globals.ScreenHeight - ((LOA.Globals.ScreenHeight - video.Height) / 2),
				Width = LOA.Globals.ScreenWidth - ((LOA.Globals.ScreenWidth - video.Width) / 2)
			};

			_device.Viewport = vp0;
			_device.Clear(Color.Black);

			if (videoTexture != null)
			{
				spriteBatch.Draw(videoTexture, Vector2.Zero, Color.White);
			}

			spriteBatch.End();
		}

		public override void Update(GameTime gameTime)
		{
			// HasPlayedVideo makes playback start only once per visit.
			if (player.State == MediaState.Stopped && !HasPlayedVideo)
			{
				player.Play(video);
				HasPlayedVideo = true;
			}

			// Leaves on any key, or once the video has played through and stopped.
			if (LOA.UserAction.AnyKeyWasJUSTPressed(LOA.Globals.player1.Index) || (HasPlayedVideo && player.State == MediaState.Stopped))
			{
				if (player.State != MediaState.Stopped)
					player.Stop();
                HasPlayedVideo = false;
                // A campaign win goes to Credits and clears the flag; otherwise the level select
                // is entered and re-initialized.
                if (LOA.Globals.player1.didJustWinCampaign)
                {
                    ScreenManager.JumpToScreenByName("Credits");
                    LOA.Globals.player1.didJustWinCampaign = false;
                }
                else
                {
                    ScreenManager.JumpToScreenByName("CampaignLevelSelect");
                    ScreenManager.ActiveScreen.Initialize();
                }
			}
            else if (LOA.UserAction.ExitMenu(LOA.Globals.player1.Index))
            {
                if (player.State != MediaState.Stopped)
                    player.Stop();
                HasPlayedVideo = false;
                LOA.Audio.PlaySound(@"Sounds/Effects/MenuBack");
                ScreenManager.JumpToScreenByName("MainMenu");
            }

			base.Update(gameTime);
		}

	}
}
