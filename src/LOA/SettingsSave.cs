/*
 * Holds five on/off settings (voice chat, full screen, music, sound effects, cheat mode) as public
 * fields; the empty constructor leaves all of them false, and the other sets all five at once.
 */
namespace LOA
{
    public class SettingsSave
    {
        public bool VoiceChat;
        public bool FullScreen;
        public bool Music;
        public bool SoundEffects;
        public bool CheatMode;

        public SettingsSave()
        {

        }

        public SettingsSave(bool voiceChat, bool fullScreen, bool music, bool soundEffects, bool cheatMode)
        {
            this.VoiceChat = voiceChat;
            this.FullScreen = fullScreen;
            this.Music = music;
            this.SoundEffects = soundEffects;
            this.CheatMode = cheatMode;
        }
    }
}
