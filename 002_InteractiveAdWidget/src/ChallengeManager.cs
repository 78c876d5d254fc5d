/*
 * Counts challenges completed by summing ChallengesCompleted over every level in
 * ZoneManager.AllLevels, recomputing the total on each read.
 */
using UnityEngine;

public class ChallengeManager
{
    public static int TotalChallengesCompleted
    {
        get
        {
            int totalComp = 0;
            foreach (LevelInfo li in ZoneManager.AllLevels)
                totalComp += li.ChallengesCompleted;

            return totalComp;
        }
    }

}
