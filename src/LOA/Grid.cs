using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace LOA
{
    /// <summary>
    /// The grid holds any displayed tiles and can move the tiles around.
    /// Grid gives Tile information from the Game. Tile is what draws the graphical information
    /// 
    /// Tile information should only exist in the Grid.
    /// </summary>
    class Grid
    {
        Texture2D gridLine;
        
        int width;
        int height;
        
        Game game;
        SpriteFont labelFont;

        #region Accessors and Mutators

        public bool Enabled { get; set; }
        #endregion

        public Grid(Game g, int w, int h)
        {
            width = w;
            height = h;
            game = g;
        }

        public void LoadContent()
        {
            gridLine = game.Content.Load<Texture2D>(@"Textures/Components/Grid/gridLine");
            labelFont = game.Content.Load<SpriteFont>(@"Fonts/destruccion26");
        }

        public void Update()
        {

        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Enabled)
            {
                // Integer division. A zero increment would make the loops below never end.
                int horizontalIncrement = width / (int)Globals.gridType;// ""Converts the enum"" to an into THIS INTEGER CANNOT BE ZERO
                int verticalIncrement = height / (int)Globals.gridType;//THIS INTEGER CANNOT BE ZERO

                char alphaLabel = 'A';
                int numberLabel = 1;
                // The scale is TileSize/70 - 0.1, capped at 0.85. TileSize 50 gives about 0.61,
                // and TileSize 75 hits the cap.
                float labelScale = Math.Min(.85f, (Globals.TileSize/70f) - .1f);

                spriteBatch.Begin();
                // The offsets 131 and 75 are the same frame offsets Tile.Draw subtracts from the
                // mouse position. The line at i == 0 is skipped because that is the board's top
                // edge.
                for (int i = 0; i < height; i += verticalIncrement)
                {
                    //adjusts the line because of the tile offset.
                    if(i != 0)
                    spriteBatch.Draw(gridLine, new Rectangle(131, i + 75, width, 2), null, Color.Black, MathHelper.Pi*2, Vector2.Zero, SpriteEffects.None, 0);
                    //numberLabel
                    spriteBatch.DrawString(labelFont, numberLabel.ToString(), new Vector2(101, i + 75 + verticalIncrement/2), Color.DarkRed, 0, Vector2.Zero, labelScale, SpriteEffects.None, 0.5f);

                    // Row labels count from 1 at the top.
                    numberLabel++;
                }

                for (int i = 0; i < width; i += horizontalIncrement)
                {
                    //adjusts the line because of the tile offset.
                    if (i != 0)
                    spriteBatch.Draw(gridLine, new Rectangle(i + 131, 75, 2, height), Color.Black);
                    //alphaLabel
                    spriteBatch.DrawString(labelFont, alphaLabel.ToString(), new Vector2(i + 131 + horizontalIncrement/2, 44), Color.DarkRed, 0, Vector2.Zero, labelScale, SpriteEffects.None, 0.5f);

                    // Incrementing a char gives 'A', 'B', 'C' and so on.
                    alphaLabel++;
                }
                spriteBatch.End();
            }
        }
    }
}
