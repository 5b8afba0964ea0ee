/*
 * Holds one achievement's display text, progress, goal, flags, point value, type, completion time
 * and platform identifier as public serializable fields, which AchievementManager reads and
 * changes directly. Init fills every field but isClaimed in one call and forces a goal of 1 for
 * One_time entries, and ToString flattens the fields into one comma-separated line.
 */
using System;
using System.Text;

[Serializable]
public class AchievementModel
{
    public string achievementDisplayName;
    public string achievementName;
    public string achievementSpriteName;
    public string achievementDescription;
    public float achievementCount;
    public float achievementGoalCount;
    public bool isAchieved;
    /// <summary>
    /// The one field that Init leaves at its current value and ToString omits.
    /// </summary>
    public bool isClaimed;
    public int achievementPoint;
    public AchievementType type;
    public DateTime achievedTime;
    public string androidAchId;

    public void Init(string displayName, string name, string spriteName, string description, float count, float goalCount, bool isAchieved, int point, AchievementType type, DateTime achievedTime, string androidAchId)
    {
        this.achievementDisplayName = displayName;
        this.achievementName = name;
        this.achievementSpriteName = spriteName;
        this.achievementDescription = description;
        this.achievementCount = count;
        this.achievementGoalCount = goalCount;
        this.isAchieved = isAchieved;
        this.achievementPoint = point;
        this.type = type;
        this.achievedTime = achievedTime;
        this.androidAchId = androidAchId;

        // A One_time entry's goal becomes 1 whatever goalCount was passed, so 5 turns into 1,
        // matching AddAchievementCount setting such counts to 1.
        switch (type)
        {
            case AchievementType.One_time:
                achievementGoalCount = 1;
                break;
        }
    }

    /// <summary>
    /// Fields are joined in declaration order without quoting, so a comma inside a description adds
    /// an extra separator; numbers and the time use the current culture's format.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(achievementDisplayName);
        sb.Append(",");
        sb.Append(achievementName);
        sb.Append(",");
        sb.Append(achievementSpriteName);
        sb.Append(",");
        sb.Append(achievementDescription);
        sb.Append(",");
        sb.Append(achievementCount);
        sb.Append(",");
        sb.Append(achievementGoalCount);
        sb.Append(",");
        sb.Append(isAchieved);
        sb.Append(",");
        sb.Append(achievementPoint);
        sb.Append(",");
        sb.Append(type);
        sb.Append(",");
        sb.Append(achievedTime);
        sb.Append(",");
        sb.Append(androidAchId);
        return sb.ToString();
    }
}
