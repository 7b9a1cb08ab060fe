/*
 * Keeps a static registry of named achievements and shows a notice when one unlocks. Initialize
 * must run first: it builds the dictionary and loads the font. IncrementAchievement raises an
 * entry's Count, and that setter calls back into AchievementUnlocked. That method sets the banner
 * text and start time, plays a sound and opens an asynchronous message box whose result lands in
 * achievementBoxResult. Draw shows the banner for three seconds after it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace LOA
{
    public static class Achievements
    {
        private static Dictionary<string, Achievement> achievements;
        private static bool DrawAchievement = false;
        private static string AchievementNameToDraw = "";
        private static TimeSpan timeWhenAchievementDrawingBegan;
        /// <summary>
        /// Three seconds; Draw compares the time elapsed since the unlock against this.
        /// </summary>
        private static TimeSpan timeToDrawAchievement = new TimeSpan(0,0,0,3,0);

        private static SpriteFont font;

        public static int? achievementBoxResult = null;

        public static Dictionary<string, Achievement> GetAchievements()
        {
            return achievements;
        }
        public static void Initialize(Game game)
        {
            // A new dictionary is created on each call, so calling Initialize again resets all
            // progress.
            achievements = new Dictionary<string, Achievement>();
            AddAchievement("Fun Buttonin'", 5);
            AddAchievement("Tutorial Completed!", 1);

            AddAchievement("Lurker", 1);
            AddAchievement("Successful Tutorial!", 1);
            AddAchievement("Pokeymans Dun Rite", 150);

            AddAchievement("Game Playa", 1);
            AddAchievement("Game Loser", 1);
            AddAchievement("Game Winna!", 1);

            AddAchievement("How Do You Like Your Eggs?",1);
            AddAchievement("This is Still Pink in the Middle...",1);

            AddAchievement("Getting There",1);
            AddAchievement("Infinite Improbability", 1);

            font = game.Content.Load<SpriteFont>("Fonts/destruccion26");
        }
        private static void AddAchievement(string achievement, int requiredNumHits)
        {
            // Dictionary.Add throws on a name that is already registered, so every name here must
            // be distinct.
            achievements.Add(achievement, new Achievement(achievement, false, requiredNumHits));
        }
        public static void IncrementAchievement(string achievement)
        {
            // A name not added in Initialize throws KeyNotFoundException.
            achievements[achievement].Count += 1;
        }

        public static void AchievementUnlocked(string name)
        {
            AchievementNameToDraw = name;
            AchievementNameToDraw = "You did a cool thing: " + AchievementNameToDraw + "! ";
            Console.WriteLine(AchievementNameToDraw); 
            timeWhenAchievementDrawingBegan = DateTime.Now.TimeOfDay;
            DrawAchievement = true;
            List<String> choices = new List<String>();

            Audio.PlaySound("Sounds/Effects/MenuSelection");
             choices.Add("Ok");
            // Any exception from opening the box is only written to the console, so the banner set
            // above still appears.
            try { Guide.BeginShowMessageBox(Globals.player1.Index,
                                            "Hooray for yous!",
                                            AchievementNameToDraw,
                                            choices, 0, MessageBoxIcon.Warning, new AsyncCallback(AchievementBoxClosed), null); }
                catch (Exception ex) { Console.WriteLine(ex.Message); }  

        }

        public static void AchievementBoxClosed(IAsyncResult result)
        {
            // Holds the index of the chosen button, or null when the box is closed without a
            // choice.
            achievementBoxResult = Guide.EndShowMessageBox(result);
        }
        
        public static void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
             if (DrawAchievement){
                 // DrawAchievement stays true after the three seconds, so this time check alone
                 // stops the banner from drawing.
                 if (DateTime.Now.TimeOfDay - timeWhenAchievementDrawingBegan < timeToDrawAchievement){
                    spriteBatch.DrawString(font, AchievementNameToDraw, new Vector2(0, 0), Color.White);
                 }
            }
        
        }
    }
}
