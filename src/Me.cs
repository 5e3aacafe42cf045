using System;
using System.Linq;
using System.Reflection;
using GameSmith;

/// <summary>
/// The player of this device: the saved record it inherits plus the rules around it. Completing an
/// achievement shows its notice, and passing 20, 60 and 100 % of the shown achievements completes
/// reward 50, 51 or 52 and opens the reward popup.
/// </summary>
public class Me : SimpleUserInfo
{
    private Me()
    {
    }

    static Me _instance = new Me();

    public static Me instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Copies every saved value of info into this player.
    /// </summary>
    public void Load(SimpleUserInfo info)
    {
        foreach (PropertyInfo property in typeof(SimpleUserInfo).GetProperties())
        {
            property.SetValue(this, property.GetValue(info, null), null);
        }
    }

    #region Achievement

    /// <summary>
    /// Saves the player after every call, so the result screen's lap, play count, exp and IQ,
    /// updated just before it applies its achievements, are kept whichever way the player leaves.
    /// </summary>
    public override void SetCompeletedAchievement(int index, bool isRepeated = false)
    {
        bool wasCompleted = IsAchievementCompleted(index);
        base.SetCompeletedAchievement(index, isRepeated);

        if (!wasCompleted && IsAchievementCompleted(index))
        {
            BaseNotificationEntity notice = new BaseNotificationEntity();
            notice.achievementName = GameInfo.instance.GetAchievementName(index);
            NotificationController.instance.Register(notice);

            CheckAchievementReward((int)AchievementName.BRONZE_REWARD_ICON, Defines.ACHIEVEMENT_BRONZE_COUNT);
            CheckAchievementReward((int)AchievementName.SILVER_REWARD_ICON, Defines.ACHIEVEMENT_SILVER_COUNT);
            CheckAchievementReward((int)AchievementName.GOLDEN_REWARD_ICON, Defines.ACHIEVEMENT_GOLDEN_COUNT);
        }

        DataSaver.instance.SaveUserData();
    }

    private void CheckAchievementReward(int index, float percentage)
    {
        if (IsAchievementCompleted(index) || GetAchievementCompletePercentage() < percentage) return;

        base.SetCompeletedAchievement(index);
        PopupController.instance.Open(Defines.ACHIEVEMENT_REWARD, new PopupParam(index.ToString()));
    }

    public bool IsAchievementCompletedRecently(int index)
    {
        return recentAchievementList[index];
    }

    public bool IsAnyAchievementRecentlyCompleted()
    {
        return AchievementPopupEntity.shownAchievements.Any(index => recentAchievementList[index]);
    }

    /// <summary>
    /// Marks every completed achievement as seen.
    /// </summary>
    public void CheckCompletedAchievement()
    {
        Array.Clear(recentAchievementList, 0, recentAchievementList.Length);
    }

    public void ResetRepeatedFlag(int index)
    {
        repeatedAchievementList[index] = false;
    }

    public int GetAchievementGoalCount(int index)
    {
        return achievementCountList[index];
    }

    public int GetCompleteAchievementCount()
    {
        return AchievementPopupEntity.shownAchievements.Count(index => completedAchievementList[index]);
    }

    public int GetMaxAchievementCount()
    {
        return Defines.ACHIEVEMENT_SIZE_FREE;
    }

    /// <summary>
    /// 0 to 100.
    /// </summary>
    public float GetAchievementCompletePercentage()
    {
        return GetCompleteAchievementCount() * 100f / GetMaxAchievementCount();
    }

    #endregion

    #region Icon

    public int GetUserIconIndex()
    {
        return iconIndex;
    }

    public void ChangeUserIconIndex(int iconIndex)
    {
        this.iconIndex = iconIndex;
    }

    /// <summary>
    /// The icon's position in IconChangePopupEntity's list: 0 for the default icon, then one per
    /// entry of IconChangePopupEntity.iconAchievements.
    /// </summary>
    public int GetUserIconSieved()
    {
        return Array.IndexOf(IconChangePopupEntity.iconAchievements, iconIndex - 1) + 1;
    }

    #endregion

    #region Name, ranking and review

    public void SetName(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// A name is valid when it is not empty and holds no white space.
    /// </summary>
    public bool IsVaildNameFormat(string name)
    {
        return !string.IsNullOrEmpty(name) && !name.Any(char.IsWhiteSpace);
    }

    public void SetCheckedRanking(int difficultyIndex)
    {
        checkedRankingList[difficultyIndex] = true;
    }

    public bool IsUserCheckedEveryRanking()
    {
        return checkedRankingList.All(isChecked => isChecked);
    }

    public bool IsGameReviewed()
    {
        return gameReviewed;
    }

    public bool IsUserDeclinedToReview()
    {
        return declinedToReview;
    }

    public void UserReviewedThisGame()
    {
        gameReviewed = true;
    }

    public void UserDeclinedToReview()
    {
        declinedToReview = true;
    }

    #endregion
}
