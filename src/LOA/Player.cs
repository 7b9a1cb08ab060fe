/*
 * Holds one player's side in a match (piece color, faction, whether the computer plays it,
 * controller index) and their campaign progress for each faction. The per-faction maximum levels
 * and best scores live in public fields, while maxCampaignLevel is a working copy for the current
 * faction: AssignMaxCampaignLevel copies the faction's value into it, and AdjustForCampaignWin and
 * the MaxCampaignLevel setter copy it back. Setting Faction does not resync that copy, so
 * AssignMaxCampaignLevel should follow a faction change before the maximum is read. Campaign
 * levels run from 0 to 9, with 9 as the last.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace LOA
{
    public class Player
    {
        protected Color color; //The player's color (determines the pieces they own)
        protected bool isAI; //Whether or not this is a computer-controlled player
        protected Globals.FactionType faction = Globals.FactionType.Conservation;
        protected int currentCampaignLevel;
        protected int maxCampaignLevel;
        protected PlayerIndex index;
        /// <summary>
        /// Set when a win on level 9 is recorded; nothing in this class clears it.
        /// </summary>
        public bool didJustWinCampaign;
        public string GamerTag;
        public bool DidReadData = false;
        public bool IsCampaigning = false;
        public bool DidBeginCampaignAnyTimeEver = false;
        /// <summary>
        /// Starting each maximum at 9, the last level, leaves every level unlocked until these are
        /// overwritten.
        /// </summary>
        public int MaxCampaignLevelConservation = 9;
        public int MaxCampaignLevelOil = 9;
        public int MaxCampaignLevelRogue = 9;
        public int MaxCampaignLevelNature = 9;
        /// <summary>
        /// Best score per level, indexed by campaign level; all four arrays are sized by the oil
        /// campaign's level count.
        /// </summary>
        public int[] LevelScoresConservation = new int[Globals.OilCampaignLevels.Length];
        public int[] LevelScoresOil = new int[Globals.OilCampaignLevels.Length];
        public int[] LevelScoresRogue = new int[Globals.OilCampaignLevels.Length];
        public int[] LevelScoresNature = new int[Globals.OilCampaignLevels.Length];

        private int _pieceIndex;
        public int PieceIndex { get { return _pieceIndex; } set { _pieceIndex = value; } }
        
        public Player() {            
        }
        /// <summary>
        /// Keeps the higher of the new score and the stored one for the current faction and level,
        /// so a worse replay never lowers a best score; a currentCampaignLevel outside the array
        /// throws.
        /// </summary>
        public void SetLevelScore(int score) {
            switch (faction) { 
                case Globals.FactionType.Conservation:
                    LevelScoresConservation[currentCampaignLevel] = Math.Max(score, LevelScoresConservation[currentCampaignLevel]);
                    break;
                case Globals.FactionType.Nature:
                    LevelScoresNature[currentCampaignLevel] = Math.Max(score, LevelScoresNature[currentCampaignLevel]);
                    break;
                case Globals.FactionType.Oil:
                    LevelScoresOil[currentCampaignLevel] = Math.Max(score, LevelScoresOil[currentCampaignLevel]);
                    break;
                case Globals.FactionType.Rogue:
                    LevelScoresRogue[currentCampaignLevel] = Math.Max(score, LevelScoresRogue[currentCampaignLevel]);
                    break;
            }
        }
        /// <summary>
        /// Loads the current faction's stored maximum into the working copy.
        /// </summary>
        public void AssignMaxCampaignLevel()
        {
            switch (faction)
            { 
                case Globals.FactionType.Conservation:
                    maxCampaignLevel = MaxCampaignLevelConservation;
                    break;

                case Globals.FactionType.Nature:
                    maxCampaignLevel = MaxCampaignLevelNature;
                    break;

                case Globals.FactionType.Oil:
                    maxCampaignLevel = this.MaxCampaignLevelOil;
                    break;

                case Globals.FactionType.Rogue:
                    maxCampaignLevel = this.MaxCampaignLevelRogue;
                    break;
            }
        }
        /// <summary>
        /// Advances the campaign after a win. From level 3 with maximum 3, the maximum and the
        /// current level both become 4; from level 3 with maximum 6, only the current level moves.
        /// On level 9 neither moves and didJustWinCampaign is set. The new maximum is then written
        /// back to the current faction's field.
        /// </summary>
        public void AdjustForCampaignWin() {
            if (currentCampaignLevel == 9) {
                didJustWinCampaign = true;
            }
            if (maxCampaignLevel < 9 && currentCampaignLevel == maxCampaignLevel)
                maxCampaignLevel++;
            if (currentCampaignLevel < 9)
                currentCampaignLevel++;
            switch (faction)
            { 
                case Globals.FactionType.Conservation:
                    MaxCampaignLevelConservation = maxCampaignLevel;
                    break;
                case Globals.FactionType.Nature:
                    MaxCampaignLevelNature = maxCampaignLevel;
                    break;
                case Globals.FactionType.Oil:
                    MaxCampaignLevelOil = maxCampaignLevel;
                    break;
                case Globals.FactionType.Rogue:
                    MaxCampaignLevelRogue = maxCampaignLevel;
                    break;

            }
        }

        #region Properties

        public Color Color
        {
            get { return color; }
            set { color = value; }
        }

        public Globals.FactionType Faction
        {
            get { return faction; }
            set { faction = value; }
        }

        public bool IsAI
        {
            get { return isAI; }
            set { isAI = value; }
        }

        public PlayerIndex Index
        {
            get { return index; }
            set { index = value; }
        }

        public int CurrentCampaignLevel {
            get { return currentCampaignLevel; }
            set { currentCampaignLevel = value; }
        }

        public int MaxCampaignLevel
        {
            get { return maxCampaignLevel; }
            // Writes through to the current faction's field as well, the reverse direction of
            // AssignMaxCampaignLevel, which reads from it.
            set {
                maxCampaignLevel = value;
                switch (faction) { 
                    case Globals.FactionType.Conservation:
                        MaxCampaignLevelConservation = value;
                        break;
                    case Globals.FactionType.Nature:
                        MaxCampaignLevelNature = value;
                        break;
                    case Globals.FactionType.Oil:
                        MaxCampaignLevelOil = value;
                        break;
                    case Globals.FactionType.Rogue:
                        MaxCampaignLevelRogue = value;
                        break;
                } 
            }
        }
        #endregion
    }
}
