/*
 * Holds one leaderboard entry parsed from a dictionary with short keys, plus a helper that
 * converts a list of such dictionaries. Missing keys leave fields at their defaults. Row and
 * NoOfLevels are never set by the parser.
 */
using System;
using System.Collections.Generic;

public class Leaderboard
{
    public string FacebookId;
    public int Level;

    public int Zone;
    public double BestTime;
    public bool[] ChallengesCount;
    public long Timestamp;
    public int Row;
    public int NoOfLevels;

    public Leaderboard()
    {
        
    }

    public Leaderboard(IDictionary<string, object> leaderboard):this()
    {
        if (leaderboard != null)
        {
            if (leaderboard.ContainsKey("fbid"))
                FacebookId = leaderboard["fbid"] as string;
            if (leaderboard.ContainsKey("lv"))
                Level = System.Convert.ToInt32(leaderboard["lv"]);
            if (leaderboard.ContainsKey("zn"))
                Zone = System.Convert.ToInt32(leaderboard["zn"]);
            if (leaderboard.ContainsKey("bt"))
                BestTime = System.Convert.ToDouble(leaderboard["bt"]);
            if (leaderboard.ContainsKey("cc"))
            {
                // Each element must unbox as long, or the cast throws. A value of 1 becomes true
                // and anything else false, so [1,0,1] gives true, false, true.
                List<object> booleans = leaderboard["cc"] as List<object>;
                ChallengesCount = new bool[booleans.Count];
                int i = 0;
                foreach (object o in booleans)
                {
                    ChallengesCount[i++] = (long)o == 1;
                }
            }
            if (leaderboard.ContainsKey("ts"))
                Timestamp = System.Convert.ToInt64(leaderboard["ts"]);
        }
    }

    public string FacebookPicture
    {
        // The picture URL uses the Graph API path built from FacebookId.
        get { return string.Format("https://graph.facebook.com/{0}/picture", FacebookId); }
    }

    public static List<Leaderboard> GetLeaderboardFromJson(List<object> leaderboardArray)
    {
        List<Leaderboard> leaderboards = new List<Leaderboard>();
        if (leaderboardArray != null)
        {
            foreach (object o in leaderboardArray)
            {
                // Every element must be a string-keyed dictionary, or the cast throws. A null list
                // returns an empty result.
                leaderboards.Add(new Leaderboard((IDictionary<string, object>)o));
            }
        }
        return leaderboards;
    }
}
