/*
 * Shows the player's profile popup. On activation, UpdateUI fills in the icon, IQ, name,
 * achievement progress, and each stage's best time and play count from the PopupParam, then tweens
 * the experience gage from the start of the current IQ level to the current experience. Update
 * refreshes the total play time every frame. The icon and name buttons open child popups whose
 * callbacks update the local player, labels and achievements, and an icon change is also sent to
 * the server. The exit button or a tap on the background closes it with a close response.
 */
using UnityEngine;
using System;
using System.Collections;

public class UserInfoPopupEntity : BasePopupEntity
{
    /// <summary>
    /// Seconds the experience gage tween takes when the popup opens.
    /// </summary>
    const float TWEEN_PERIORD = 1.0f;
    //UI components
    //profile contents
    UISprite spriteUserIcon;
    UILabel labelAchievemnt;
    UILabel labelUserIq;
    UILabel labelUserName;
    UILabel labelPlayTime;
    //user record contents
    UILabel labelClearCountAdvanced;
    UILabel labelRecordAdvanced;
    UILabel labelClearCountBeginner;
    UILabel labelRecordBeginner;
    UILabel labelClearCountExpert;
    UILabel labelRecordExpert;
    //exp gage contents
    Transform spriteGage;
    UILabel labelExp;

    protected override void Awake ()
    {
        base.Awake();
        // Binds labels, sprites and button handlers by child name once, before Activate can call
        // UpdateUI.
        LinkUI();
        MyLogger.Log("DEBUG", "PATH: " + Application.persistentDataPath);
    }

    protected override void Update ()
    {
        base.Update();
        labelPlayTime.text = Defines.TimeTextFormat2(GameSystemInfo.instance.GetTotalPlayedTime());
    }

    private void LinkUI()
    {
        //sprites
        spriteUserIcon = GetComponent<UISprite>("userIcon","spriteIcon");
        // The gage's transform is kept so SetGageSprite can scale its x to show progress.
        spriteGage = FindChild("exp","spriteGage").transform;
        //labels
        labelExp = GetComponent<UILabel>("exp","labelExp");
        labelAchievemnt = GetComponent<UILabel>("labelAchievemnt");
        labelUserIq = GetComponent<UILabel>("labelUserIq");
        labelUserName = GetComponent<UILabel>("labelUserName");
        labelPlayTime = GetComponent<UILabel>("userPlayTime","labelPlayTime");
        labelClearCountAdvanced = GetComponent<UILabel>("userRecord","labelClearCountAdvanced");
        labelRecordAdvanced = GetComponent<UILabel>("userRecord","labelRecordAdvanced");
        labelClearCountBeginner = GetComponent<UILabel>("userRecord","labelClearCountBeginner");
        labelRecordBeginner = GetComponent<UILabel>("userRecord","labelRecordBeginner");
        labelClearCountExpert = GetComponent<UILabel>("userRecord","labelClearCountExpert");
        labelRecordExpert = GetComponent<UILabel>("userRecord","labelRecordExpert");
        AddOnClickListener("btnChangeIcon", OnChangeIconClick);
        AddOnClickListener("btnChangeName", OnChangeNameClick);
        AddOnClickListener("btnExit", OnExitClick);
        // Tapping the background closes the popup the same way the exit button does.
        AddOnClickListener("spriteBackground", OnExitClick);
    }

    private void UpdateUI(PopupParam popupParam)
    {
        SimpleUserInfo info = popupParam.userInfo;
        // Both userInfo and gameInfo are read from the parameter directly, so the caller must pass
        // a PopupParam that carries them.
        GameInfo gameInfo = popupParam.gameInfo;

        // Update Exp UI
        StartCoroutine(SetExpUIAsync(info.GetExp(),gameInfo.GetLevelUpTotalExp(info.GetIQ()), TWEEN_PERIORD));
        // Update icon UI
        spriteUserIcon.spriteName = info.GetUserIconName();
        spriteUserIcon.MakePixelPerfect();
        // Update achievement UI
        labelAchievemnt.text = string.Empty;
        // Update user info UI
        labelUserIq.text = Defines.IQTextFormat(info.iq);
        labelUserName.text = info.name;
        SetAchievementStatusText();


        // Update User record UI
        StageInfo stageInfo;
        string suffix = " "+ LocalizationManager.instance.GetValue("23");
        //beginner
        stageInfo = gameInfo.GetStageInfo(Defines.GAME_LEVEL_BEGINNER);
        // The ClearCount labels get the best lap time, and the Record labels get the play count
        // with the localized suffix.
        labelClearCountBeginner.text = Defines.TimeTextFormat(stageInfo.best_lap_time);
        labelRecordBeginner.text = stageInfo.play_count + suffix;
        //advance
        stageInfo = gameInfo.GetStageInfo(Defines.GAME_LEVEL_ADVANCED);
        labelClearCountAdvanced.text = Defines.TimeTextFormat(stageInfo.best_lap_time);
        labelRecordAdvanced.text = stageInfo.play_count + suffix;
        //expert
        stageInfo = gameInfo.GetStageInfo(Defines.GAME_LEVEL_EXPERT);
        labelClearCountExpert.text = Defines.TimeTextFormat(stageInfo.best_lap_time);
        labelRecordExpert.text = stageInfo.play_count + suffix;
    }


    private void SetAchievementStatusText()
    {
        int completeCount = Me.instance.GetCompleteAchievementCount();       //complte achievement count
        float percentage = Me.instance.GetAchievementCompletePercentage();   //complete total rate(%)
        // The percentage is rounded up for display, so 38.1 shows as 39.
        int total = Me.instance.GetMaxAchievementCount();                    //total achievemnet count
        //ex) 39% (243/600)
        labelAchievemnt.text = Mathf.CeilToInt(percentage) + "%" + " (" + completeCount + "/" + total + ")";
    }
    
