using UnityEngine;

/// <summary>
/// One user's score in the game's friends' leaderboard.
/// </summary>
public class LeaderboardEntry
{
    public string Id;
    public string Name;
    public int Score;
    public int RankLoc;
    public Texture2D Picture;
}
