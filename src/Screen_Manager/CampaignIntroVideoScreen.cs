/*
 * Shows the pre-match campaign intro: the two campaign characters' names and portraits, which step
 * towards each other once per second while tilting back and forth, then starts a single-player
 * match against the AI. Initialize resets the positions and timer and loads the two portraits
 * chosen by player2's faction and player1's campaign level. Draw picks the names from the same two
 * values. Update animates until the portraits meet or any key is pressed, then sets up the shared
 * players, a new board and the game state and jumps to GameScreen. Initialize has to run before
 * Draw or Update, because both use the portraits it loads.
 */
using System;
using System.Collections.Generic;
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
	class CampaignIntroVideoScreen : Screen
	{
		SpriteFont smallerFont;

		/// <summary>
		/// Pixels each portrait moves per one-second tick.
		/// </summary>
		int step = 50;
		/// <summary>
		/// Tilt in radians, applied as positive to your portrait and negative to the opponent's.
		/// </summary>
		double rotation = 0;
		bool tiltToggle = false;
		/// <summary>
		/// Set when the portraits overlap or a key is pressed; Update acts on it once and then
		/// clears it.
		/// </summary>
		bool finished = false;

		Vector2 namePositionYou = new Vector2(128, 100);
		Vector2 namePositionOpponent = new Vector2(650, 100);
		Vector2 imagePositionYou = new Vector2(128, 500);
		Vector2 imagePositionOpponent = new Vector2(950, 500);
		/// <summary>
		/// Game time of the last movement tick; zero (new TimeSpan) marks that no tick has been
		/// timed yet.
		/// </summary>
		TimeSpan moveTimer;

		Texture2D characterTextureYou;
		Texture2D characterTextureOpponent;

		List<string> characterTextureLocationsConservation;
		List<string> characterTextureLocationsOil;
		List<string> characterTextureLocationsRogue;
		List<string> characterTextureLocationsNature;

        /// <summary>
        /// Constructor for the Campaign Intro Screen
        /// </summary>
        public CampaignIntroVideoScreen(GraphicsDevice device, Game g)
            : base(device, g, "CampaignIntroVideo")
        {
            // The base constructor also receives g; this assignment repeats it.
            game = g;
			LoadContent();
        }

        public override bool Initialize()
        {
			// Zeroing the timer and restoring the start positions lets the animation replay each
			// time the screen is entered.
			moveTimer = new TimeSpan();
			imagePositionYou = new Vector2(128, 500);
			imagePositionOpponent = new Vector2(950, 500);
			InitializeCharacterTextures();
            return base.Initialize();
        }

        public override void LoadContent()
        {
			smallerFont = game.Content.Load<SpriteFont>("Fonts/36days22");
            base.LoadContent();
			// Zeroed after the base call, the same as in Initialize.
			moveTimer = new TimeSpan();
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // A full-screen viewport makes this screen draw from the origin even if a previous
            // screen left a smaller viewport set.
            Viewport vp0 = new Viewport
            {
                Height = LOA.Globals.ScreenHeight,
                Width = LOA.Globals.ScreenWidth
            };

            _device.Viewport = vp0;
            _device.Clear(Color.Black);

            spriteBatch.Begin();
            spriteBatch.Draw(LOA.Globals.menuBackground, Vector2.Zero, Color.White);

			// Both names stay empty if player2's faction matches none of the cases.
			string yourName = "";
			string opponentName = "";
			
			// Name pairs follow player2's faction and player1's level index. For example, Nature
			// takes yourName from the Nature list and opponentName from the Rogue list at the same
			// level.
			switch (LOA.Globals.player2.Faction)
			{
				case LOA.Globals.FactionType.Conservation:
					yourName = LOA.Globals.ConservationCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					opponentName = LOA.Globals.OilCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					break;
				case LOA.Globals.FactionType.Oil:
					opponentName = LOA.Globals.ConservationCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					yourName = LOA.Globals.OilCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					break;
				case LOA.Globals.FactionType.Nature:
					yourName = LOA.Globals.NatureCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					opponentName = LOA.Globals.RogueCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					break;
				case LOA.Globals.FactionType.Rogue:
					opponentName = LOA.Globals.NatureCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					yourName = LOA.Globals.RogueCampaignLevels[LOA.Globals.player1.CurrentCampaignLevel];
					break;
			}

			spriteBatch.DrawString(smallerFont, "You: " + yourName, namePositionYou, Color.Orange);
			// Rotation is about the top-left corner (origin Vector2.Zero), and the two portraits
			// tilt in opposite directions.
			spriteBatch.Draw(characterTextureYou, imagePositionYou, null, Color.White, (float)rotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
			spriteBatch.DrawString(smallerFont, "Opponent: " + opponentName, namePositionOpponent, Color.Yellow);
			spriteBatch.Draw(characterTextureOpponent, imagePositionOpponent, null, Color.White, (float)-rotation, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);

			spriteBatch.End();
        }

		public override void Update(GameTime gameTime)
		{
			// One tick per elapsed second of game time, skipped while the game is paused.
			if (gameTime.TotalGameTime > moveTimer + TimeSpan.FromMilliseconds(1000))
			{
				if (LOA.Globals.gameState != LOA.Globals.GameState.Paused)
				{
					// Alternates between +π/10 and -π/10 (18 degrees) on each tick.
					if (tiltToggle)
					{
						rotation = Math.PI / 10;
					}
					else
					{
						rotation = -Math.PI / 10;
					}

					tiltToggle = !tiltToggle;

					imagePositionOpponent.X -= step;
					imagePositionYou.X += step;

					// Overlap test: your right edge has passed the opponent's left edge. Worked
					// example: starting from 128 and 950, the gap closes 100 pixels per tick. With
					// a 200-pixel-wide portrait, 128 + 50n + 200 > 950 - 50n first holds at n = 7,
					// about seven seconds.
					if (imagePositionYou.X + characterTextureYou.Width > imagePositionOpponent.X)
						finished = true;
					moveTimer = gameTime.TotalGameTime;
				}
			}

			// Reached with a zero timer only when the tick above did not run, for example while
			// paused. It restores the start positions and starts timing from now.
			if (new TimeSpan() == moveTimer)
			{
				imagePositionYou = new Vector2(128, 500);
				imagePositionOpponent = new Vector2(950, 500);
				moveTimer = gameTime.TotalGameTime;
			}

			// Any key skips the rest of the animation.
			if (LOA.UserAction.AnyKeyWasJUSTPressed(LOA.Globals.player1.Index))
				finished = true;

			if(finished)
			{
				// Cleared first so the match setup below runs only once.
				finished = false;
                LOA.Audio.PlaySound(@"Sounds/Effects/MenuSelection");
                LOA.Globals.gameState = LOA.Globals.GameState.Playing;
                LOA.Globals.gameType = LOA.Globals.GameType.SinglePlayerLocal;
                Random random = new Random();
                // Next(0, 2) yields 0 or 1. On 1, player1 gets Black and moves first; on 0,
                // player1 gets White and player2 moves first.
                int choice = random.Next(0, 2);

                if (choice == 1)
                {
                    LOA.Globals.player1.Color = Color.Black;
                    LOA.Globals.player2.Color = Color.White;
                    LOA.Globals.CurrentPlayer = LOA.Globals.player1;
                }
                else
                {
                    LOA.Globals.player1.Color = Color.White;
                    LOA.Globals.player2.Color = Color.Black;
                    LOA.Globals.CurrentPlayer = LOA.Globals.player2;
                }

                // In the campaign, player1 is human and player2 is the AI.
                LOA.Globals.player1.IsAI = false;
                LOA.Globals.player2.IsAI = true;

                // A fresh board is built, initialized and loaded before switching to the game
                // screen that uses it.
                LOA.Globals.GameBoard = new LOA.Board(game);
                LOA.Globals.GameBoard.Initialize();
                LOA.Globals.GameBoard.LoadContent();
                LOA.Globals.player1.DidBeginCampaignAnyTimeEver = true;
                ScreenManager.JumpToScreenByName("GameScreen");
			}

			base.Update(gameTime);
		}

		/// <summary>
		/// Builds four path lists of ten entries each, in level order. It then loads the opponent
		/// portrait from player2's faction list and your portrait from the paired faction's list
		/// (Conservation with Oil, Nature with Rogue), both at player1's current level, which must
		/// be 0 to 9.
		/// </summary>
		private void InitializeCharacterTextures()
		{
			string characterBase = "Campaign Characters/";
			characterTextureLocationsConservation = new List<string>();
			characterTextureLocationsOil = new List<string>();
			characterTextureLocationsNature = new List<string>();
			characterTextureLocationsRogue = new List<string>();

			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/democrats");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/birds");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/peta");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/oceana");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/wwf");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/epa");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/greenpeace");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/irwin");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/whales");
			characterTextureLocationsConservation.Add(characterBase + @"/Conservation/obama");

			characterTextureLocationsNature.Add(characterBase + @"/Nature/dolphins");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/louisiana");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/gore");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/seagull");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/seals");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/tree");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/pickles");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/penguin");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/bears");
			characterTextureLocationsNature.Add(characterBase + @"/Nature/mother nature");

			characterTextureLocationsOil.Add(characterBase + @"/Oil/republicans");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/deepwater");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/fat cats");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/offshore");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/bono");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/shell");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/haliburton");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/exxon");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/chevron");
			characterTextureLocationsOil.Add(characterBase + @"/Oil/tony");

			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/meerkat");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/evil birds");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/florida");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/rings");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/navy seals");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/godzira");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/egg");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/penguinBad");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/grylls");
			characterTextureLocationsRogue.Add(characterBase + @"/Rogue/chuck");

			// A faction not listed here matches no case and leaves both textures as they were.
			switch (LOA.Globals.player2.Faction)
			{
				case LOA.Globals.FactionType.Conservation:
					characterTextureOpponent = game.Content.Load<Texture2D>(characterTextureLocationsConservation[LOA.Globals.player1.CurrentCampaignLevel]);
					characterTextureYou = game.Content.Load<Texture2D>(characterTextureLocationsOil[LOA.Globals.player1.CurrentCampaignLevel]);
					break;
				case LOA.Globals.FactionType.Nature:
					characterTextureOpponent = game.Content.Load<Texture2D>(characterTextureLocationsNature[LOA.Globals.player1.CurrentCampaignLevel]);
					characterTextureYou = game.Content.Load<Texture2D>(characterTextureLocationsRogue[LOA.Globals.player1.CurrentCampaignLevel]);
					break;
				case LOA.Globals.FactionType.Oil:
					characterTextureOpponent = game.Content.Load<Texture2D>(characterTextureLocationsOil[LOA.Globals.player1.CurrentCampaignLevel]);
					characterTextureYou = game.Content.Load<Texture2D>(characterTextureLocationsConservation[LOA.Globals.player1.CurrentCampaignLevel]);
					break;
				case LOA.Globals.FactionType.Rogue:
					characterTextureOpponent = game.Content.Load<Texture2D>(characterTextureLocationsRogue[LOA.Globals.player1.CurrentCampaignLevel]);
					characterTextureYou = game.Content.Load<Texture2D>(characterTextureLocationsNature[LOA.Globals.player1.CurrentCampaignLevel]);
					break;
			}
		}

	}
}
