/*
 * Draws a button from three textures and reports clicks. Each Update reads the mouse and starts
 * from Unpressed. While the button is enabled, clickable and under the pointer, it shows Depressed
 * when the left button is held, or Highlighted otherwise. In the Highlighted case it sets Clicked
 * if the button was held in the previous Update, so Update should run once per frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FITG.Components
{
    /// <summary>
    /// A button drawn unpressed, highlighted (mouse over) or depressed (mouse down over it).
    /// Its textures are the prefix followed by the name of the state.
    /// </summary>
    public class ThreeStateButton
    {
        #region Fields
        /// <summary>
        /// The values 0, 1 and 2 double as indexes into textures.
        /// </summary>
        private enum ControlState { Unpressed, Highlighted, Depressed }

        private Texture2D[] textures = new Texture2D[3];
        private ControlState state = ControlState.Unpressed;
        private Vector2 position;
        private Vector2 mouseOffset;
        private float scale;
        private MouseState oldMouseState;

        /// <summary>
        /// A new button ignores the mouse and draws gray until Enabled is set.
        /// </summary>
        private bool enabled = false;
        private bool clickable = true;
        private bool clicked = false;
        #endregion

        public ThreeStateButton(ContentManager content, string prefix, Vector2 position)
            : this(content, prefix, position, Vector2.Zero, 1.0f)
        {
        }

        /// <param name="mouseOffset">Where the button's drawing origin is on the screen,
        /// for a button drawn inside a viewport</param>
        public ThreeStateButton(ContentManager content, string prefix, Vector2 position, Vector2 mouseOffset, float scale)
        {
            this.position = position;
            this.mouseOffset = mouseOffset;
            this.scale = scale;

            // Each name is the prefix plus the enum name; for example, prefix "Play" loads
            // PlayUnpressed, PlayHighlighted and PlayDepressed.
            foreach (ControlState s in new ControlState[] { ControlState.Unpressed, ControlState.Highlighted, ControlState.Depressed })
                textures[(int)s] = content.Load<Texture2D>(prefix + s);
        }

        public virtual void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            // Cleared on every Update, so Clicked holds only for the Update in which the release
            // happened.
            clicked = false;
            state = ControlState.Unpressed;

            if (enabled && clickable && Bounds.Contains(mouse.X, mouse.Y))
            {
                if (mouse.LeftButton == ButtonState.Pressed)
                    state = ControlState.Depressed;
                else
                {
                    state = ControlState.Highlighted;
                    // A click is a release over the button: held last Update, up now. A press that
                    // started elsewhere and was dragged in also counts.
                    clicked = oldMouseState.LeftButton == ButtonState.Pressed;
                }
            }

            oldMouseState = mouse;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(textures[(int)state], position, null, enabled ? Color.White : Color.Gray,
                0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }

        #region Properties
        private Rectangle Bounds
        {
            get
            {
                // Hit-testing adds mouseOffset to position and uses the Unpressed size times
                // scale, while drawing uses position alone. For example, position (10,20), offset
                // (100,0) and a 64x32 texture at scale 0.5 give (110,20,32,16).
                Texture2D t = textures[(int)ControlState.Unpressed];
                return new Rectangle((int)(position.X + mouseOffset.X), (int)(position.Y + mouseOffset.Y),
                    (int)(t.Width * scale), (int)(t.Height * scale));
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool Clickable
        {
            get { return clickable; }
            set { clickable = value; }
        }

        /// <summary>
        /// True after an Update in which the mouse button was released over the enabled button.
        /// </summary>
        public bool Clicked
        {
            get { return clicked; }
            set { clicked = value; }
        }
        #endregion
    }
}
