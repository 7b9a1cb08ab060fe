/*
 * Draws a selectable icon with a text label beside it. The base constructor calls the overridden
 * Initialize, which loads the font and the three icon textures before the constructor body runs.
 * Which icon is drawn depends on the picked flag and on the hover and selection state that
 * ScreenObject.Update maintains. The bounding box used for mouse hits is sized from the icon and
 * the measured label.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

namespace ElementalEntrapment.Components
{
    /// <summary>
    /// A radiobutton is an updated checkbox or multiple choice answer that allows you to check or uncheck an a choice
    /// a text label tells you what a particular radiobutton is
    /// </summary>
    public class RadioButton : Component
    {
        protected string label;
        protected bool bPicked;
        protected SpriteFont font;
        protected Color textColor;
        protected Texture2D buttonIdle;
        protected Texture2D buttonHovered;
        protected Texture2D buttonSelected;

        public RadioButton(Game g, Vector2 location, string label)
            : base(g) {
            SetLocation(location);
            this.label = label;
            textColor = Color.White;
            // Width covers the icon, a 10-pixel gap and the measured text, so a 16-pixel icon with
            // a label measuring 64 gives 90. Height is the taller of the icon and the font's line
            // spacing. This relies on Initialize having already loaded the textures and font.
            boundingBox = new Rectangle((int)location.X, (int)location.Y, buttonIdle.Width + 10 + (int)font.MeasureString(label).X,
                Math.Max(buttonIdle.Height, font.LineSpacing));
        }

        protected override void ComponentUpdate() {}

        protected override void ComponentDraw(SpriteBatch spriteBatch) {
            textColor.A = alpha;
            // Picked or selected takes priority, so a hovered button that is picked still shows
            // the selected icon.
            if (IsPicked||Selected)
            {
                spriteBatch.Draw(buttonSelected, Location, color);
            }
            else if (Idle)
                spriteBatch.Draw(buttonIdle, Location, color);
            else if (Hovered)
                spriteBatch.Draw(buttonHovered, Location, color);
            // The label sits at the icon's right edge, 6 pixels down. Its colour's alpha was just
            // synced to the component's alpha, so the text fades with the icon.
            spriteBatch.DrawString(font, label, Location + new Vector2(buttonIdle.Width, 6f), textColor);
        }

        protected override void Initialize(Game g) {
            font = g.Content.Load<SpriteFont>("Fonts/ComponentFont");
            buttonIdle = g.Content.Load<Texture2D>("Textures/Components/RadioButton/radiobutton_idle1");
            buttonHovered = g.Content.Load<Texture2D>("Textures/Components/RadioButton/radiobutton_hovered1");
            buttonSelected = g.Content.Load<Texture2D>("Textures/Components/RadioButton/radiobutton_selected1");
        }

        public string Label {
            get { return label; }
            // Only the width is recomputed, using the same formula as the constructor; the height
            // stays as first set.
            set { label = value; boundingBox.Width = buttonIdle.Width + 10 + (int)font.MeasureString(label).X; }
        }

        public bool IsPicked {
            get { return bPicked; }
            set { bPicked = value; }
        }

        public Color TextColor {
            get { return textColor; }
            set { textColor = value; }
        }

    }
}
