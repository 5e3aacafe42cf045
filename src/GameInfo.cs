/*
 * Holds the player's progress: one StageInfo record per difficulty with best and last lap times
 * and play counts, saved points and exp, and exp and achievement tables loaded from JSON. GameInfo
 * is a singleton that starts with three empty stage records. Initialize may swap in a saved stage
 * list and must run before the exp and achievement lookups, which read the tables it loads. IQ and
 * exp convert through the cumulative exp table, indexed by IQ minus Defines.BASE_IQ_CONSTANT.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;


public class StageInfo
{
    public string stage_id { get; set; }
    public float  best_lap_time { get; set; }
    public float  before_lap_time { get; set; }
    public int  play_count { get; set; }

    public StageInfo( string stage_id )
    {
        this.stage_id = stage_id;
        this.best_lap_time = 0;
        this.before_lap_time = 0;
        this.play_count = 0;
    }

    public StageInfo()
    {
        this.stage_id = string.Empty;
        this.best_lap_time = 0;
        this.before_lap_time = 0;
        this.play_count = 0;
    }
    
    /// <summary>
    /// Maps a difficulty to 0, 1 or 2, or to -1 for anything else. With no argument it classifies
    /// this stage's own id.
    /// </summary>
    public int GetDifficultyIndex(string difficulty = null)
    {
        if(difficulty == null)   difficulty = this.stage_id;
        
        if(difficulty == Defines.GAME_LEVEL_BEGINNER)   return 0;
        else if(difficulty == Defines.GAME_LEVEL_ADVANCED)return 1;
        else if(difficulty == Defines.GAME_LEVEL_EXPERT)  return 2;
        return -1;
    }
    
    private enum DifficultyBonus
    {
        beginner = 2,
        advanced = 4,
        expert = 6,
    }
    
    private int GetDifficultyBonusConstant()
    {
        if(this.stage_id == Defines.GAME_LEVEL_BEGINNER) return (int)DifficultyBonus.beginner;
        else if(this.stage_id == Defines.GAME_LEVEL_ADVANCED) return (int)DifficultyBonus.advanced;
        else if(this.stage_id == Defines.GAME_LEVEL_EXPERT) return (int)DifficultyBonus.expert;
        return -1;
    }
    
    public int GetEarnedExp(int iq, float currentLapTime)
    {
        int difficultyBonusConstant = GetDifficultyBonusConstant();
        // Uses float division because the lap time is a float, and the cast truncates. Example: iq
        // 100, lap 20 s, beginner constant 2 gives 100 / 30 × 8 ≈ 26.67, plus 4 is 30.67, so 30.
        int earnedExp = (int)((iq / (currentLapTime * 1.5f)) * Mathf.Pow(difficultyBonusConstant, 3f) + Mathf.Pow(difficultyBonusConstant, 2f));
        return earnedExp;
    }
    
    public void IncreasePlayCount()
    {
        ++play_count;
    }
    
    public void UpdateLapTime( float currentLapTime)
    {
        // A best time of 0 means no record yet, so the first lap becomes the best. With best 25, a
        // lap of 22 sets best to 22 while a lap of 27 keeps 25. The last lap is stored either way.
        if(this.best_lap_time > currentLapTime  || this.best_lap_time == 0)
        {
            this.best_lap_time = currentLapTime;
        }
        this.before_lap_time = currentLapTime;
    }
}

public class GameInfo
{
    /// <summary>
    /// Copies scalars and references, so the stage list and tables are shared with the source and
    /// edits to stage records show in both.
    /// </summary>
    public GameInfo(GameInfo clone)
    {
        this.savedPoint = clone.savedPoint;
        this.savedExp = clone.savedExp;
        this.stagePlayedTime = clone.stagePlayedTime;
        
        this.stageList = clone.stageList;
        
        this.expInfo = clone.expInfo;
        this.achievementInfo = clone.achievementInfo;
    }

    //register singleton.	
    private GameInfo()
    {
        stagePlayedTime = 0;
        stageList = new List<StageInfo>();
        
        stageList.Add(new StageInfo(Defines.GAME_LEVEL_BEGINNER));
        stageList.Add(new StageInfo(Defines.GAME_LEVEL_ADVANCED));
        stageList.Add(new StageInfo(Defines.GAME_LEVEL_EXPERT));
    }

    /// <summary>
    /// Built by the static initializer with the three default difficulty records.
    /// </summary>
    static GameInfo _instance = new GameInfo();

    public static GameInfo instance
    {
        get
        {
            return _instance;
        }
    }

    public long savedPoint { get; set; }
    public long savedExp { get; set; }


    public float stagePlayedTime { get; set; }
    private List<StageInfo> stageList { get; set; }

    private ExpInfo expInfo { get; set; }
    private AchievementInfo achievementInfo { get; set; }


    public void Initialize( List<StageInfo> stageList)
    {
        // An empty list keeps the current records, so a fresh save still has the three defaults; a
        // null list throws.
        if(stageList.Count > 0)
            this.stageList = stageList;
       
        this.stagePlayedTime = 0;
       
        this.savedExp = 0;
        this.savedPoint = 0;
        
        // Both tables are read from text assets and deserialized, and the exp and achievement
        // lookups rely on them being set.
        string expJson = FileIOController.instance.LoadText("DB/expJson");
        this.expInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ExpInfo>(expJson);
        
        string achievementJson = FileIOController.instance.LoadText("DB/achievementJson");
        this.achievementInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<AchievementInfo>(achievementJson);
    }
    
    public void Reset()
    {
        // Restores three empty records and zeroes the totals, but keeps the loaded exp and
        // achievement tables.
        this.stageList = new List<StageInfo>();
        stageList.Add(new StageInfo(Defines.GAME_LEVEL_BEGINNER));
        stageList.Add(new StageInfo(Defines.GAME_LEVEL_ADVANCED));
        stageList.Add(new StageInfo(Defines.GAME_LEVEL_EXPERT));
        
        this.stagePlayedTime = 0;
        this.savedExp = 0;
        this.savedPoint = 0;
    }
    
    public long GetLevelUpTotalExp(int iq)
    {
        // An IQ below the base returns 0. Base + 2 reads the third cumulative entry, and an IQ
        // past the table's end throws.
        int index = iq - Defines.BASE_IQ_CONSTANT;
        if(index < 0)
        {
            return 0;
        }
        return expInfo.totalExp_list[index];
    }
    
    /// <summary>
    /// Returns 80 plus the first index whose cumulative exp exceeds totalExp, so the list must be
    /// ascending. E.g. [100, 300, 600] with 350 gives 82; 600 or more gives the last level, 82.
    /// </summary>
    public int GetIQ(long totalExp)
    {
        // With an empty table the loop is skipped and the result is one below the base.
        for(int n = 0; n < expInfo.totalExp_list.Count; ++n)
        {
            var t = expInfo.totalExp_list[n];
            if(t > totalExp)
            {
                return Defines.BASE_IQ_CONSTANT + n;
            }
        }
        return Defines.BASE_IQ_CONSTANT + expInfo.totalExp_list.Count - 1;
    }
    
    public void SetExpInfo(ExpInfo expInfo)
    {
        this.expInfo = expInfo;
    }
    
    public void Refresh()
    {
        stagePlayedTime = 0;
    }

    public void UpdateTime()
    {
        // Adds the frame time on each call, so call it once per frame while a stage runs; Refresh
        // sets it back to 0.
        stagePlayedTime += Time.deltaTime;
    }
    
    public List<StageInfo> GetStageList()
    {
        return this.stageList;
    }
    
    public StageInfo GetStageInfo(string id)
    {
        foreach(StageInfo v in stageList)
        {
            if(v.stage_id == id)
            {
                return v;
            }
        }
        // Unknown ids give null, which GetPlayedCount dereferences without a check.
        return null;
    }
    
    public int GetPlayedCount(string id)
    {
        return GetStageInfo(id).play_count;
    }
    
    public int GetTotalPlayedCount()
    {
        int total = 0;
        foreach(StageInfo v in stageList)
        {
            total += v.play_count;
        }
        return total;
    }
    
    public string GetAchievementName(int i)
    {
        if(i < 0 || i >= (int)AchievementName.ACHIEVEMENT_ONLY_SIZE)
            return null;
        // Any locale other than English or Korean falls back to the Japanese lists.
        if(GameSystemInfo.instance.IsLocale(Defines.ENGLISH))
            return achievementInfo.name_list[i];
        else if(GameSystemInfo.instance.IsLocale(Defines.KOREAN))
            return achievementInfo.name_list_kor[i];
        else
            return achievementInfo.name_list_jpn[i];

    }
    
    public string GetAchievementDescription(int i)
    {
        if(i < 0 || i >= (int)AchievementName.ACHIEVEMENT_ONLY_SIZE)
            return null;
        if(GameSystemInfo.instance.IsLocale(Defines.ENGLISH))
            return achievementInfo.goal_list[i];
        else if(GameSystemInfo.instance.IsLocale(Defines.KOREAN))
            return achievementInfo.goal_list_kor[i];
        else
            return achievementInfo.goal_list_jpn[i];

    }
    
    public string GetAchievementIconName(int i)
    {
        // Bounded by AchievementName.SIZE, not by the ACHIEVEMENT_ONLY_SIZE that the name and
        // description lookups use.
        if(i < 0 || i >= (int)AchievementName.SIZE)
            return null;
        return achievementInfo.iconName_list[i];
    }
    
    public int GetAchievementGoalTarget(int i)
    {
        // Out-of-range indexes give a target of 1, not null.
        if(i < 0 || i >= (int)AchievementName.ACHIEVEMENT_ONLY_SIZE)
            return 1;
        return achievementInfo.goalCount_list[i];
    }
    
    public int GetDifficultyIndex(string difficulty)
    {
        // The argument is compared directly, so any record would do. A null argument would
        // classify the first record's own id.
        return stageList[0].GetDifficultyIndex(difficulty);
    }
}

public class ExpInfo
{
    public ExpInfo()
    {
        
    }
    
    public List<long> iq_list { get; set; }
    public List<long> exp_list { get; set; }
    /// <summary>
    /// Cumulative exp per IQ step, indexed by IQ minus the base; GetIQ expects it ascending.
    /// </summary>
    public List<long> totalExp_list { get; set; }
    
}

public class AchievementInfo
{
    public AchievementInfo()
    {
        
    }
    /// <summary>
    /// Parallel lists indexed by achievement number. The name and goal lists come in English,
    /// Korean and Japanese variants, chosen by locale.
    /// </summary>
    public List<int> Index { get; set; }
    public List<string> name_list { get; set; }
    public List<string> goal_list { get; set; }
    
    public List<string> iconName_list { get; set; }
    
    public List<int> goalCount_list { get; set; }
    
    public List<string> name_list_kor { get; set; }
    public List<string> goal_list_kor { get; set; }
    
    public List<string> name_list_jpn { get; set; }
    public List<string> goal_list_jpn { get; set; }
}
