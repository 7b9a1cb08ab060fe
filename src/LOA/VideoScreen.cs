/*
 * Plays a video through a VideoPlayer and draws its current frame stretched over the viewport of
 * the device that loadAndPlay stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace LOA
{
    /// <summary>
    /// Plays the intro videos full screen, outside the screen manager.
    /// </summary>
    class VideoScreen
    {
        VideoPlayer player = new VideoPlayer();
        Texture2D videoTexture;
        GraphicsDevice device;

        public MediaState VideoState
        {
            get { return player.State; }
        }

        public void loadAndPlay(Game game, GraphicsDevice device, string videoName)
        {
            this.device = device;
            player.Play(game.Content.Load<Video>(videoName));
        }

        public void Update(GameTime gameTime)
        {
            // No frame is fetched once stopped, so after the end or stopVideo the last frame stays
            // in videoTexture and is still drawn.
            if (player.State != MediaState.Stopped)
                videoTexture = player.GetTexture();
        }

        public void stopVideo()
        {
            player.Stop();
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (videoTexture != null)
                spriteBatch.Draw(videoTexture, device.Viewport.Bounds, Color.White);
        }
    }
}
