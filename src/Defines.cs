/*
 * Holds shared constants and static helpers. The constants cover resource paths, block-set sizes,
 * links and popup responses. The helpers turn points, times, ranks and experience into display
 * strings, some through LocalizationManager lookups. The time helpers split a value into units by
 * repeated division and subtraction. The millisecond overloads divide by 1000 first. GetPlatform
 * caches its result in a private static field.
 */
using UnityEngine;

public class Defines
{
    public const int ACHIEVEMENT_SIZE_FREE = 34; //무료버전 도전과제 비활성화 증가치.
    
	public const int TARGET_FPS = 60;
	public const string NONE = "" ;
	/// <summary>
	/// By that formula, iq 105 gives (25*100)/50+15 = 65.
	/// </summary>
	public const int BASE_IQ_CONSTANT = 80;//iq < 80 = 15, iq = 100 = 52, iq > 130 = 115. y=((x-80)*(115-15))/(130-80)+15
	/// <summary>
	/// Unlike its neighbours this is a mutable static field, so it can be changed at runtime.
	/// </summary>
	public static float SERVER_REQUEST_TIME_OUT = 10.0f;		//TIME OUT 10초 설정.
	public const int SERVER_REQUEST_TRY_COUNT = 3;

	public const string GAME_REPLAY = "REPLAY";
	public const string GAME_EXIT = "EXIT";

    //스테이지 난이도 텍스트
    public const string GAME_LEVEL_BEGINNER = "BEGINNER";
    public const string GAME_LEVEL_ADVANCED = "ADVANCED";
    public const string GAME_LEVEL_EXPERT = "EXPERT";

	public const string STATIC_CONTROLLER = "StaticController";

	public const string LOADING_UI = "UI/Etc/Loading UI_AD";
	
	public const string LOCALIZATION_MANAGER = "UI/Etc/Localization Manager";
	
	//언어 색인
	public const string ENGLISH = "English";
	public const string KOREAN = "Korean";
	public const string JAPANESE = "Japanese";

    //도전과제 패스
    public const string ACHIEVEMENTBAR_PATH = "UI/Achievement/achievementBar";

    //업적 보상 팝업
    public const string ACHIEVEMENT_REWARD = "UI/Achievement/Achievement Reward Panel";
    public const string ACHIEVEMENT_REWARD_EFFECT = "UI/Achievement/Achievement Reward Effect";

    //업적 Star 색 만족 도
    public const float ACHIEVEMENT_BRONZE_COUNT = 20f;
    public const float ACHIEVEMENT_SILVER_COUNT = 60f;
    public const float ACHIEVEMENT_GOLDEN_COUNT = 100f;

    /// <summary>
    /// Achievement ids named by the game action that grants them.
    /// </summary>
    public class AchievementCode
    {
        /// <summary>
        /// Each code reuses the integer value of an AchievementName member, so renumbering that
        /// enum changes these ids.
        /// </summary>
        public const int RESTART = (int)AchievementName.TIME_TRAVLER;
        public const int THINKING = (int)AchievementName.GEARS;
        public const int PERFECT_DEFENCE = (int)AchievementName.DARK_KNIGHT;
    }

    /// <summary>
    /// Cache for GetPlatform, filled on its first call.
    /// </summary>
    private static string platform = string.Empty;


	//Blocks
    public const string RED_LOAD_PATH = "Prefabs/RedBlock";
    public const string GREEN_LOAD_PATH = "Prefabs/GreenBlock";
    public const string BLUE_LOAD_PATH = "Prefabs/BlueBlock";
    public const string BLACK_LOAD_PATH = "Prefabs/BlackBlock";
	public const string JOKER_LOAD_PATH = "Prefabs/JokerBlock";
	public const string SLOT_LOAD_PATH = "Prefabs/SlotCollider";


	public const int COLORSIZE = 4;
	public const int MAXSET = 2;			//2
	public const int SETSIZE = COLORSIZE * MAXSET;		//8
	public const int NUMBERSIZE = 13;
	public const int MINRUNSIZE = 3;
	public const int MAXRUNSIZE = 5;
	public const int MINGROUPSIZE = 3;
	public const int MAXGROUPSIZE = 4;