    public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default") {
        // Whatever animation name is passed, the popup opens with popupAppear and closes with
        // popupDisappear; the UI is filled only after the base activation.
        base.Activate(layerIndex, popupParameter, Callback, "popupAppear");
        UpdateUI(popupParameter);
    }

    public override void DeactivateWithCallback(string animationName = "default") {
        base.DeactivateWithCallback("popupDisappear");
    }
    #region SetExpUI
    /// <summary>
    /// Shows progress inside the current IQ level as a fraction from 0 to 1. Example: if the total
    /// for the previous level is 100 and for currentIQ is 300, then 150 experience gives 50 / 200 =
    /// 0.25, shown as 25% and an x scale of 0.25.
    /// </summary>
    private void SetGageSprite(long currentUserExp,int currentIQ) {
		long requiredExp = GameInfo.instance.GetLevelUpTotalExp(currentIQ)
			- GameInfo.instance.GetLevelUpTotalExp(currentIQ - 1);
		long requiredExpRemainder = currentUserExp - GameInfo.instance.GetLevelUpTotalExp(currentIQ - 1);
		float FoldValue = (float)((double)requiredExpRemainder / requiredExp);
		labelExp.text= string.Format("{0}%",(int)(FoldValue*100));
		spriteGage.localScale = new Vector3 (FoldValue, spriteGage.localScale.y, spriteGage.localScale.z);
	}
        
    /// <summary>
    /// IQAmount is derived from currentExp once, so the whole tween stays inside that level,
    /// running from the level's starting total up to currentExp. totalExp is used only in the label
    /// text.
    /// </summary>
    IEnumerator SetExpUIAsync (long currentExp, long totalExp, float period = Defines.TWEEN_DEFAULT_PERIOD) {
    
        int IQAmount = GameInfo.instance.GetIQ(currentExp);
        long from = GameInfo.instance.GetLevelUpTotalExp(IQAmount - 1);
        long to = currentExp;
        
        // Each step rescales the gage and then replaces the percent text that SetGageSprite wrote
        // with a "current / total Exp" label.
        Action<long, float> UpdateAction = (long updateExp, float updatedExpAmountFloat) => {
            //ui updating - gage sprite
            SetGageSprite(updateExp,IQAmount);
            //ui updating - text
            labelExp.text = updateExp.ToString() + " / " + totalExp.ToString() + " Exp";
        };
        
        // Waits until the StartTween coroutine, given the range, duration and step action,
        // completes.
        yield return StartCoroutine(StartTween(from, to, period, UpdateAction));
    }
    #endregion


    #region event handlers
    /// <summary>
    /// The callback acts only when the player's icon now differs from the one shown. It then plays
    /// the change animation, updates the sprite, completes the avatar achievement, refreshes the
    /// status text and sends the new icon index to the server.
    /// </summary>
    private void OnChangeIconClick(GameObject btn)
    {
        PopupController.PopupCallback callback = (string response, PopupParam popupParam) => {

            //actual data set to iconIndex (in login action)
            if(Me.instance.GetUserIconName() != spriteUserIcon.spriteName) {
                //icon update animation
                var animation = GetComponent<Animation>("userIcon");
                animation.Play("change");

                //ui updatig
                spriteUserIcon.spriteName = Me.instance.GetUserIconName();
                spriteUserIcon.MakePixelPerfect();

                //achievemnet #31
                Me.instance.SetCompeletedAchievement((int)AchievementName.AVATAR);

                //update achievement ui
                SetAchievementStatusText();

                //db updating
                PacketPackage.OnRecvCallback recvCallback = (string error, PacketPackage packetPackage) => {
                    if(error == PacketPackage.ErrorCode.OK) {
                    }
                };
                NetworkRequestController.instance.RequestChangeIcon(Me.instance.GetUserIconIndex(), recvCallback);
            }
        };

        // The child popup receives the current name along with GameInfo.
        PopupParam param = new PopupParam(GameInfo.instance, string.Empty);
        param.name = Me.instance.name;
        PopupController.instance.Open("popupIconChange",param,callback);
    }
    private void OnChangeNameClick(GameObject btn)
    {
        /* popup user name change */
        PopupController.PopupCallback callback = (string response, PopupParam popupParam) => {
            
            // Any response other than close is taken as a confirmed name: it is stored on the
            // player, shown with an animation, and completes the naming achievement.
            if(Defines.POPUP_RESPONSE_CLOSE != popupParam.condition) {
                //actual data set to name
                Me.instance.name = popupParam.name;

                //ui updating
                labelUserName.text = popupParam.name;

                //change animation
                var animation = GetComponent<Animation>("userName");
                animation.Play("change");

                //achievement #30
                Me.instance.SetCompeletedAchievement((int)AchievementName.WHO_ARE_YOU);
    
                //update achievement ui
                SetAchievementStatusText();
            }
        };

        PopupParam param = new PopupParam(GameInfo.instance, string.Empty);
        param.name = Me.instance.name;
        PopupController.instance.Open("popupNameChange",param,callback);
    }
    /// <summary>
    /// popupParameter is replaced with a close response carrying the displayed name before closing,
    /// so anything reading it after the close sees the close condition and that name.
    /// </summary>
    private void OnExitClick(GameObject btn)
    {
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        popupParameter.name = labelUserName.text;

		SoundController.instance.Play(SoundName.UI_CLOSE,true,null,false);
		PopupController.instance.Close(popupName);
    }
    #endregion
}
