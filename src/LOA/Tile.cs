/*
 * One square of the board: it holds a pixel position and tint, loads its textures, draws itself
 * with an optional possible-move marker and a mouse-hover highlight, and orders tiles by distance
 * from the board centre. Me builds the bounds on demand from the position and Globals.TileSize, so
 * a size change applies without touching the tiles. LoadContent has to run before Draw, since the
 * textures are null until then.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace LOA
{
    public class Tile : IComparable<Tile>
    {
        Game game;
        Texture2D tileSprite;
        Texture2D tileHighlighted;
        Texture2D tileMovePossible;
        Texture2D tutorialHighlighted;

        Vector2 position;
        Color color;
        Globals.FactionType faction; 

        /// <summary>
        /// Set through IsMoveLocation; Draw reads it to decide whether to add the marker.
        /// </summary>
        bool ShowPossibleMove = false;

        bool containsMouse;

        public Tile()
        {

        }

        public Tile(Vector2 p, Color c, Game game)
        {
            position = p;
            color = c;
            this.game = game;
        }

        public void Initialize()
        {
        }

        public void LoadContent()
        {
            tileSprite = game.Content.Load<Texture2D>(@"Textures/Game/tile");
            tileHighlighted = game.Content.Load<Texture2D>(@"Textures/Game/tileHighlighted");
            tileMovePossible = game.Content.Load<Texture2D>(@"Textures/Game/tileMovePossible");
        }

        public void Update()
        {

        }
        
        /// <summary>
        /// The marker is scaled by TileSize / 75, e.g. 0.8 at a tile size of 60, and the tinted
        /// tile is drawn over it. Tile positions are relative to the board while the mouse is in
        /// screen pixels, so the hover test shifts the mouse by the same 131, 75 offset the grid
        /// uses.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            if (ShowPossibleMove)
            {
                spriteBatch.Draw(tileMovePossible, position, null, Color.White, 0f, Vector2.Zero, (Globals.TileSize / 75f), SpriteEffects.None, 0.8f);
                spriteBatch.Draw(tileSprite, Me, color);
            }
            else
                spriteBatch.Draw(tileSprite, Me, color);  

            //highlight the title the mouse is currently over
            if(Me.Contains(Mouse.GetState().X - 131, Mouse.GetState().Y - 75) )// adjusts for the frame thickness
                spriteBatch.Draw(tileHighlighted, Me, Color.White);
        }

        #region Accessors and Mutators

        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }
        public bool IsMoveLocation
        {
            get
            {
                return ShowPossibleMove;
            }
            set
            {
                ShowPossibleMove = value;
            }
        }
        /// <summary>
        /// A plain flag that other code sets; Draw does its own hit test and does not read it.
        /// </summary>
        public bool ContainsMouse
        {
            get { return containsMouse; }
            set { containsMouse = value; }
        }
        /// <summary>
        /// Built fresh on each access, so it always follows the current position and
        /// Globals.TileSize.
        /// </summary>
        public Rectangle Me // this seems like a ridiculous hack.
        {
            get
            {
                return new Rectangle((int)position.X, (int)position.Y, Globals.TileSize, Globals.TileSize);
            }
        }
        #endregion

        /*
         * This algorithm is used for an AI that needs to determine which tiles make more sense to go to before
         * others.
         */
        public int CompareTo(Tile tile)
        {
            // Integer division picks a tile corner near the centre: with GridSize 8, (8 - 1) / 2
            // is 3, so at TileSize 60 the middle is 180 pixels on both axes.
            float  middle = ((Globals.GridSize-1) / 2) * Globals.TileSize;
            
            // Distances are truncated to whole pixels, so two tiles whose distances differ by less
            // than a pixel compare as equal.
            int distToMiddle1 = (int)Math.Sqrt(
                Math.Pow(Math.Abs(this.Me.X - middle), 2)
                + Math.Pow(Math.Abs(this.Me.Y - middle), 2)
            );

            int distToMiddle2 = (int)Math.Sqrt(
                Math.Pow(Math.Abs(tile.Me.X - middle), 2)
                + Math.Pow(Math.Abs(tile.Me.Y - middle), 2)
            );


            // Tiles nearer the middle compare as smaller, so an ascending sort puts central tiles
            // first.
            if (distToMiddle1 == distToMiddle2) return 0;
            else if (distToMiddle1 < distToMiddle2) return -1;
            else return 1;
        }
    }
}