    //튜토리얼 번호 문자열
    public const string TUTORIAL_TITLE01_PATH = "UI/Tutorial/Tutorial Title 01_Ad";
    public const string TUTORIAL_TITLE02_PATH = "UI/Tutorial/Tutorial Title 02_Ad";
    public const string TUTORIAL_INGAME_PATH = "UI/Tutorial/Tutorial In Game_Ad";
    public const string TUTORIAL_RESULT_PATH = "UI/Tutorial/Tutorial Result_Ad";

    //페이스북 URL
	public const string FACEBOOK_HOME_URL = "https://www.facebook.com/examplegamestudio";

    //컨텍트 이메일 어드레스.
    public const string CONTACT_EMAIL_ADDRESS = "contact@studio.example";

	//프리버전
	public const string FREE_VERSION_ANDROID = "https://downloads.example/free/android";
	public const string FREE_VERSION_IOS = "https://downloads.example/free/ios";
	
	//풀버전
	public const string FULL_VERSION_ANDROID = "https://downloads.example/full/android";
	public const string FULL_VERSION_IOS = "https://downloads.example/full/ios";

    public const int INTERVAL_USER_REVIEW = 10; //라이프 게임을 10회 할때마다 유저 리뷰.

    public static long TimeToMilliseconds( double currentTime )
    {
        // Converts seconds to milliseconds, truncating toward zero: 1.2345 gives 1234.
        return (long)(currentTime * 1000d);
    }

    public static string NameTextFormat(string name)
    {
        // Returns the name as is, so null stays null.
        return name;
    }

    public static string PointTextFormat(long point)
    {
        // The #,###0 pattern adds group separators for the current culture: 1234567 gives
        // "1,234,567 point" and 0 gives "0 point".
        return string.Format("{0:#,###0} point", point);
    }

    #region Stage

    public static string DifficultyTextFormat(string stage_id)
    {
        // An id matching none of the three level names leaves temp as string.Empty, and that is
        // what gets returned.
        string temp = string.Empty;

        if (stage_id == GAME_LEVEL_BEGINNER)
        {
            // The comparison with stage_id is exact and case-sensitive, and keys "5", "6" and "7"
            // are looked up in LocalizationManager.
            temp = LocalizationManager.instance.GetValue("5");
        }
        else if (stage_id == GAME_LEVEL_ADVANCED)
        {
            temp = LocalizationManager.instance.GetValue("6");
        }
        else if (stage_id == GAME_LEVEL_EXPERT)
        {
            temp = LocalizationManager.instance.GetValue("7");
        }

        return string.Format("{0}", temp);
    }
    

    #endregion

    #region Time

    public static string BestLapTimeTextFormat(float time)
    {
		// Prefixes a space to the minutes:seconds.hundredths form of the float overload.
		return string.Format(" {0}", TimeTextFormat(time));
	}

