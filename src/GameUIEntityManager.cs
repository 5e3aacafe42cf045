/*
 * A shared game-board UI manager. Initialize links buttons and labels by name, then fills the
 * labels from the player's last played stage. The buttons open named popups through
 * PopupController, and each popup callback refreshes the "new achievement" marker. ShowResultUI
 * chains an effect popup into the result popup, whose callback refreshes the labels and restarts
 * the stage. Restart replays the last stage and reopens the start panel.
 */
using UnityEngine;

public class GameUIEntityManager : UIEntityManager {
	#region singleton instance
	private static GameUIEntityManager _instance = new GameUIEntityManager();
	private GameUIEntityManager() {

	}
	public static GameUIEntityManager instance {
		get {return _instance;}
	}
	#endregion
	#region MemberVariable
	private UILabel labelTime;
	private UILabel labelDifficulty;
	private UILabel labelBest;
	private UILabel labelIQ;
	private UILabel labelUser;

	private UILabel labelSetDragTime;
	private UILabel labelSetDragCollider;

	private UISprite userSpriteIcon;
	private Transform newAchievementIcon;

	private static PopupController.PopupCallback mw;
	#endregion
	#region function to link functions
	/// <summary>
	/// Looks up children by parent and child name. It must run before UpdateUI, SetTimerTextUI or
	/// UpdateAchievementStatus, because those dereference the fields it fills.
	/// </summary>
	private void LinkUI() {
		AddOnClickListener("btnPause", new UIEventListener.VoidDelegate(OnPauseBtnClick));
		AddOnClickListener("btnHelp", new UIEventListener.VoidDelegate(OnHelpBtnClick));

		newAchievementIcon = GetComponent<Transform> ("btnAchievement", "new");
		AddOnClickListener ("btnAchievement", new UIEventListener.VoidDelegate(OnAchievementBtnClick));

		labelTime = GetComponent<UILabel>("UI Game Info Panel", "labelTime");
		labelDifficulty = GetComponent<UILabel>("UI Game Info Panel", "labelDifficulty");
		labelBest = GetComponent<UILabel> ("UI Game Info Panel", "labelBest");
		labelIQ = GetComponent<UILabel> ("UI Game Info Panel", "labelIq");
		labelUser = GetComponent<UILabel> ("UI Game Info Panel", "labelUser");
		userSpriteIcon = GetComponent<UISprite> ("UI Game Info Panel", "sprite");
		userSpriteIcon.spriteName = Me.instance.GetUserIconName(-1);
		userSpriteIcon.MakePixelPerfect ();

	}
	#endregion
	#region For display at BoardPanel
	// Update All non-logical text
	public void UpdateUI() {
		string stageID = Me.instance.lastPlayedStageId;
		StageInfo infoITried = GameInfo.instance.GetStageInfo (stageID);
				
		labelDifficulty.text = Defines.DifficultyTextFormat (stageID);
		labelBest.text = Defines.TimeTextFormat (infoITried.best_lap_time);
		labelIQ.text = Defines.IQTextFormat (Me.instance.GetIQ());
		labelUser.text = Defines.NameTextFormat (Me.instance.name);
		UpdateAchievementStatus ();
		DataSaver.instance.SaveUserData();
	}
	#endregion
	#region public method
	/// <summary>
	/// The order matters: the controller is set, the UI is linked, and only then are the labels
	/// filled.
	/// </summary>
	public void Initialize(BaseController controller, string stage_id) {
		SetController(controller);
		LinkUI();
		UpdateUI();
	}
	public override void Clear ()
	{
		base.Clear ();
	}
	#endregion
	#region Logical Function at BoardPanel
	// Update Timer Text every call in GameController
	public void SetTimerTextUI(float time) {
		labelTime.text = Defines.TimeTextFormat (time);
	}
	/// <summary>
	/// Resets the timer text to zero, then opens "Start Panel" with a callback that does nothing.
	/// </summary>
	public void PlayStartAnimation() {
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
		};
		instance.SetTimerTextUI(0.0F);

		PopupController.instance.Open("Start Panel", null, callback);
	}
	/// <summary>
	/// Replays the last played stage through GameController, replays the start panel and marks the
	/// RESTART achievement.
	/// </summary>
	public void Restart ()
	{
		GameController.instance.Replay (Me.instance.lastPlayedStageId);
		PlayStartAnimation ();

		Me.instance.SetCompeletedAchievement (Defines.AchievementCode.RESTART, true);
	}
	// actual animation play should delegate to Popup Panel.
	#endregion
	#region PopUp Panel
	public void OnPauseBtnClick(GameObject btn) {
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			if(popupParam.condition == Defines.GAME_REPLAY) {
				Restart();
			} 

			UpdateAchievementStatus();
		};
		GameController.instance.SetBlockVisibility (false);

		Me.instance.SetCompeletedAchievement (Defines.AchievementCode.THINKING, true);

		PopupParam input = new PopupParam ();
		input.currentTime = GameInfo.instance.stagePlayedTime;
		input.stageInfo = GameInfo.instance.GetStageInfo (Me.instance.lastPlayedStageId);

		PopupController.instance.Open ("Pause Panel", input, callback);
	}
	/// <summary>
	/// Both popups receive the same parameter object. The result popup opens only from the effect
	/// panel's callback, and closing it refreshes the labels and restarts the stage.
	/// </summary>
	public void ShowResultUI() {
		PopupParam popupInputParam = new PopupParam ();
		popupInputParam.currentTime = GameInfo.instance.stagePlayedTime;
		popupInputParam.stageInfo = GameInfo.instance.GetStageInfo (Me.instance.lastPlayedStageId);
		popupInputParam.userInfo = Me.instance;
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			PopupController.PopupCallback resultCallback = delegate(string r, PopupParam p) {
				UpdateUI ();
				Restart();
			};

			PopupController.instance.Open("Result UI", popupInputParam, resultCallback);
		};
		PopupController.instance.Open("Result Effect Panel", popupInputParam, callback);
	}
	// AchievementStatusUpdate
	private void OnAchievementBtnClick(GameObject btn) {
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			UpdateAchievementStatus();
		};
		PopupController.instance.Open ("Achievement Panel", null, callback);
	}
	private void OnHelpBtnClick(GameObject btn) {
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			UpdateAchievementStatus();
		};
		PopupController.instance.Open ("Help Panel", null, callback);
	}
	#endregion

	public void UpdateAchievementStatus() {
		// Shows the marker while any achievement is recently completed and hides it otherwise.
		newAchievementIcon.gameObject.SetActive (Me.instance.IsAnyAchievementRecentlyCompleted ());
	}
}
