/// <summary>
/// How AchievementManager.AddAchievementCount counts towards an achievement's goal.
/// </summary>
public enum AchievementType {
	One_time,
	Session,
	Accumulative,
	AlwaysTakeHighest
}
