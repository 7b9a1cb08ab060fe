// Plain stand-in for XNA's video playback, which MonoGame DesktopGL does not have.
// A clip (Content/Video/*.xnb, read by VideoReader: duration in ms, width, height) "plays" for its length, showing a blank frame.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal IGraphicsDeviceService graphics;
        internal Texture2D frame;

        public TimeSpan Duration { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    public sealed class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            Video video = new Video();
            video.graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            video.Duration = TimeSpan.FromMilliseconds(input.ReadInt32());
            video.Width = input.ReadInt32();
            video.Height = input.ReadInt32();
            return video;
        }
    }

    public sealed class VideoPlayer
    {
        Video video;
        readonly Stopwatch playing = new Stopwatch();

        public MediaState State
        {
            get
            {
                if (video != null && playing.Elapsed >= video.Duration)
                    Stop();
                return playing.IsRunning ? MediaState.Playing : MediaState.Stopped;
            }
        }

        public void Play(Video video)
        {
            this.video = video;
            playing.Restart();
        }

        public void Stop()
        {
            playing.Reset();
        }

        /// <summary>
        /// Always returns one black texture the clip's size, made on first call and kept on the
        /// Video, unlike XNA, whose GetTexture returns the frame currently showing.
        /// </summary>
        public Texture2D GetTexture()
        {
            if (video.frame == null)
            {
                video.frame = new Texture2D(video.graphics.GraphicsDevice, video.Width, video.Height);
                Color[] black = new Color[video.Width * video.Height];
                Array.Fill(black, Color.Black);
                video.frame.SetData(black);
            }
            return video.frame;
        }
    }
}