	public static string TimeTextFormat(int minutes, int seconds, int rest)
	{
		// {0:00} pads to at least two digits but never truncates, so 125 minutes prints as 125.
		return string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, rest);
	}

    public static string TimeTextFormat(long time)
    {
        // Takes milliseconds. For example, 3723500 becomes 3723.5 s, which splits into 1 hour, 2
        // minutes and 3 seconds and prints "01h 02m 03s"; the half second is dropped.
        double calculatedTime = (double)time / 1000;

        int hours = (int)(calculatedTime / 3600);
        calculatedTime -= hours * 3600;

        int minutes = (int)(calculatedTime / 60);
        calculatedTime -= minutes * 60;

        int seconds = (int)calculatedTime;

        return TimeTextFormat2(hours, minutes, seconds);
    }

    public static string TimeTextFormat(float time)
	{
        // Takes seconds. For example, 75.456 gives 1 minute, 15 seconds and rest 45 (0.456 * 100
        // floored), printed "01:15.45". Minutes are not capped at 60.
        float calculatedTime = time;

		int minutes = Mathf.FloorToInt(calculatedTime / 60);
		calculatedTime -= minutes * 60;
		
		int seconds = Mathf.FloorToInt(calculatedTime);
		calculatedTime -= seconds;
		
		int rest = Mathf.FloorToInt(calculatedTime * 100);
		
		return TimeTextFormat(minutes, seconds, rest);
	}

    public static string TimeTextFormat2(double time)
    {
        // Same split as the long overload, but the input is already in seconds: 3661.9 prints "01h
        // 01m 01s".
        double calculatedTime = time;

        int hours = (int)(calculatedTime / 3600);
        calculatedTime -= hours * 3600;

        int minutes = (int)(calculatedTime / 60);
        calculatedTime -= minutes * 60;

        int seconds = (int)calculatedTime;

        return TimeTextFormat2(hours, minutes, seconds);
    }


    public static string TimeTextFormatLaps(long lap)
	{
        // Takes milliseconds, and hours fold into minutes. For example, 83456 gives 1 minute, 23
        // seconds and rest 456/10 = 45, printed "01:23.45"; 3600000 prints "60:00.00".
        double calculatedTime = (double)lap / 1000;

		int minutes = (int)((calculatedTime) / 60);
		calculatedTime -= minutes * 60;
		
		int seconds = Mathf.FloorToInt((float)calculatedTime);
		
		// Hundredths come straight from the integer milliseconds, not from the fractional part of
		// the double.
		int rest = (int)(lap % 1000 / 10);
		
		return string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, rest);
	}

    //5h 50m 00s
    public static string TimeTextFormat2(int hours, int minutes, int seconds)
    {
        return string.Format("{0:00}h {1:00}m {2:00}s", hours, minutes, seconds);
    }

    #endregion

    #region User

    public static string IQTextFormat(int iq)
	{
		return string.Format("IQ.{0}", iq);
	}

	public static string ExpTextFormat(long exp, long totalExp)
	{
		// The percentage is not rounded, so 1 of 3 prints a long run of 3s. With totalExp 0 the
		// double division gives an infinite or NaN rate instead of throwing.
		double rate = ((double)exp / totalExp) * 100;
		return string.Format("{0}%", rate);
	}

	public static string ExpTextFormat(long exp)
	{
		return string.Format("{0}", exp);
	}
	
	public static string RankTextFormat(int rank)
	{
	    // The localized text for key "50" becomes part of the format string itself, so it must not
	    // contain braces. A rank of 3 prints "3 " followed by that text.
	    string temp = LocalizationManager.instance.GetValue("50");
        return string.Format("{0} " + temp, rank);
	}

    public static string PlayCountTextFormat(int playCount)
    {
        // Same pattern as RankTextFormat, with key "23".
        string temp = LocalizationManager.instance.GetValue("23");
        return string.Format("{0} " + temp, playCount);
    }

    #endregion

    #region Tools

    public static string GetPlatform()
    {
        // Every branch assigns a non-empty name, so detection runs only on the first call and
        // later calls return the cached field.
        if (platform == string.Empty)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                platform = "IOS";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                platform = "Android";
            }
            else if (Application.platform == RuntimePlatform.OSXEditor)
            {
                // The OSX editor, player and web player all report the same OSXWebPlayer name.
                platform = "OSXWebPlayer";
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                platform = "OSXWebPlayer";
            }
            else if (Application.platform == RuntimePlatform.OSXWebPlayer)
            {
                platform = "OSXWebPlayer";
            }
            else if (Application.platform == RuntimePlatform.WindowsWebPlayer)
            {
                platform = "WindowsWebPlayer";
            }
            else
            {
                // Everything else, including the Windows editor and standalone player, falls into
                // UNKNOWN.
                platform = "UNKNOWN";
            }
        }

        return platform;
    }

    #endregion

	#region Popup
	
	public const string POPUP_RESPONSE_ACCEPT = "accepted";
	public const string POPUP_RESPONSE_CANCEL = "canceled";
	public const string POPUP_RESPONSE_CLOSE = "closed";
	
	#endregion
	
	#region UI
	
	public const int POPUP_UI_FIRST_LAYER = 0;
	public const float POPUP_Z_DEPTH_UNIT = -10;
	public const float ANIMATION_DEFAULT_SPEED = 1.0f;
	public const float TWEEN_DEFAULT_PERIOD = 2f;
	
	#endregion
}
