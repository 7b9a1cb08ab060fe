/*
 * Holds one game piece's tile, tint and faction, and drives its animation on screen. Each Update
 * may create or remove a random speech bubble, advances the shared faction animations, moves the
 * drawn location toward the piece's tile, and animates the selection marker. BeginMove changes
 * HoldingTile at once, and only the drawn location catches up over later frames. LoadContent must
 * run before a selected piece is updated or drawn, because the "Selected" sprite comes from the
 * dictionary it fills.
 */
# region Using directives

using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace LOA
{
    public class Piece
    {
        // Variables
        //Game handle
        Game game;

        //Dictionary of AnimatedTextures Stored
        Dictionary<String, AnimatedTexture> pieceSprites;
        
        //private variables
        Tile holdingTile;
        /// <summary>
        /// Exposed as Color; drawing does not use it here.
        /// </summary>
        Color tint;
        /// <summary>
        /// Picks the animation set from Globals.pieceDictionary in Draw.
        /// </summary>
        Globals.FactionType faction;

        private Tile oldHoldingTile;
        /// <summary>
        /// Set by BeginMove and cleared in Update once the piece reaches its tile.
        /// </summary>
        private bool isMoving;

        //movement variables
        public Vector2 direction = new Vector2(0, 0);
        /// <summary>
        /// The drawn position while moving; BeginMove sets it from the tile's Me corner.
        /// </summary>
        public Vector2 location;
        public Vector2 destination;
        /// <summary>
        /// Pixels moved per Update along the unit direction, so 3 pixels each frame.
        /// </summary>
        private int speed = 3;
        private bool PieceIsSelected = false;

        public SpeechBubble bubble;
        

        // Methods
        public Piece()
        { }
        /// <summary>
        /// The sprite dictionary starts empty until LoadContent fills it.
        /// </summary>
        public Piece(Tile tile, Color c, Globals.FactionType t, Game game)
        {
            holdingTile = tile;
            tint = c;
            faction = t;

            this.game = game;

            pieceSprites = new Dictionary<string, AnimatedTexture>();
        }

        public void Initialize()
        {  }

        /// <summary>
        /// Uses Dictionary.Add, so a second call throws on the duplicate keys.
        /// </summary>
        public void LoadContent()
        {   
            //Load all sprites from the Globals
            pieceSprites.Add("Conservation", Globals.pieceConservationSprite);
            pieceSprites.Add("Nature", Globals.pieceNatureSprite);
            pieceSprites.Add("Oil", Globals.pieceOilSprite);
            pieceSprites.Add("Rogue", Globals.pieceRogueSprite);
            pieceSprites.Add("Selected", Globals.pieceSelectedSprite);

        }

        /// <summary>
        /// A bubble appears only when random is above 0.99975, which is about one update in 4000 if
        /// random is uniform on [0, 1).
        /// </summary>
        public void Update(GameTime gameTime, double random)
        {
            #region Speech Bubbles

            if (bubble == null)
            {
                if (random > 0.99975)
                {
                    // The bubble starts at the tile position and then follows location through
                    // bubble.Update.
                    bubble = new SpeechBubble(game, holdingTile.Position);
                }
            }
            else if (bubble.TimeIsUp)
            {
                bubble.Dispose();
                // Cleared after Dispose so that a new bubble can appear later.
                bubble = null;
            }
            else
            {
                bubble.Update(location);
            }

            #endregion
            #region LoopAnimation

            List<Globals.FactionType> fTypes = new List<Globals.FactionType>();
            fTypes.Add(Globals.FactionType.Conservation);
            fTypes.Add(Globals.FactionType.Nature);
            fTypes.Add(Globals.FactionType.Oil);
            fTypes.Add(Globals.FactionType.Rogue);

            foreach (var type in fTypes)
            {
                // Advances the four animations (indices 0 to 3) of each faction, shared through
                // Globals.
                for (int i = 0; i < 4; i++)
                {
                    Globals.pieceDictionary[type][i].UpdateFrame(
                        (float)gameTime.ElapsedGameTime.TotalSeconds);
                }
            }
            #endregion
            #region Movement

            if (IsMoving)
            {
                // Stops once within 5 pixels of the tile on both axes, since 3-pixel steps may
                // never land exactly on the tile.
                if (Math.Abs(location.X - holdingTile.Position.X) <= 5 && Math.Abs(location.Y - holdingTile.Position.Y) <= 5)
                {
                    IsMoving = false;
                }
                else
                {
                    location += direction * speed;
                }
            }

            #endregion
            #region Selected Piece

            if (PieceIsSelected)
                pieceSprites["Selected"].UpdateFrame((float)gameTime.ElapsedGameTime.TotalSeconds);

            #endregion
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The frame index comes from the current player's PieceIndex, not from this piece.
            if (IsMoving)
                Globals.pieceDictionary[faction][Globals.CurrentPlayer.PieceIndex].DrawFrame(spriteBatch, location);
            else
                Globals.pieceDictionary[faction][Globals.CurrentPlayer.PieceIndex].DrawFrame(spriteBatch, holdingTile.Position);
            if (PieceIsSelected)
                pieceSprites["Selected"].DrawFrame(spriteBatch, holdingTile.Position);

            if (bubble != null)
                bubble.Draw(spriteBatch);
        }

        public void BeginMove(Tile destinationTile)
        {
            location = new Vector2(holdingTile.Me.X, holdingTile.Me.Y);
            direction = CalculateDirection(holdingTile.Position, destinationTile.Position);
            destination = new Vector2(destinationTile.Me.X, destinationTile.Me.Y);
            IsMoving = true;
            // The piece belongs to the destination tile at once, while the animation still runs.
            HoldingTile = destinationTile;
        }

        private Vector2 CalculateDirection(Vector2 a, Vector2 b)
        {
            Vector2 result = b - a;
            // Scaling to unit length makes speed alone set the pixels per step.
            result.Normalize();
            return result;
        }

        #region Properties

        public Tile HoldingTile
        {
            get { return holdingTile; }
            set { holdingTile = value; }
        }

        public Tile OldHoldingTile
        {
            get { return oldHoldingTile; }
            set { oldHoldingTile = value; }
        }


        public Color Color
        {
            get { return tint; }
            set { tint = value; }
        }

        public Globals.FactionType Faction
        {
            get { return faction; }
            set { faction = value; }
        }

        public Rectangle Me
        {
            get
            {
                // The rectangle is at the tile's position with the size of one tile.
                return new Rectangle((int)holdingTile.Position.X, (int)holdingTile.Position.Y, Globals.TileSize, Globals.TileSize);
            }
        }

        public bool IsSelected
        {
            get { return PieceIsSelected; }
            set { PieceIsSelected = value; }
        }
        public bool IsMoving
        {
            get { return isMoving; }
            set { isMoving = value; }
        }

        #endregion
    }
}
