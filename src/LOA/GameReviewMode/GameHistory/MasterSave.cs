using System.Collections.Generic;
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
            for (int i = 0; i < achievements.Count; i++)
            {
                this.achievementNames.Add(achievements.ElementAt(i).Key);
                this.achievements.Add(achievements.ElementAt(i).Value);
            }
        }
    }
}
