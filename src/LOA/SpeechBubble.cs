/*
 * Shows a short phrase, picked at random, in a stretched bubble texture near a board position for
 * a limited time. The constructor loads the texture and font, picks the phrase and places the
 * bubble. Update moves it every frame and sets TimeIsUp when the bubble leaves the board area or
 * 3.5 seconds have passed. Draw renders nothing once TimeIsUp is set, and no code here clears that
 * flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LOA
{
    public class SpeechBubble : IDisposable
    {
        private Texture2D background;
        private SpriteFont font;
        private Vector2 bubblePos;
        private Vector2 textPos;
        private DateTime whenLifeBegan;
        private TimeSpan lifeTime = TimeSpan.FromMilliseconds(3500);
        private Vector2 scale;
        private String[] thingsToSay = { "Hello!", "You're bad at this!", "Oh snap!", "Awful!", "Marry me!", "<3", "<333", "=^_^=",
        @"\o/", "(-_-)", "(>_<)", "(^_~)", "I'm in the gulf!", "nomnomnom", "om nom", "Your mother!", "Tu madre!", ":3", "emoticon!", "E>",
                "<(' '<)", "(>' ')>", "^(' ')^", "lolstrategy!", "lolwut", "lolFAED", "I see you!", "There you are!", "Are you still there?"};
        private String whatToSay;
        public bool TimeIsUp = false;

        public SpeechBubble(Game g, Vector2 position)
        {
            // Content must load before SetPositions, which measures the phrase with the font and
            // divides by the texture size.
            LoadContent(g);
            whenLifeBegan = DateTime.Now;
            Random r = new Random(DateTime.Now.Millisecond);
            whatToSay = thingsToSay[r.Next(0, thingsToSay.Length)];
            SetPositions(position);
            // A bubble requested on the first or last tile row or column, whose pixel origin is 0
            // or GridSize*TileSize - TileSize, is marked finished at once and never drawn.
            if (position.X == 0 || position.Y == 0
                || position.X == Globals.GridSize * Globals.TileSize - Globals.TileSize || position.Y == Globals.GridSize * Globals.TileSize - Globals.TileSize)
                TimeIsUp = true;
        }
        public void LoadContent(Game g)
        {
            background = g.Content.Load<Texture2D>(@"Textures/Game/bubble");
            font = g.Content.Load<SpriteFont>(@"Fonts/bubbleFont");
        }
        

        public void Update(Vector2 position)
        {
            SetPositions(position);
            if (bubblePos.X <= 0 || bubblePos.X >= Globals.GridSize * Globals.TileSize
                || bubblePos.Y <= 0 || bubblePos.Y >= Globals.GridSize * Globals.TileSize)
                TimeIsUp = true;
            TimeSpan timeLived = DateTime.Now - whenLifeBegan;
            if (timeLived >= lifeTime)
                TimeIsUp = true;
        }
        public void Draw(SpriteBatch spriteBatch)
        {
            if (!TimeIsUp)
            {
                spriteBatch.Draw(background, bubblePos, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                spriteBatch.DrawString(font, whatToSay, textPos, Color.Black);
            }
        }
        public void Dispose()
        {
            
        }

        /// <summary>
        /// The scale is text size over texture size plus 0.05, so the bubble covers the text plus
        /// 5% of the texture. Width * (textWidth / Width) is just textWidth, so the bubble sits up
        /// and to the left of position by the text size, shifted back by TileSize/5. For text 60x20
        /// at (200, 300) with TileSize 50, the bubble goes to (150, 290) and the text to (160,
        /// 295).
        /// </summary>
        private void SetPositions(Vector2 position)
        {
            scale = new Vector2(font.MeasureString(whatToSay).X / background.Width + 0.05f, font.MeasureString(whatToSay).Y / background.Height + 0.05f);
            bubblePos = new Vector2(position.X - background.Width * ((font.MeasureString(whatToSay).X) / background.Width) + Globals.TileSize/5,
                position.Y - background.Height * ((font.MeasureString(whatToSay).Y) / background.Height) + Globals.TileSize/5);
            textPos = new Vector2(bubblePos.X + 10, bubblePos.Y + 5);
        }
    }
}
