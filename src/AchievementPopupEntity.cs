/*
 * Achievement list popup. On Awake it builds one hidden bar per achievement under the scroll grid.
 * On each Activate it splits bar positions into completed and remaining lists, fills every bar's
 * text and icon, and shows one tab. The first tab shown is the completed tab when something was
 * completed recently or everything is done. Tab clicks re-filter the same bars and replay the list
 * animation. DeactivateWithCallback empties both position lists, so the next Activate does not
 * append duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementPopupEntity : BasePopupEntity {
	private UILabel labelCompletedCount;
	private UISprite spriteAchievementStarGauge;
	public List<int> mCompletedAchievement;
	public List<int> mRemainingAchievement;
	public List<GameObject> mAchievementBar;

	private UIGrid mAchievementScrollGrid;
	private UIToggle remainingTab;
	private UIToggle completedTab;

	private Animation scrollAnimation;

	private Transform barParent;
	private Transform listTransform;
	private Transform msgAchievedAll;

	private int achievement_Size;

	/// <summary>
	/// Maps a bar position to an achievement id: position i shows achievement shownAchievements[i],
	/// so position 4 shows id 6. Every loop indexes this table with positions below
	/// achievement_Size, so it needs at least that many entries.
	/// </summary>
	internal static readonly int[] shownAchievements = new int[]{0,1,2,3,6,7,8,9,10,11,17,18,19,20,22,24,25,26,27,28,29,30,31,32,33,34,39,40,42,43,45,46,47,49};
	
	protected override void Awake(){
		base.Awake();
		LinkUI();
	}

	private void LinkUI()
	{
		MyLogger.Red ("OPENING ERR","----------------------AchievementPopupEntity-LINKUI------------------------");
		listTransform = GetComponent<Transform>("base","achievementList");
		barParent = GetComponent<Transform>("base","grid");

		remainingTab = GetComponent<UIToggle>("base","tab_Remaining");
		completedTab = GetComponent<UIToggle>("base","tab_Complete");

		mAchievementScrollGrid = GetComponent<UIGrid>("base","grid");

		msgAchievedAll = GetComponent<Transform>("achievementComplete");
		msgAchievedAll.gameObject.SetActive(false);

		scrollAnimation = listTransform.GetComponent<Animation>();

		// These lists hold bar positions, not achievement ids; shownAchievements maps a position to
		// its id.
		mCompletedAchievement = new List<int>();
		mRemainingAchievement = new List<int>();
		mAchievementBar = new List<GameObject>();

		// The same count sets how many bars exist and bounds every later loop over bars and over
		// shownAchievements.
		achievement_Size = Me.instance.GetMaxAchievementCount();

		for(int i=0;i< achievement_Size; i++){
			GameObject achievementBar = Creater.Create(Defines.ACHIEVEMENTBAR_PATH);
			achievementBar.transform.parent = barParent;
			achievementBar.transform.localScale = Vector3.one;
			// Bars start inactive; SelectAchievementScrollBar turns on only those of the chosen
			// tab.
			achievementBar.SetActive(false);
			mAchievementBar.Add(achievementBar);
		}

		labelCompletedCount = GetComponent<UILabel>("labelCompletedCount");
		spriteAchievementStarGauge = GetComponent<UISprite>("spriteIconAchievement");

		AddOnClickListener("btnExit", OnExitClick);
		AddOnClickListener("spriteBackground", OnExitClick);
		AddOnClickListener("tab","tab_Complete",OnCompletedClick);
		AddOnClickListener("tab","tab_Remaining",OnRemainingClick);
	}

	private void ResetAchievementBarInformation()
	{
		for(int i =0; i<achievement_Size; i++){
			SetAchievementBarInformation(i);
		}
	}

	private void SetAchievementBarInformation(int index)
	{
		int barNum = index;
		// From here on index holds the achievement id, while barNum still addresses the bar; for
		// example, bar 5 reads id 7.
		index = shownAchievements[index];
		
		Transform bar = mAchievementBar[barNum].transform;

		UILabel labelName = bar.Find("labelAchievementName").GetComponent<UILabel>();
		labelName.text = GameInfo.instance.GetAchievementName (index);

		UILabel labelDescription = bar.Find("labelDescription").GetComponent<UILabel>();
		labelDescription.text = GameInfo.instance.GetAchievementDescription(index);

		int iCurrentGoal = Me.instance.GetAchievementGoalCount (index);
		int iIGoalTarget = GameInfo.instance.GetAchievementGoalTarget (index);
		// Progress such as "  (3 / 10)" is appended only for multi-step goals that are not yet
		// completed. A target of 1, or a finished achievement, shows only the description.
		if (iIGoalTarget > 1 && !Me.instance.IsAchievementCompleted (index)) {
			labelDescription.text += "  (" + iCurrentGoal + " / " + iIGoalTarget + ")";
		}

		UISprite achievementIcon = bar.Find ("icon").Find("iconSize").Find ("spriteIcon").GetComponent<UISprite> ();
		// A completed achievement shows its own icon at 0.7 alpha; otherwise the generic locked
		// sprite is shown dimmed to 0.2.
		if (Me.instance.IsAchievementCompleted (index)) {
			achievementIcon.spriteName = GameInfo.instance.GetAchievementIconName (index);
			achievementIcon.MakePixelPerfect ();
			achievementIcon.alpha = 0.7f;
		}
		else {
			achievementIcon.spriteName = "iconLocked";
			achievementIcon.MakePixelPerfect ();
			achievementIcon.alpha = 0.2f;
		}
	}

	private void SelectAchievementScrollBar(List<int> barInfo)
	{
		// Every bar is hidden first so bars from the other tab disappear, then only the positions
		// in barInfo are shown.
		for (int i=0; i < achievement_Size; i++) {
			     mAchievementBar[i].SetActive(false);
		}

		for(int i =0; i < barInfo.Count; i++){
			mAchievementBar[barInfo[i]].SetActive (true);
			Transform bar = mAchievementBar[barInfo[i]].transform;
			// clear new mark
			Transform newMark =bar.Find("new").GetComponent<Transform>();
			newMark.gameObject.SetActive(false);

			int index = barInfo[i];

            // Recently completed bars are named "0" plus their position, and the others position
            // plus 10. For example, recent bar 5 becomes "05" and ordinary bar 5 becomes "15".
            // Under name ordering, every recent bar therefore sorts before all the two-digit
            // ordinary names.
            if (Me.instance.IsAchievementCompletedRecently(shownAchievements[index]))
			{
				bar.gameObject.name = "0"+ barInfo[i];
				newMark.gameObject.SetActive(true);
			}
			else
			{
				int number = barInfo[i]+10;
				bar.gameObject.name = ""+ number;
			}
		}
		// Reposition runs after all active states and names are set, so the layout reflects them.
		mAchievementScrollGrid.Reposition ();
	}

	private void UpdateUI(PopupParam popupParam)
	{
		listTransform.GetComponent<UIScrollView>().ResetPosition();
		List<int> finishedIndices = new List<int> ();

		// The lists receive positions, not ids, and are appended to. They rely on Clear having
		// emptied them when the popup last closed.
		for(int i = 0; i <achievement_Size; i ++){
			int index = shownAchievements[i];
			if(Me.instance.IsAchievementCompleted (index)){
				mCompletedAchievement.Add(i);
			}else{
				mRemainingAchievement.Add(i);
			}
		}
		ResetAchievementBarInformation ();

		// CheckCompletedAchievement is called only after SelectAchievementScrollBar has read the
		// recently-completed flags that decide the new marks.
		if (Me.instance.IsAnyAchievementRecentlyCompleted () || Me.instance.GetCompleteAchievementCount () == achievement_Size) {
			completedTab.value = true;
			SelectAchievementScrollBar (mCompletedAchievement);
			Me.instance.CheckCompletedAchievement ();
		} 
		else 
		{
			remainingTab.value = true;
			SelectAchievementScrollBar (mRemainingAchievement);
		}

		SetCompletePercentage();
	}

	public override void Activate(int layerIndex, PopupParam popupParam = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		base.Activate(layerIndex, popupParam, Callback, "popupAppear");
		UpdateUI(popupParam);
	}

	private void SetCompletePercentage(){
		int completedCount = Me.instance.GetCompleteAchievementCount();
		labelCompletedCount.text = completedCount +" / "+ achievement_Size;
		float completedPercentage = Me.instance.GetAchievementCompletePercentage();
		// The 0–100 percentage is divided by 100 for the sprite fill, so 40 gives 0.4.
		spriteAchievementStarGauge.fillAmount = completedPercentage / 100.0f;
	}
	
	public override void DeactivateWithCallback(string animationName = "default")
	{
		base.DeactivateWithCallback("popupDisappear");
		// Emptying the lists here lets the next UpdateUI rebuild them from scratch.
		Clear();
	}

	private void OnExitClick(GameObject btn)
	{
		SoundController.instance.Play(SoundName.UI_CLOSE);
		PopupController.instance.Close(popupName);
	}
	
	private void OnCompletedClick(GameObject btn){
		ChangeTabs (mCompletedAchievement);
		msgAchievedAll.gameObject.SetActive(false);
	}
	
	private void OnRemainingClick(GameObject btn){
		ChangeTabs (mRemainingAchievement);
		// The all-achieved message appears on the remaining tab only once the completed count
		// reaches the maximum; the completed tab hides it again.
		if(Me.instance.GetCompleteAchievementCount() >= Me.instance.GetMaxAchievementCount()){
			msgAchievedAll.gameObject.SetActive(true);
		}
	}

	private void ChangeTabs(List<int>tabInfo){
		listTransform.GetComponent<UIScrollView>().ResetPosition();
		SelectAchievementScrollBar (tabInfo);
		// Rewind before Play restarts the appear animation from the beginning, even if it is
		// mid-play.
		scrollAnimation.Rewind ();
		scrollAnimation.Play("achievementListAppear");
	}

	public void Clear(){
		mCompletedAchievement.Clear ();
		mRemainingAchievement.Clear ();
	}
}
