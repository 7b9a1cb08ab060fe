/*
 * A clickable text box drawn from a texture, tinted gold once it has been clicked. The constructor
 * calls Initialize to load the texture and font. Update switches the item to Selected when the
 * left button is down inside the box, and Draw places the text near the left edge, centred
 * vertically.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LOA
{
    /// <summary>
    /// One line of a BoxList (or a lone name box): a box with a text in it, selected by a click.
    /// </summary>
    public class BoxListItem
    {
        public enum ItemState { Selected, Unselected }

        private Game game;
        private Texture2D box;
        private SpriteFont font;
        private Vector2 position;
        private string information;

        public ItemState state = ItemState.Unselected;

        public BoxListItem(Game g, string info, Vector2 p)
        {
            game = g;
            information = info;
            position = p;
            Initialize();
        }

        public void Initialize()
        {
            box = game.Content.Load<Texture2D>(@"Textures/Components/BoxList/item");
            font = game.Content.Load<SpriteFont>("Fonts/ComponentFont");
        }

        public void Update(MouseState mouse)
        {
            // The hit box is the texture's size at the item's position, so Initialize must have
            // loaded it.
            Rectangle me = new Rectangle((int)position.X, (int)position.Y, box.Width, box.Height);
            // Update only ever sets Selected; holding the button down keeps selecting.
            if (mouse.LeftButton == ButtonState.Pressed && me.Contains(mouse.X, mouse.Y))
                state = ItemState.Selected;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(box, position, state == ItemState.Selected ? Color.Gold : Color.White);
            // The text starts 15 pixels in and is centred vertically; with integer sizes, an odd
            // gap rounds down.
            spriteBatch.DrawString(font, information, position + new Vector2(15, (box.Height - font.LineSpacing) / 2), Color.White);
        }

        public string Information
        {
            // Read-only text shown in the box.
            get { return information; }
        }
    }
}
