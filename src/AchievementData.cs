/// <summary>
/// Pairs an achievement id with a status for that achievement.
/// </summary>
public class AchievementData {
    public string achievementId;
    public AchievementStatus status;
}
