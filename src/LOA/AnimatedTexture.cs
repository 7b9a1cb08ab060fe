using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LOA
{
    /// <summary>
    /// Plays a sprite sheet whose frames sit side by side in one row of equal width.
    /// </summary>
    public class AnimatedTexture
    {
        #region Fields
        //Number of frames in the entire animation
        int framecount;
        //The image representing the collection of images used for animation
        Texture2D myTexture;
        //The amount of time in seconds that you want a single frame to remain on the screen
        double TimePerFrame;
        //Which frame to draw
        int Frame;
        //The amount of time that has passed since we last animated
        double TotalElapsed;

        bool Paused;

        public float Rotation, Scale, Depth;
        public Vector2 Origin;

        public int Framecount { get { return framecount; } }
        #endregion



        #region Constructor
        public AnimatedTexture(Vector2 origin, float rotation, float scale, float depth)
        {
            Origin = origin;
            Rotation = rotation;
            Scale = scale;
            Depth = depth;
        }
        #endregion



        #region Methods
        /// So you want to load an animation? How many frames is it? and how many frames per second?
        public void Load(ContentManager content, string asset, int frameCount, double framesPerSec)
        {
            framecount = frameCount;
            myTexture = content.Load<Texture2D>(asset);
            // For example, 12 frames per second gives about 0.083 s per frame. 0 gives infinity,
            // and the animation never advances.
            TimePerFrame = 1 / framesPerSec;
            Frame = 0;
            TotalElapsed = 0;
            Paused = false;
        }

        //UpdateFrame will advance the animation every frame.
        public void UpdateFrame(float elapsed)
        {
            if (Paused)
                return;
            TotalElapsed += elapsed;
            // Advances at most one frame per call. Leftover time is kept, so a long update is
            // caught up over later calls.
            if (TotalElapsed > TimePerFrame)
            {
                Frame++;
                // Keep the Frame between 0 and the total frames, minus one, however 
                // the % operator is cooler, and does this for us
                Frame %= framecount;
                TotalElapsed -= TimePerFrame;
            }
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos, float scale)
        {
            DrawFrame(batch, Frame, screenPos, scale);
        }

        public void DrawFrame(SpriteBatch batch, Vector2 screenPos)
        {
            DrawFrame(batch, Frame, screenPos);
        }

        // Given a spritesheet with multiple drawings, this function draws a specified
        // frame at a specefied location. It requires a spritebatch to already be begun
        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos)
        {
            // Assume square sprites
            int FrameWidth = myTexture.Width / framecount;
            // Width is split evenly, e.g. a 300 px sheet of 3 frames gives 100 px frames. A frame
            // index of framecount or more samples past the sheet.
            Rectangle sourceRect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);

            // Overwrites Scale so that a 75 px frame fills one tile, e.g. TileSize 60 gives 0.8.
            // The value stays for later draws.
            Scale = Globals.TileSize/75f;

            batch.Draw(myTexture, screenPos, sourceRect, Color.White, Rotation, Origin, Scale, SpriteEffects.None, Depth);
        }

        public void DrawFrame(SpriteBatch batch, int frame, Vector2 screenPos, float scale)
        {
            // Assume square sprites
            int FrameWidth = myTexture.Width / framecount;
            Rectangle sourceRect = new Rectangle(FrameWidth * frame, 0, FrameWidth, myTexture.Height);

            Scale = scale;

            batch.Draw(myTexture, screenPos, sourceRect, Color.White, Rotation, Origin, Scale, SpriteEffects.None, Depth);
        }

        /// When the game is paused, the animation should stop (Pause)
        public bool IsPaused
        {
            get { return Paused; }
        }
        /// Reset the animation to the first frame (Stop)
        public void Reset()
        {
            // Leaves the paused state as it is. Stop pauses first for that reason.
            Frame = 0;
            TotalElapsed = 0;
        }
        /// Stops the animation
        public void Stop()
        {
            Pause();
            Reset();
        }

        /// Start the animation
        public void Play()
        {
            Paused = false;
        }
        /// Stop the animation
        public void Pause()
        {
            Paused = true;
        }
        #endregion

    }
}
