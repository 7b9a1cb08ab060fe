/*
 * Shows the campaign levels for player one's faction, with a high score beside each level, names
 * for both sides of the highlighted level, a level description that is revealed a little wider on
 * each update, and Back and Play buttons. Initialize builds one menu item for each level index
 * from 0 through player1.MaxCampaignLevel and resets the reveal width. Update widens that width,
 * reads keyboard, gamepad and mouse input, and on a selection stores the level, maps its index to
 * an AI difficulty and jumps to "CampaignIntroVideo"; Back jumps to "MainMenu". Draw reads
 * CurrentMenuItem, maxDescriptionSize and the button states that Update leaves behind, and opens
 * the level's description file on every call. Mouse clicks are found by comparing the current
 * mouse state with the one saved at the end of the previous Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LOA;
using System.IO;

namespace Screen_Manager
{
    /// <summary>
    /// A MenuWithItems screen registered under the name "CampaignLevelSelect"; keyboard and gamepad
    /// navigation of CurrentMenuItem is handled by the base Update, which this class calls last.
    /// </summary>
    class CampaignLevelSelectScreen : MenuWithItems
    {
        /// <summary>
        /// Used for the "You:" and "Opponent:" captions, which are smaller than the menu text drawn
        /// with the base spriteFont.
        /// </summary>
        SpriteFont smallerFont;
        /// <summary>
        /// Filled by InitializeCharacterTextures, ten textures per list, chosen by player two's
        /// faction.
        /// </summary>
        List<Texture2D> characterTexturesYou, characterTexturesOpponent;
        /// <summary>
        /// Content paths of character portraits, ten per faction, built in
        /// InitializeCharacterTextures.
        /// </summary>
        List<string> characterTextureLocationsConservation, characterTextureLocationsOil,
            characterTextureLocationsRogue, characterTextureLocationsNature;

        /// <summary>
        /// The mouse state from the previous Update; a release now after a press then counts as one
        /// click on a button.
        /// </summary>
        MouseState oldMouseState;
        /// <summary>
        /// Screen-space hit areas of the two buttons, also used as their draw rectangles.
        /// </summary>
        Rectangle rectangleBack, rectanglePlay;
        /// <summary>
        /// One texture per ControlState, indexed by the enum's integer value.
        /// </summary>
        Texture2D[] buttonBack, buttonPlay;
        /// <summary>
        /// Used to draw the level description one character at a time.
        /// </summary>
        SpriteFont outlineFont;

        /// <summary>
        /// The values 0, 1 and 2 index buttonBack and buttonPlay, and their names complete the
        /// button texture asset names.
        /// </summary>
        private enum ControlState { Unpressed, Highlighted, Depressed };

        private ControlState BackState { get; set; }
        private ControlState PlayState { get; set; }

        /// <summary>
        /// Content is loaded here once, while the menu items, reveal width and character textures
        /// are set up later in Initialize.
        /// </summary>
        public CampaignLevelSelectScreen(GraphicsDevice device, Game g)
            : base(device, g, "CampaignLevelSelect")
        {
            game = g;
            // Top-left of the first level name; Draw places the column headers 55 pixels above it.
            MenuItemPosition = new Vector2(128, 100);
            LoadContent();
        }

        /// <summary>
        /// Rebuilds the menu from player one's current faction and progress, so it has to run after
        /// those are set.
        /// </summary>
        public override bool Initialize()
        {
            MenuItems = new List<MenuItem>();

            // The bound is inclusive, so MaxCampaignLevel 2 gives three items with indices 0, 1
            // and 2; each faction's level-name array needs at least MaxCampaignLevel + 1 entries.
            for (int i = 0; i <= Globals.player1.MaxCampaignLevel; i++)
            {
                // A faction with no matching case adds no item for that index, which would leave
                // MenuItems empty.
                switch (Globals.player1.Faction)
                {
                    case Globals.FactionType.Conservation:
                        AddMenuItem(Globals.ConservationCampaignLevels[i], i);
                        break;

                    case Globals.FactionType.Nature:
                        AddMenuItem(Globals.NatureCampaignLevels[i], i);
                        break;

                    case Globals.FactionType.Oil:
                        AddMenuItem(Globals.OilCampaignLevels[i], i);
                        break;

                    case Globals.FactionType.Rogue:
                        AddMenuItem(Globals.RogueCampaignLevels[i], i);
                        break;

                }
            }

            // Starting reveal width in pixels for the description; Update adds 5 to it on every
            // tick.
            maxDescriptionSize = 30;
            InitializeCharacterTextures();
            // Selection starts on the first level; Draw indexes MenuItems with it, so the list
            // must not be empty.
            CurrentMenuItem = 0;
            return base.Initialize();
        }

        public override void LoadContent()
        {
            smallerFont = game.Content.Load<SpriteFont>("Fonts/36days22");

            outlineFont = game.Content.Load<SpriteFont>("Fonts/ComponentFont");

            // Seeds the previous mouse state so the first Update does not report a click for a
            // button that was already held.
            oldMouseState = Mouse.GetState();

            buttonBack = new Texture2D[3];
            buttonPlay = new Texture2D[3];

            // Both buttons are 150 by 66 pixels on the same row, 300 pixels apart.
            rectangleBack = new Rectangle(700, 650, 150, 66);
            rectanglePlay = new Rectangle(1000, 650, 150, 66);

            // Loads all three states so every ControlState value has a texture before Draw indexes
            // the arrays.
            foreach (ControlState state in new List<ControlState> { ControlState.Depressed, ControlState.Highlighted, ControlState.Unpressed })
            {
                // The asset name is the prefix followed by the enum name, for example
                // ButtonBackPrefix + "Highlighted", stored at index 1.
                buttonBack[(int)state] = game.Content.Load<Texture2D>(Globals.ButtonBackPrefix + state);
                buttonPlay[(int)state] = game.Content.Load<Texture2D>(Globals.ButtonPlayPrefix + state);
            }

            base.LoadContent();
        }
        public override void Shutdown() { base.Shutdown(); }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            // A new Viewport has X and Y of 0, so with the global width and height it covers the
            // whole screen.
            Viewport viewport = new Viewport();
            viewport.Height = Globals.ScreenHeight;
            viewport.Width = Globals.ScreenWidth;
            _device.Viewport = viewport;
            _device.Clear(Color.Black);
            spriteBatch.Draw(Globals.menuBackground, Vector2.Zero, Color.White);
            // Running index of the menu item being drawn, used to pick that level's score from the
            // faction's score array.
            int counter = 0;

            Vector2 pos = MenuItemPosition;
            int offset = MenuItemSpacing;

            // Column headers: level names go at MenuItemPosition.X and scores 350 pixels to the
            // right.
            spriteBatch.DrawString(spriteFont, "Level", new Vector2(pos.X, pos.Y - 55), Color.White);
            spriteBatch.DrawString(spriteFont, "High Score", new Vector2(pos.X + 350, pos.Y - 55), Color.White);

            foreach (MenuItem item in MenuItems)
            {
                // The selected item is drawn in coral and the others in a fixed blue.
                if (item == MenuItems[CurrentMenuItem])
                    spriteBatch.DrawString(spriteFont, item.Name, pos, Color.Coral);
                else
                    spriteBatch.DrawString(spriteFont, item.Name, pos, new Color(30, 30, 178, 255));
                // Scores are drawn only once player data has been read; otherwise only the names
                // appear.
                if(Globals.player1.DidReadData)
                {
                    // Score arrays are indexed by menu position, so each needs at least as many
                    // entries as there are menu items.
                    switch(Globals.player1.Faction)
                    {
                        case (Globals.FactionType.Conservation):
                            spriteBatch.DrawString(spriteFont, Globals.player1.LevelScoresConservation[counter].ToString(), new Vector2(pos.X + 350, pos.Y), Color.White);
                            break;

                        case (Globals.FactionType.Nature):
                            spriteBatch.DrawString(spriteFont, Globals.player1.LevelScoresNature[counter].ToString(), new Vector2(pos.X + 350, pos.Y), Color.White);
                            break;

                        case (Globals.FactionType.Oil):
                            spriteBatch.DrawString(spriteFont, Globals.player1.LevelScoresOil[counter].ToString(), new Vector2(pos.X + 350, pos.Y), Color.White);
                            break;

                        case (Globals.FactionType.Rogue):
                            spriteBatch.DrawString(spriteFont, Globals.player1.LevelScoresRogue[counter].ToString(), new Vector2(pos.X + 350, pos.Y), Color.White);
                            break;
                    }
                }
                counter++;
                // Each following item sits MenuItemSpacing pixels lower, for example 100, then 100
                // + spacing.
                pos.Y += offset;
            }

            // Anchors for the two sides; the captions go 30 pixels above each.
            Vector2 youImagePos = new Vector2(700, 100);
            Vector2 opponentImagePos = new Vector2(950, 100);
            string yourName = "";
            string opponentName = "";

            #region Determine Faction Asset strings
            // Conservation is paired with Oil and Nature with Rogue; both names come from the
            // level-name arrays at the selected index, so that index must be valid in the paired
            // faction's array too.
            switch (Globals.player1.Faction)
            {
                case Globals.FactionType.Conservation:
                    opponentName = Globals.ConservationCampaignLevels[CurrentMenuItem];
                    yourName = Globals.OilCampaignLevels[CurrentMenuItem];
                    break;

                case Globals.FactionType.Oil:
                    yourName = Globals.ConservationCampaignLevels[CurrentMenuItem];
                    opponentName = Globals.OilCampaignLevels[CurrentMenuItem];
                    break;

                case Globals.FactionType.Nature:
                    opponentName = Globals.NatureCampaignLevels[CurrentMenuItem];
                    yourName = Globals.RogueCampaignLevels[CurrentMenuItem];
                    break;

                case Globals.FactionType.Rogue:
                    yourName = Globals.NatureCampaignLevels[CurrentMenuItem];
                    opponentName = Globals.RogueCampaignLevels[CurrentMenuItem];
                    break;

            }
            #endregion

            spriteBatch.DrawString(smallerFont, "You: " + yourName, new Vector2(youImagePos.X, youImagePos.Y - 30), Color.Yellow);

            spriteBatch.DrawString(smallerFont, "Opponent: " + opponentName, new Vector2(opponentImagePos.X, opponentImagePos.Y - 30), Color.Yellow);


            Vector2 textPos = new Vector2(550, 375);
            // Level files are numbered from 1, so faction Oil with item 2 selected reads
            // "Content/Campaign Level Descriptions/Oil/OilLevel3.txt"; a missing file makes the
            // StreamReader constructor throw inside Draw.
            string path = "Content/Campaign Level Descriptions/" + Globals.player1.Faction + "/"
                + Globals.player1.Faction + "Level" + (CurrentMenuItem + 1) + ".txt";

            // The file is opened and read on every Draw call, and the using block closes it each
            // time.
            using (TextReader tr = new StreamReader(path))
            {
                string temp;

                // Vertical gap in pixels between description lines.
                float descriptionOffset = 50;
                // ReadLine returns null at end of file, which ends the loop; an empty line still
                // moves the next line down.
                while ((temp = tr.ReadLine()) != null)
                {
                    foreach (char c in temp)
                    {
                        // Characters start at x = 550 and stop once x reaches 550 +
                        // maxDescriptionSize, so each line shows more as Update grows that width;
                        // the break leaves only this line, and the next line is clipped at the
                        // same width.
                        if (textPos.X >= maxDescriptionSize + 550.0f)
                                break;

                            // Each character is drawn at 0.75 horizontal scale and full height,
                            // with no rotation and no origin offset.
                            spriteBatch.DrawString(
                                outlineFont,
                                c.ToString(),
                                textPos,
                                Color.Azure,
                                0,
                                Vector2.Zero,
                                new Vector2(.75f, 1f),
                                SpriteEffects.None,
                                1.0f);

                            // The advance is the character's unscaled width plus the font's
                            // spacing, times 0.75 and truncated; a width of 20 with spacing 0
                            // moves x by 15.
                            textPos.X += (int)((outlineFont.MeasureString(c.ToString()).X + outlineFont.Spacing)*.75);
                    }
                    // Each new line starts again at the left edge, 50 pixels lower.
                    textPos.X = 550;
                    textPos.Y += descriptionOffset;
                }
            }

            // The state values set by Update select which of the three textures is drawn.
            spriteBatch.Draw(buttonBack[(int)BackState], rectangleBack, Color.White);
            spriteBatch.Draw(buttonPlay[(int)PlayState], rectanglePlay, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Runs every tick; it handles selection, back, both buttons and then the base menu
        /// navigation.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Grows the description reveal width by 5 pixels per tick with no upper limit; after
            // 20 ticks it is 130 pixels.
            maxDescriptionSize += 5;
            MouseState mouseState = Mouse.GetState();

            // A selection comes from the menu-select input for player one or from a left click
            // while the pointer is over a menu item.
            if (UserAction.MenuSelectionMade(Globals.player1.Index) || (UserAction.LeftMouseJUSTClicked() && IsOverMenuItem))
            {
                Audio.PlaySound("Sounds/Effects/MenuSelection");
                // The chosen index is stored before the screen change so the next screen can read
                // which level to play.
                Globals.player1.CurrentCampaignLevel = CurrentMenuItem;
                // Indices 0 to 2 give Easy, 3 to 5 Medium, 6 to 8 Hard, 9 Impossible, and any
                // other index Medium.
                switch (CurrentMenuItem)
                {
                    case 0:
                        Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                        break;
                    case 1:
                        Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                        break;
                    case 2:
                        Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                        break;
                    case 3:
                        Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                        break;
                    case 4:
                        Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                        break;
                    case 5:
                        Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                        break;
                    case 6:
                        Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                        break;
                    case 7:
                        Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                        break;
                    case 8:
                        Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                        break;
                    case 9:
                        Globals.AIdifficulty = Globals.AIDifficulty.Impossible;
                        break;
                    default:
                        Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                        break;
                }
                ScreenManager.JumpToScreenByName("CampaignIntroVideo");
            }
            else if (UserAction.ExitMenu(Globals.player1.Index))
            {
                Audio.PlaySound("Sounds/Effects/MenuBack");
                ScreenManager.JumpToScreenByName("MainMenu");
            }

            // The pointer position comes from Globals.MousePosition, while the button state comes
            // from the local Mouse.GetState snapshot.
            if (rectangleBack.Contains(new Point(Globals.MousePosition.X, Globals.MousePosition.Y)))
            {
                BackState = ControlState.Highlighted;

                // Holding the button over the control shows it pressed; a press that started
                // elsewhere also counts.
                if (mouseState.LeftButton == ButtonState.Pressed)
                    BackState = ControlState.Depressed;

                // A click is a press in the previous tick followed by a release in this one while
                // over the button, so it fires once per release.
                if (oldMouseState.LeftButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released)
                {
                    BackState = ControlState.Depressed;
                    Audio.PlaySound("Sounds/Effects/MenuBack");
                    ScreenManager.JumpToScreenByName("MainMenu");
                }
            }
            else
                BackState = ControlState.Unpressed;

            // Same click rules as the Back button, but it starts the selected level.
            if (rectanglePlay.Contains(new Point(Globals.MousePosition.X, Globals.MousePosition.Y)))
            {
                PlayState = ControlState.Highlighted;

                if (mouseState.LeftButton == ButtonState.Pressed)
                    PlayState = ControlState.Depressed;

                //Released means clicked
                if (oldMouseState.LeftButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released)
                {
                    PlayState = ControlState.Depressed;
                    Audio.PlaySound("Sounds/Effects/MenuSelection");
                    Globals.player1.CurrentCampaignLevel = CurrentMenuItem;
                    // The same index-to-difficulty mapping as the menu-selection path above, so a
                    // change to one should also be made to the other.
                    switch (CurrentMenuItem)
                    {
                        case 0:
                            Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                            break;
                        case 1:
                            Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                            break;
                        case 2:
                            Globals.AIdifficulty = Globals.AIDifficulty.Easy;
                            break;
                        case 3:
                            Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                            break;
                        case 4:
                            Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                            break;
                        case 5:
                            Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                            break;
                        case 6:
                            Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                            break;
                        case 7:
                            Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                            break;
                        case 8:
                            Globals.AIdifficulty = Globals.AIDifficulty.Hard;
                            break;
                        case 9:
                            Globals.AIdifficulty = Globals.AIDifficulty.Impossible;
                            break;
                        default:
                            Globals.AIdifficulty = Globals.AIDifficulty.Medium;
                            break;
                    }

                    // Only this mouse path clears FirstTime; choosing a level with the menu-select
                    // input leaves it unchanged.
                    Globals.FirstTime = false;
                    
                    ScreenManager.JumpToScreenByName("CampaignIntroVideo");
                }
            }
            else
                PlayState = ControlState.Unpressed;

            // Saved after both buttons are checked so that the next tick compares against this
            // tick's state.
            oldMouseState = mouseState;
            // The base update runs after this screen's own input handling and screen changes in
            // the same tick.
            base.Update(gameTime);

        }

        /// <summary>
        /// Builds the portrait path lists and loads two sets of ten textures, picked by player
        /// two's faction rather than player one's.
        /// </summary>
        void InitializeCharacterTextures()
        {
            // Each entry appends a path that itself begins with "/", so the asset names contain
            // two slashes in a row after this prefix.
            string CharacterTextureLocation = "Campaign Characters/";

            #region Add Character Texture Locations
            // All four lists are rebuilt on each call, so calling Initialize again does not add
            // duplicates.
            characterTextureLocationsConservation = new List<string>();
            characterTextureLocationsOil = new List<string>();
            characterTextureLocationsNature = new List<string>();
            characterTextureLocationsRogue = new List<string>();

            // Ten entries per faction, in a fixed order that lines up with the level indices 0
            // through 9.
            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/democrats");
            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/birds");

            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/peta");
            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/oceana");

            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/wwf");
            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/epa");

            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/greenpeace");
            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/irwin");

            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/whales");
            characterTextureLocationsConservation.Add(CharacterTextureLocation + "/Conservation/obama");


            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/dolphins");
            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/louisiana");

            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/gore");
            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/seagull");

            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/seals");
            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/tree");

            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/pickles");
            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/penguin");

            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/bears");
            characterTextureLocationsNature.Add(CharacterTextureLocation + "/Nature/mother nature");


            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/republicans");
            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/deepwater");

            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/fat cats");
            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/offshore");

            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/bono");
            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/shell");

            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/haliburton");
            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/exxon");

            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/chevron");
            characterTextureLocationsOil.Add(CharacterTextureLocation + "/Oil/tony");


            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/meerkat");
            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/evil birds");

            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/florida");
            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/rings");

            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/navy seals");
            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/godzira");

            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/egg");
            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/penguinBad");

            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/grylls");
            characterTextureLocationsRogue.Add(CharacterTextureLocation + "/Rogue/chuck");
            #endregion


            // Both lists are recreated, so textures from an earlier call are no longer held here.
            characterTexturesYou = new List<Texture2D>();
            characterTexturesOpponent = new List<Texture2D>();
            #region Load Character textures.
            // Each case loads the player-two faction's portraits as the opponent set and its
            // paired faction's as the "you" set; a faction with no case leaves both lists empty.
            switch (Globals.player2.Faction)
            {
                case Globals.FactionType.Conservation:

                    foreach (string location in characterTextureLocationsConservation)
                    {
                        characterTexturesOpponent.Add(game.Content.Load<Texture2D>(location));
                    }

                    foreach (string location in characterTextureLocationsOil)
                    {
                        characterTexturesYou.Add(game.Content.Load<Texture2D>(location));
                    }
                    break;

                case Globals.FactionType.Nature:

                    foreach (string location in characterTextureLocationsNature)
                    {
                        characterTexturesOpponent.Add(game.Content.Load<Texture2D>(location));
                    }

                    foreach (string location in characterTextureLocationsRogue)
                    {
                        characterTexturesYou.Add(game.Content.Load<Texture2D>(location));
                    }
                    break;

                case Globals.FactionType.Oil:

                    foreach (string location in characterTextureLocationsOil)
                    {
                        characterTexturesOpponent.Add(game.Content.Load<Texture2D>(location));
                    }

                    foreach (string location in characterTextureLocationsConservation)
                    {
                        characterTexturesYou.Add(game.Content.Load<Texture2D>(location));
                    }
                    break;

                case Globals.FactionType.Rogue:

                    foreach (string location in characterTextureLocationsRogue)
                    {
                        characterTexturesOpponent.Add(game.Content.Load<Texture2D>(location));
                    }

                    foreach (string location in characterTextureLocationsNature)
                    {
                        characterTexturesYou.Add(game.Content.Load<Texture2D>(location));
                    }
                    break;

            }
            #endregion
        }

    }
}
