using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;


namespace LOA
{
    /// <summary>
    /// Manages Sound Effects and Music in the game
    /// </summary>
    public static class Audio
    {
        public static bool PlaySoundEffects = true;
        private static Dictionary<String, SoundEffect> sounds = new Dictionary<string, SoundEffect>();
        private static float soundVolume = 1.0f;
        private static SoundEffectInstance soundEngineInstance;
        private static Song currentSong;
        public static bool PlayBackgroundMusic = true;
        private static Random random = new Random();
        private static SoundEffectInstance[] soundArray;
        private static int justFunned;
        private static bool justTutorialed;
        /// <summary>
        /// Set by Initialize. Every load and play before that fails.
        /// </summary>
        private static ContentManager content;

        /// <summary>
        /// Initialize the audio manager
        /// </summary>
        public static void Initialize(Game game)
        {
            content = game.Content;
            justTutorialed = false;
        }

        /// <summary>
        /// Play any random loop for Lord of the Apes
        /// </summary>
        public static void PlayLoop()
        {
            if (!Globals.MusicIsEnabled)
            {
                return;
            }
            // Paused music is resumed unless tutorial music has played since. In that case a
            // random loop replaces it.
            if (MediaPlayer.State == MediaState.Paused && !(justTutorialed))
                MediaPlayer.Resume();
            else if (MediaPlayer.State == MediaState.Paused && justTutorialed)
            {
               MediaPlayer.Stop();
               justTutorialed = false;
               Random r = new Random();
               // Next() is never negative, so the modulo index stays in range. An empty
               // Globals.Music throws.
               int i = r.Next();
               currentSong = content.Load<Song>(Globals.Music[i % Globals.Music.Length]);
               MediaPlayer.Volume = .5f;
               MediaPlayer.Play(currentSong);
            }
            else if (MediaPlayer.State == MediaState.Stopped)
            {
               MediaPlayer.Stop();
               Random r = new Random();
               int i = r.Next();
               currentSong = content.Load<Song>(Globals.Music[i % Globals.Music.Length]);
               MediaPlayer.Volume = .5f;
               MediaPlayer.Play(currentSong);
            }
        }

        /// <summary>
        /// Plays one of the 19 "fun" sound effects
        /// </summary>
        public static void PlayFun()
        {
            if (!Globals.SoundEffectsEnabled)
            {
                return;
            }
            Random r = new Random();
            int i;

            // Can't play the same one twice in a row
            for(i = r.Next(); justFunned == i % Globals.Fun.Length; i = r.Next());
            // ContentManager caches loaded assets, so repeated loads of one name return the same
            // instance.
            content.Load<SoundEffect>(Globals.Fun[i % Globals.Fun.Length]).Play(soundVolume, 0.0f, 0.0f);
            justFunned = i % Globals.Fun.Length;
        }

        /// <summary>
        /// Play the given sound effect
        /// </summary>
        /// <param name="name">The sound you wish to play</param>
        public static void PlaySound(String name)
        {
            if (Globals.SoundEffectsEnabled)
            {
                MediaPlayer.IsRepeating = false;
                content.Load<SoundEffect>(name).Play(soundVolume, 0.0f, 0.0f);
            }
            
        }

        /// <summary>
        /// Stops the sound effect instance
        /// </summary>
        public static void PauseSound()
        {
            if (Globals.SoundEffectsEnabled && soundEngineInstance != null)
            {
                soundEngineInstance.Stop();
            }
        }

        /// <summary>
        /// Resumes the sound effect instance if it had been paused
        /// </summary>
        public static void ResumeSound()
        {
            if (Globals.SoundEffectsEnabled && soundEngineInstance != null)
            {
                if (soundEngineInstance.State == SoundState.Paused)
                {
                    soundEngineInstance.Resume();
                }
            }
        }

        /// <summary>
        /// Play a song
        /// </summary>
        /// <param name="name">The song you wish to play</param>
        public static void PlayMusic(String name)
        {
            if (Globals.MusicIsEnabled)
            {
                MediaPlayer.IsRepeating = false;
                MediaPlayer.Stop();
                currentSong = content.Load<Song>(name);
                MediaPlayer.Volume = 1.2f;
                MediaPlayer.Play(currentSong);
                // Marks tutorial music so that the next PlayLoop replaces it rather than resuming
                // it.
                if (Globals.tutorialState != Globals.TutorialState.Zero)
                {
                    justTutorialed = true;
                }
            }
        }

        /// <summary>
        /// Load a SoundEffect given its path (no extension)
        /// </summary>
        /// <param name="assetName">path - no extension</param>
        public static void LoadSound(String assetName)
        {
            // A second load of the same name throws, because Dictionary.Add rejects duplicates.
            sounds.Add(assetName, content.Load<SoundEffect>(assetName));
        }

        /// <summary>
        /// Stop the music player
        /// </summary>
        public static void StopMusic()
        {
            MediaPlayer.Stop();
        }

        /// <summary>
        /// Pause the music player
        /// </summary>
        public static void PauseMusic()
        {
            MediaPlayer.Pause();
        }

        /// <summary>
        /// Resume the music player
        /// </summary>
        public static void ResumeMusic()
        {
            MediaPlayer.Resume();
        }

        /// <summary>
        /// Set the volume of sound effects
        /// </summary>
        /// <param name="volume">Desired volume of sound effects</param>
        public static void SetSoundFXVolume(float volume)
        {
            // Applies to effects started after this call. PlaySound and PlayFun pass it on each
            // play.
            soundVolume = volume;
        }

        /// <summary>
        /// Set the volume of the music player
        /// </summary>
        /// <param name="volume">The desired volume of the music player</param>
        public static void SetMusicVolume(float volume)
        {
            // PlayLoop and PlayMusic set their own volume, replacing this value whenever they
            // start a song.
            MediaPlayer.Volume = volume;
        }
    }
}
