/*
 * Plain data for one leaderboard row, with a flag marking the player.
 */
using UnityEngine;

public class LeaderboardScore
{
    public int rank;
    public int score;
    public string name;
    public bool bPlayer;
}
