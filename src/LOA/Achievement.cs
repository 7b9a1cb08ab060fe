/*
 * Tracks progress toward one achievement with a hit counter, a required number of hits and an
 * unlocked flag that flips once.
 */
namespace LOA
{
    public class Achievement
    {
        public string AchievementName;
        public int count;

        public bool hasAchievement;
		public int requiredNumHits;

        public Achievement() { }
        public Achievement(string achievement, int count, bool hasAchievement, int numberHitsReq)
        {
            this.AchievementName = achievement;
            this.hasAchievement = hasAchievement;
            requiredNumHits = numberHitsReq;
            // Count is assigned after hasAchievement and requiredNumHits, so a starting count
            // already at the requirement unlocks at once.
            this.Count = count;
        }

        public Achievement(string achievement, bool hasAchievement, int numberHitsReq)
        {
            this.AchievementName = achievement;
            // Starting at -1 means one extra hit is needed: with a requirement of 1, the first
            // increment reaches 0 and only the second unlocks.
            this.Count = -1;
            this.hasAchievement = hasAchievement;
            requiredNumHits = numberHitsReq;
        }


        /// <summary>
        /// The setter unlocks only when the flag is still false and the new value reaches
        /// requiredNumHits, so AchievementUnlocked is called at most once per object.
        /// </summary>
        public int Count
        {
            get { return count; }
            set
            {
                count = value;
                if (!hasAchievement && count >= requiredNumHits)
                {
                    hasAchievement = true;
                    LOA.Achievements.AchievementUnlocked(AchievementName);
                }
            }
        }

    }
}
