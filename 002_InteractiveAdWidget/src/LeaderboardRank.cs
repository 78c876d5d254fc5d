/*
 * Holds the label that PopulateLeaderboard fills with the highest row value.
 */
using UnityEngine;

public class LeaderboardRank : MonoBehaviour
{
    public UILabel Rank;
}
