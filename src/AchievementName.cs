/*
 * Identifies each achievement and reward icon by a fixed integer. Values 0 to 49 are achievements,
 * and ACHIEVEMENT_ONLY_SIZE (50) gives their count. The three reward icons continue from 50, so
 * SIZE (53) counts achievements plus icons.
 */
using UnityEngine;

public enum AchievementName {
	START_BRAIN_EXERCISE  = 0,
	PIECE_OF_CAKE		  = 1,
	PUMP_IT_UP			  = 2,
	BRAIN_STORMING		  = 3,
	TOO_MANY			  = 4,
	IM_PRO				  = 5,
	AVERAGE				  = 6,
	FASTER				  = 7,
	FAST_N_FURIOUS		  = 8,
	BUZZER_BEATER		  = 9,
	INJURY_TIME			  = 10,
	GOODBYE_HOMERUN		  = 11,
	PROFESSIONAL		  = 12,
	BRAINY				  = 13,
	INCREDIBLE			  = 14,
	SEVEN_POKER			  = 15,
	STRAIGHT			  = 16,
	FROZEN				  = 17,
	BRAVE				  = 18,
	TANGLED				  = 19,
	DARK_KNIGHT			  = 20,
	RAINBOW				  = 21,
	USELESS				  = 22,
	DONT_SHELL_THE_PEAS   = 23,
	TIME_STOPPER		  = 24,
	TIME_TRAVLER          = 25,
	GEARS				  = 26,
	MY_PLACE			  = 27,
	RULES				  = 28,
	PRIVACY				  = 29,
	WHO_ARE_YOU			  = 30,
	AVATAR				  = 31,
	EVERYPLAY			  = 32,
	OLYMPIC_RECORD		  = 33,
	OOPS				  = 34,
	PLANT				  = 35,
	GROW				  = 36,
	BLOOM				  = 37,
	DONT_ACTIVATE_BUTTON  = 38,
	NOISY				  = 39,
	WEB					  = 40,
	FRIENDS				  = 41,
	FAN					  = 42,
	PARTNER				  = 43,
	MOLA_MOLA			  = 44,
	GETTING_SMARTER		  = 45,
	HUMAN_BEING			  = 46,
	SUPERB				  = 47,
	GLADOS				  = 48,
	MASTER				  = 49,
	/// <summary>
	/// Shares the value 50 with BRONZE_REWARD_ICON, so a loop from 0 below this bound stops just
	/// before the first reward icon.
	/// </summary>
	ACHIEVEMENT_ONLY_SIZE = 50,
	BRONZE_REWARD_ICON	  = 50,
	SILVER_REWARD_ICON	  = 51,
	GOLDEN_REWARD_ICON	  = 52,
	SIZE				  = 53,
	/// <summary>
	/// Sits one past SIZE, so a loop bounded by SIZE never reaches it.
	/// </summary>
	DEFAULT_ICON		  = 54,
	ADDITIONAL_SIZE		  = 60,
}
