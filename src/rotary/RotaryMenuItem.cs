/*
 * One entry of a rotary menu: a label image over a column of radio buttons with a Go button below.
 * Initialize builds one radio button per label, selects the first, places the Go button under the
 * last, then loads content. While visible and its container is enabled, Update sets LabelClicked
 * for a click or menu selection over the label and, when Go is clicked, stores the choice in
 * RadioButtonChosen. Draw shows the full controls only when active and a faded label otherwise.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FITG.Components;
using ElementalEntrapment.Components;

using LOA;


namespace rotary
{
    /// Components that are a part of this class
    class RotaryMenuItem
    {
        // Definitions
        private const int initialButtonIncrement = 75;
        /// <summary>
        /// Vertical distance between radio buttons; the first sits initialButtonIncrement below the
        /// label.
        /// </summary>
        private const int itemIncrement = 45;

        protected Game game;
        /// <summary>
        /// Each item owns its own SpriteBatch, created in Initialize from the game's graphics
        /// device.
        /// </summary>
        SpriteBatch spriteBatch;

        string name;
        Texture2D label;
        ThreeStateButton goButton;

        RadioButton[] radioButtons;
        RadioButtonGroup radioButtonGroup;

        Vector2 location;
        Vector2 goButtonLocation;
        /// <summary>
        /// Click area for the label, computed once in Initialize as 200 by 71 at location, so a
        /// later Position change moves the drawn label but not this area.
        /// </summary>
        Rectangle me;
        /// <summary>
        /// Mouse state from the previous update; a click is detected as pressed last frame and
        /// released now.
        /// </summary>
        MouseState oldMouseState;

        RotaryMenu container;

        string[] buttonLabels;
        
        bool visible = true;
        bool active = false;

        public RotaryMenuItem(Game game, string name, string[] buttonLabels, Vector2 position, RotaryMenu container)
        {
            this.name = name;
            this.game = game;
            this.buttonLabels = buttonLabels;
            location = position;
            this.container = container;
            // Set before Initialize, so the flag starts false.
            this.LabelClicked = false;

            Initialize();
        }

        public void Initialize()
        {
            spriteBatch = new SpriteBatch(this.game.GraphicsDevice);
            radioButtons = new RadioButton[buttonLabels.Length];

            me = new Rectangle(
                (int)location.X
                , (int)location.Y
                , 200
                , 71
            );

            // Both the buttongroup and radiobuttons are dependant on what states
            // there are for each radio button.
            Vector2 radio_location = new Vector2(location.X, location.Y+initialButtonIncrement);
            // With three labels the buttons sit at location.Y + 75, 120 and 165, and
            // radio_location ends at location.Y + 210.
            for (int i = 0; i < buttonLabels.Length; i++)
            {
                radioButtons[i] = new RadioButton(game , radio_location, buttonLabels[i]);

                // Default selected button
                if (i == 0)
                    radioButtons[i].IsPicked = true;
                if (i == 0)
                    radioButtons[i].Selected = true;
                
                radio_location.Y += itemIncrement;
            }

            // The Go button goes 60 pixels right of location and one more 45-pixel step below the
            // last radio position; with three labels that is location.Y + 255.
            goButtonLocation =
            new Vector2(this.location.X + 100 - 40
                , radio_location.Y + 45);

            radioButtonGroup = new RadioButtonGroup(radioButtons);

            LoadContent();
        }
        public void LoadContent()
        {
            // The texture name is built by appending the item name, so each item name needs a
            // matching label asset.
            label = game.Content.Load<Texture2D>(@"Textures/Controls/Rotary/label"+ name);
            goButton = new ThreeStateButton(game.Content,LOA.Globals.GoButtonPrefix, goButtonLocation);
        }
        
        public void Update(GameTime gameTime)
        {
            if (visible)
            {
                // Re-enabled on every update while visible, so disabling it elsewhere lasts only
                // until the next update.
                if(!goButton.Enabled)
                    goButton.Enabled = true;

                MouseState mouse = Mouse.GetState();

                //when a player makes a selection, show the appropriate game info.
                if (container.Enabled)
                    {
                        // Mouse over the label and either a mouse click was released or a menu selection was made
                        if (me.Intersects(new Rectangle(mouse.X, mouse.Y, 1, 1)) &&
                            ((oldMouseState.LeftButton == ButtonState.Pressed &&
                            mouse.LeftButton == ButtonState.Released) || LOA.UserAction.MenuSelectionMade(Globals.player1.Index)))
                        {
                            // A click counts only on the frame the button is released over the
                            // label; a menu selection also counts only while the pointer is over
                            // the label.
                            LabelClicked = true;
                        }
                        else
                        {
                            // Cleared on every other update, so LabelClicked stays true for a
                            // single update.
                            LabelClicked = false;
                        }
                        
                        //save button pressed
                        if (goButton.Clicked)
                        {
                            //update game based on selection
                            if (radioButtonGroup.Count > 0 && radioButtonGroup.SelectedButton != null)
                            {
                                // With no buttons or no selection, the item name is used for the
                                // three names below; any other name leaves RadioButtonChosen
                                // unchanged.
                                RadioButtonChosen = radioButtonGroup.SelectedButton.Label;
                            }
                            else
                            {
                                if (name == "Tutorial")
                                    RadioButtonChosen = "Tutorial";

                                else if (name == "QuickPlay")
                                    RadioButtonChosen = "QuickPlay";

                                else if(name == "CustomGame")
                                    RadioButtonChosen = "CustomGame";
                            }
                        }
                    }
            
                // Read before goButton.Update runs this frame, in step with the check above.
                GoClicked = goButton.Clicked;

                //update buttons
                goButton.Update(gameTime);
                radioButtonGroup.Update();
                // Stored last so the next update can compare against this frame's buttons.
                oldMouseState = mouse;
            }
        }
        public void Draw()
        {
            // Begin and End run even when the item is hidden, so nothing is drawn but the batch
            // still opens and closes.
            spriteBatch.Begin();
            
            if (visible)
            {
                if (active)
                {
                    //draw label
                    spriteBatch.Draw(label, location, Color.White);

                    //draw buttons
                    radioButtonGroup.Draw(spriteBatch, visible);
                    goButton.Draw(spriteBatch);
                }
                else
                    spriteBatch.Draw(label, location, new Color(128,128,128,128));
            }
            spriteBatch.End();
        }

        #region Accessors and Mutators
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public bool IsVisible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }
        public bool IsActive
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
            }
        }

        public Vector2 Position
        {
            get { return location; }
            set { location = value; }
        }
        /// <summary>
        /// Reads the texture, so it needs LoadContent to have run, which the constructor does
        /// through Initialize.
        /// </summary>
        public int LabelHeight
        {
            get { return label.Height; }
        }
        public int LabelWidth
        {
            get { return label.Width; }
        }
        public bool GoClicked { get; set; }
        public ControlState GoState { get; set; }
        public string RadioButtonChosen { get; set; }
        public bool LabelClicked { get; set; }
        #endregion

        public enum ControlState
        {
            Unpressed
            , Highlighted
            , Depressed
        }
    }
}
