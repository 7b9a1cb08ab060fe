/*
 * Scrolls credits read from every file in Content/Credits up the screen, then returns to the main
 * menu. Draw rereads and word-wraps all files on every frame, draws each wrapped segment below the
 * previous one starting at whereToBeginCredits, and records the total height drawn. Update moves
 * that starting point up by one pixel. It leaves for MainMenu once the distance scrolled reaches
 * the measured height or any key is pressed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LOA;
using System;
using System.IO;

namespace Screen_Manager
{
    class CreditsScreen : Screen
    {
        private bool finished;
        private int whereToBeginCredits;
        private String[] files;
        private int totalCreditsHeight;
        private int initialLocation;

        public CreditsScreen(GraphicsDevice device, Game g)
            : base(device, g, "Credits")
        {
            LoadContent();
        }

        public override bool Initialize()
        {
            finished = false;
            //Location of the first line
            initialLocation = 300;
            whereToBeginCredits = initialLocation;
            files = Directory.GetFiles("Content/Credits");
            // A large placeholder height keeps Update from finishing before the first Draw has
            // measured the real height.
            totalCreditsHeight = 999999;
            return base.Initialize();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Shutdown()
        {
            base.Shutdown();

        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            int c = 0;
            spriteBatch.Begin();
            _device.Viewport = new Viewport() { Height = Globals.ScreenHeight, Width = Globals.ScreenWidth };
            _device.Clear(Color.Black);
            // The height is measured again from scratch on every frame, just as every file is read
            // and wrapped again.
            totalCreditsHeight = 0;
            foreach (String creditsFile in files)
            {
                TextReader reader = new StreamReader(creditsFile);
                String line = reader.ReadLine();

                //Sloppy word wrap implementation
                while (line != null)
                {
                    bool finishedLine = false;
                    int curBeginIndex = 0;
                    int curEndIndex = 1;
                    while (!finishedLine)
                    {
                        int lineWidth = 800;
                        // Grows the segment one character at a time until it measures at least 800
                        // pixels wide or reaches the end of the line.
                        while (line.Length > curEndIndex && spriteFont.MeasureString(line.Substring(curBeginIndex, curEndIndex - curBeginIndex)).X < lineWidth)
                        {
                            curEndIndex++;
                        }
                        // An empty line draws as empty text but still takes up a line's height
                        // below, which puts space between paragraphs.
                        String curLine = (line.Length > 0) ? line.Substring(curBeginIndex, curEndIndex - curBeginIndex) : line;
                        //Replace any unknown characters in 'curLine' with a space
                        foreach (Char c2 in curLine)
                        {
                            if (!spriteFont.Characters.Contains(c2))
                                curLine = curLine.Replace(c2, ' ');
                        }
                        // The 800-pixel column is centered; on a 1280-wide screen it starts at x =
                        // 240.
                        spriteBatch.DrawString(spriteFont, curLine, new Vector2((Globals.ScreenWidth - lineWidth) / 2, whereToBeginCredits + c), Color.White);

                        if (line.Length == curEndIndex || line.Length == 0)
                        {
                            finishedLine = true;
                        }
                        else
                        {
                            // The next segment starts at the character where this one stopped.
                            curBeginIndex = curEndIndex;
                            curEndIndex += 1;
                        }
                        // Line height is the font's height for the capital alphabet times 1.5,
                        // truncated to an int.
                        c += (int)(spriteFont.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZ").Y * 1.5); //1.5 for padding
                        totalCreditsHeight += (int)(spriteFont.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZ").Y * 1.5);
                    }


                    line = reader.ReadLine();
                }
                reader.Dispose();
            }

            spriteBatch.End();
        }

        
        public override void Update(GameTime gameTime)
        {
            //Enabled credits scrolling
            whereToBeginCredits--;
            //Ends the credits, provided they are off the screen
            if (-whereToBeginCredits + initialLocation >= totalCreditsHeight) 
                finished = true;
            //Or makes you press a button to bring you back
            if (UserAction.AnyKeyWasJUSTPressed(Globals.player1.Index) || finished)
            {
                ScreenManager.JumpToScreenByName("MainMenu");
            }
            base.Update(gameTime);
        }
        
    }
}
