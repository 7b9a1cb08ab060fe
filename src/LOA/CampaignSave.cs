/*
 * Holds a snapshot of one gamer's campaign progress: the highest unlocked level and the per-level
 * scores for each of the four factions, plus the faction being played, stored as text.
 */
using Microsoft.Xna.Framework;
namespace LOA
{
    public class CampaignSave
    {
        public string GamerTag;
        public int MaxCampaignLevelConservation;
        public int MaxCampaignLevelOil;
        public int MaxCampaignLevelRogue;
        public int MaxCampaignLevelNature;
        /// <summary>
        /// All four score arrays are sized from the oil campaign's level count, so every faction is
        /// assumed to have the same number of levels.
        /// </summary>
        public int[] LevelScoresConservation = new int[Globals.OilCampaignLevels.Length];
        public int[] LevelScoresOil = new int[Globals.OilCampaignLevels.Length];
        public int[] LevelScoresRogue = new int[Globals.OilCampaignLevels.Length];
        public int[] LevelScoresNature = new int[Globals.OilCampaignLevels.Length];
        public string currentOwnFaction;

        public CampaignSave() { 
        }
        /// <summary>
        /// The score arrays are cloned, so later changes to the source arrays leave this snapshot
        /// untouched; passing a null array throws here. The faction is stored by its enum name.
        /// </summary>
        public CampaignSave(string GamerTag, int MaxCampaignLevelConservation, int MaxCampaignLevelOil, int MaxCampaignLevelRogue, int MaxCampaignLevelNature, Globals.FactionType currentOwnFaction, int[] LevelScoresConservation, int[] LevelScoresOil, int[] LevelScoresRogue, int[] LevelScoresNature) { 
            this.GamerTag = GamerTag;
            this.MaxCampaignLevelConservation = MaxCampaignLevelConservation;
            this.MaxCampaignLevelNature = MaxCampaignLevelNature;
            this.MaxCampaignLevelOil = MaxCampaignLevelOil;
            this.MaxCampaignLevelRogue = MaxCampaignLevelRogue;
            this.currentOwnFaction = currentOwnFaction.ToString();
            this.LevelScoresConservation = (int[])LevelScoresConservation.Clone();
            this.LevelScoresNature = (int[])LevelScoresNature.Clone();
            this.LevelScoresOil = (int[])LevelScoresOil.Clone();
            this.LevelScoresRogue = (int[])LevelScoresRogue.Clone();
        }
    }
}
