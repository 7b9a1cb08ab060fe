/*
 * One flying sprite, reused for each shot. LoadContent loads four textures, and Fire picks one by
 * kind and starts it at a position. Update then moves it by direction times speed per second,
 * hiding it and emptying me once it passes the right edge of the screen. Between those points, me
 * follows it for hit tests.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Screen_Manager
{
    /// <summary>
    /// An animal (or the bear) flying across the main menu, to be shot for points.
    /// </summary>
    class Fireball
    {
        private static readonly string[] textureNames = {
            "Textures/Fireball/animal0", "Textures/Fireball/animal1", "Textures/Fireball/animal2", "Textures/Fireball/bear" };

        private Texture2D[] textures = new Texture2D[textureNames.Length];
        private Texture2D texture;
        private Vector2 position;
        private Vector2 speed;
        private Vector2 direction;
        private bool visible = false;

        /// <summary>
        /// Where the animal is on the screen; empty while it is not flying.
        /// </summary>
        public Rectangle me = Rectangle.Empty;

        public void LoadContent(ContentManager content)
        {
            for (int i = 0; i < textureNames.Length; i++)
                textures[i] = content.Load<Texture2D>(textureNames[i]);
        }

        /// <param name="kind">0 to 2 for an animal, 3 for the bear</param>
        public void Fire(Vector2 position, Vector2 speed, Vector2 direction, int kind)
        {
            this.position = position;
            this.speed = speed;
            this.direction = direction;
            // kind indexes the loaded textures, so only 0 to 3 are valid. LoadContent must already
            // have run, or texture is null and UpdateRectangle throws.
            texture = textures[kind];
            visible = true;
            UpdateRectangle();
        }

        public void Update(GameTime gameTime)
        {
            if (!visible)
                return;

            // Movement is scaled by elapsed seconds: speed (200,0) with direction (1,0) over 0.5 s
            // moves 100 pixels.
            position += direction * speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Only passing the right edge ends a flight.
            if (position.X > LOA.Globals.ScreenWidth)
            {
                visible = false;
                // An empty rectangle, so hit tests against me find nothing while no sprite flies.
                me = Rectangle.Empty;
            }
            else
                UpdateRectangle();
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (visible)
                spriteBatch.Draw(texture, position, Color.White);
        }

        private void UpdateRectangle()
        {
            // The texture's unscaled size at the position truncated to whole pixels.
            me = new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height);
        }

        public bool Visible
        {
            get { return visible; }
        }
    }
}
