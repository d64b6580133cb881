/// <summary>
/// Holds constant identifier strings for one leaderboard and one achievement.
/// </summary>
public static class GPGSIds {
    public const string leaderboard_world_ranking = "YOUR_LEADERBOARD_ID";
    public const string achievement_new_best = "YOUR_ACHIEVEMENT_ID";
}
