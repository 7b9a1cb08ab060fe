/*
 * Bundles player one's campaign progress, the game settings and the achievements into one object
 * for the XML save file. Save builds that object from global state and serializes it to the given
 * path. Load reads it back and copies each value into player one, the global settings and the
 * achievement dictionary. Achievements are kept as two parallel lists, names and values, because
 * the dictionary itself is not written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace LOA
{
    /// <summary>
    /// Only used for save games file.
    /// </summary>
    public class MasterSave
    {
        public CampaignSave campaignSave;
        public SettingsSave settingsSave;
        public List<string> achievementNames;           // found this way since dictionaries cant be read as xml
        /// <summary>
        /// Matched to achievementNames by position; Load pairs them index by index.
        /// </summary>
        public List<Achievement> achievements;

        //Default constructor
        public MasterSave()
        {

        }

        //Constructor to save save games
        public MasterSave(CampaignSave campaign, SettingsSave settings, Dictionary<string, Achievement> achievements)
        {
            campaignSave = campaign;
            settingsSave = settings;
            this.achievementNames = new List<string>();
            this.achievements = new List<Achievement>();
            // Both lists are filled in the same pass over the dictionary, so entry i of each list
            // comes from the same key/value pair.
            for (int i = 0; i < achievements.Count; i++)
            {
                this.achievementNames.Add(achievements.ElementAt(i).Key);
                this.achievements.Add(achievements.ElementAt(i).Value);
            }
        }

        /// <summary>
        /// The save sits in a fixed subfolder of the local application data folder; the Create
        /// option asks for that special folder to be created if it is missing.
        /// </summary>
        public static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "FunInTheGulf", "save.xml");

        // Writes the campaign of player one, the settings and the achievements.
        public static void Save(string path)
        {
            Player p = Globals.player1;
            MasterSave save = new MasterSave(
                new CampaignSave(p.GamerTag, p.MaxCampaignLevelConservation, p.MaxCampaignLevelOil, p.MaxCampaignLevelRogue, p.MaxCampaignLevelNature,
                    p.Faction, p.LevelScoresConservation, p.LevelScoresOil, p.LevelScoresRogue, p.LevelScoresNature),
                new SettingsSave(false, Globals.FullScreenEnabled, Globals.MusicIsEnabled, Globals.SoundEffectsEnabled, Globals.CheatMode),
                Achievements.GetAchievements());
            // File.Create fails when the folder does not exist, so the directory is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
                new XmlSerializer(typeof(MasterSave)).Serialize(stream, save);
        }

        // Reads a save written by Save into player one, the settings and the achievements.
        public static void Load(string path)
        {
            // Without a save file, player one and the settings keep their current values.
            if (!File.Exists(path))
                return;
            MasterSave save;
            using (FileStream stream = File.OpenRead(path))
                save = (MasterSave)new XmlSerializer(typeof(MasterSave)).Deserialize(stream);

            Player p = Globals.player1;
            CampaignSave c = save.campaignSave;
            p.GamerTag = c.GamerTag;
            p.MaxCampaignLevelConservation = c.MaxCampaignLevelConservation;
            p.MaxCampaignLevelOil = c.MaxCampaignLevelOil;
            p.MaxCampaignLevelRogue = c.MaxCampaignLevelRogue;
            p.MaxCampaignLevelNature = c.MaxCampaignLevelNature;
            // The faction is stored by name and mapped back to a faction object through Globals.
            p.Faction = Globals.GetFactionByName(c.currentOwnFaction);
            p.LevelScoresConservation = c.LevelScoresConservation;
            p.LevelScoresOil = c.LevelScoresOil;
            p.LevelScoresRogue = c.LevelScoresRogue;
            p.LevelScoresNature = c.LevelScoresNature;
            // Flags player one as having been filled from saved data.
            p.DidReadData = true;

            Globals.FullScreenEnabled = save.settingsSave.FullScreen;
            Globals.MusicIsEnabled = save.settingsSave.Music;
            Globals.SoundEffectsEnabled = save.settingsSave.SoundEffects;
            Globals.CheatMode = save.settingsSave.CheatMode;

            // Saved achievements overwrite or add entries by name; entries not in the file keep
            // their current values.
            for (int i = 0; i < save.achievementNames.Count; i++)
                Achievements.GetAchievements()[save.achievementNames[i]] = save.achievements[i];
        }
    }
}
