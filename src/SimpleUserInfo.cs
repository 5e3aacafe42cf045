using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The player's record, saved as "me" in the "Init" data, so every saved value is a public
/// property that Newtonsoft.Json round-trips. The achievement tables are indexed by achievement id
/// (AchievementName, 0 to 52).
/// </summary>
public class SimpleUserInfo
{
    public SimpleUserInfo()
    {
        id = string.Empty;
        name = string.Empty;
        iq = Defines.BASE_IQ_CONSTANT;
        rank = 0;
        rankList = new List<int> { 0, 0, 0 };
        exp = 0;
        iconIndex = (int)AchievementName.DEFAULT_ICON;
        achievementCountList = new int[(int)AchievementName.SIZE];
        completedAchievementList = new bool[(int)AchievementName.SIZE];
        recentAchievementList = new bool[(int)AchievementName.SIZE];
        repeatedAchievementList = new bool[(int)AchievementName.SIZE];
        checkedRankingList = new bool[3];
        gameReviewed = false;
        declinedToReview = false;
        currentTutorial = 1;
        lastPlayedStageId = Defines.GAME_LEVEL_BEGINNER;
    }

    public string id { get; set; }
    public string name { get; set; }
    public int iq { get; set; }
    public int rank { get; set; }
    /// <summary>
    /// One rank per difficulty, indexed by StageInfo.GetDifficultyIndex. Replaced on load, or
    /// Newtonsoft.Json would append the saved ranks to the three defaults.
    /// </summary>
    [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<int> rankList { get; set; }
    public long exp { get; set; }
    /// <summary>
    /// 54 (AchievementName.DEFAULT_ICON) is the default icon; achievement k's icon is k + 1.
    /// </summary>
    public int iconIndex { get; set; }

    /// <summary>
    /// Times each achievement was counted towards its goal.
    /// </summary>
    public int[] achievementCountList { get; set; }
    public bool[] completedAchievementList { get; set; }
    /// <summary>
    /// Completed but not yet seen in the achievement popup.
    /// </summary>
    public bool[] recentAchievementList { get; set; }
    /// <summary>
    /// Set when a repeated activity was counted; it counts again only after ResetRepeatedFlag.
    /// </summary>
    public bool[] repeatedAchievementList { get; set; }
    /// <summary>
    /// Ranking boards viewed, one per difficulty.
    /// </summary>
    public bool[] checkedRankingList { get; set; }
    public bool gameReviewed { get; set; }
    public bool declinedToReview { get; set; }
    public int currentTutorial { get; set; }
    public string lastPlayedStageId { get; set; }

    public long GetExp()
    {
        return exp;
    }

    public void SetTotalExp(long totalExp)
    {
        exp = totalExp;
    }

    public int GetIQ()
    {
        return iq;
    }

    public void SetIQ(int iq)
    {
        this.iq = iq;
    }

    /// <summary>
    /// -1 gives the player's own icon. Any index that is not an achievement's icon (1 to 53) gives
    /// the default icon.
    /// </summary>
    public string GetUserIconName(int iconIndex = -1)
    {
        if (iconIndex == -1) iconIndex = this.iconIndex;
        if (iconIndex < 1 || iconIndex > (int)AchievementName.SIZE) return "iconDefault";
        return GameInfo.instance.GetAchievementIconName(iconIndex - 1);
    }

    public bool IsAchievementCompleted(int index)
    {
        return completedAchievementList[index];
    }

    /// <summary>
    /// Counts one step towards the achievement's goal (GameInfo.GetAchievementGoalTarget) and
    /// completes it when the goal is reached. A repeated activity counts once until
    /// ResetRepeatedFlag(index).
    /// </summary>
    public virtual void SetCompeletedAchievement(int index, bool isRepeated = false)
    {
        if (completedAchievementList[index]) return;
        if (isRepeated)
        {
            if (repeatedAchievementList[index]) return;
            repeatedAchievementList[index] = true;
        }

        ++achievementCountList[index];
        if (achievementCountList[index] >= GameInfo.instance.GetAchievementGoalTarget(index))
        {
            completedAchievementList[index] = true;
            recentAchievementList[index] = true;
        }
    }
}
