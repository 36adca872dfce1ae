/*
 * Builds a combo score while the defender moves and adds it to the total once movement stops.
 * addToScore counts hits per virus type and sets one-shot flags that other code reads and clears.
 * update(moving) must be called each frame to bank the combo.
 */
namespace FullVirusPanic
{
    public class Score
    {
        bool wasMoving = false;
        int scorePoints;
        public int comboScore;
        public int lastComboScore = 0;
        public int lastComboHitCount = 0;
        public int lastMultiplyer = 0;
        public int highestComboScore = 0;
        public int allTimeHighScore = 0;
        public int multiplyer = 1;
        public int comboHitCount = 0; // only counts non repeat hits.
        public bool justTurboBoost = false;
        public bool justSPeedDown = false;
        public bool justSizeUp = false;
        public bool justFinishedCombo = false;
        public bool justExplodeRed = false;

        public int ScorePoints
        {
            get { return scorePoints; }
        }

        /// <summary>
        /// One counter per virus type; a type outside this range throws.
        /// </summary>
        int[] typeComboCount = new int[VirusAttackGame.numberOfTypesOfVirus];

        public Score()
        {
            scorePoints = 0;
            multiplyer = 1;
            comboHitCount = 0;
        }
        /// <summary>
        /// Example: three type-2 hits at 10 points each give 10 and then 20, and the third doubles
        /// the multiplier and the combo to 40, then adds 10*2, making 60.
        /// </summary>
        public void addToScore(int s, int type)
        {
            typeComboCount[type]++;
            // Each counter resets when it reaches its threshold, so its effect repeats every 4, 6,
            // 3 or 5 hits of that type.
            if (typeComboCount[0] == 4) //red
            {
                justExplodeRed = true;
                typeComboCount[0] = 0;
            }
            if (typeComboCount[1] == 6) //violet
            {
                justSizeUp = true;
                typeComboCount[1] = 0;
            }
            if (typeComboCount[2] == 3) //gold
            {
                multiplyer *= 2;
                comboScore *= 2;
                typeComboCount[2] = 0;
                Sound.Play("combo2"); //play the combo multiplier sound!
            }
            if (typeComboCount[3] == 5) //sky blue
            {
                justTurboBoost = true;
                typeComboCount[3] = 0;
            }
            comboScore += s * multiplyer;
            comboHitCount++;
        }
        /// <summary>
        /// While stopped, the combo is added to the total and then zeroed, so it is banked only
        /// once. highestComboScore is compared with lastComboScore, which holds the combo finished
        /// at an earlier stop.
        /// </summary>
        public void update(bool moving)
        {
            if (!moving)
            {
                scorePoints += comboScore;
                if (highestComboScore < lastComboScore)
                {
                    highestComboScore = lastComboScore;
                }
                for (int t = 0; t < typeComboCount.Length; t++) //reset the counters
                {
                    typeComboCount[t] = 0;
                }
                // Only the change from moving to stopped records the last combo and raises
                // justFinishedCombo, so later stopped frames do not overwrite it with zero.
                if (wasMoving)
                {
                    lastComboScore = comboScore;
                    lastComboHitCount = comboHitCount;
                    lastMultiplyer = multiplyer;
                    justFinishedCombo = true;
                }
                multiplyer = 1;
                comboScore = 0;
                comboHitCount = 0;
            }
            wasMoving = moving;
        }
    }
}
