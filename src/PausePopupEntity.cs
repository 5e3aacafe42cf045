/*
 * Runs the in-game pause menu. Activate fills the difficulty, current-time and best-lap labels
 * from the popup parameter. It also marks the TIME_STOPPER achievement and saves. Resume and Retry
 * each store a PopupParam condition before calling Close, and DeactivateWithCallback reads that
 * condition to pick between the restart and plain closing animations. Menu instead starts a
 * loading transition to the title scene, and the sound and music toggles flip stored settings and
 * save them at once.
 */
using UnityEngine;

public class PausePopupEntity : BasePopupEntity
{
    UILabel labelDifficulty;
    UILabel labelTime;
    UILabel labelBest;
    AnimationEntity animation;

    protected override void Awake()
    {
        base.Awake();
        LinkUI();
    }

    private void LinkUI()
    {
        labelDifficulty = GetComponent<UILabel>("labelDifficulty");
        labelTime = GetComponent<UILabel>("labelTime");
        labelBest = GetComponent<UILabel>("labelBest");

        animation = GetComponent<AnimationEntity>();

        // The toggles take their start state from saved settings once, at Awake.
        UIToggle soundToggle = GetComponent<UIToggle>("btnSound");
        soundToggle.value = GameSystemInfo.instance.IsSoundEnabled();

        UIToggle musicToggle = GetComponent<UIToggle>("btnMusic");
        musicToggle.value = GameSystemInfo.instance.IsMusicEnabled();

        AddOnClickListener("btnMenu", OnMenuClick);
        AddOnClickListener("btnResume", OnResumeClick);
        AddOnClickListener("btnRetry", OnRetryClick);

        AddOnClickListener("btnSound", OnSoundClick);
        AddOnClickListener("btnMusic", OnMusicClick);

        // Tapping outside the panel acts the same as Resume.
        AddOnClickListener("spriteBackground", OnResumeClick);
    }

    private void UpdateUI(PopupParam popupParam)
    {
        string difficultyText = LocalizationManager.instance.GetValue("21");
        // Needs a non-null parameter carrying stageInfo. Activate's default of null would throw
        // here.
        labelDifficulty.text = difficultyText + " (" + Defines.DifficultyTextFormat(popupParam.stageInfo.stage_id) + ")";
        labelTime.text = Defines.TimeTextFormat(popupParam.currentTime);
        labelBest.text = Defines.BestLapTimeTextFormat(popupParam.stageInfo.best_lap_time);
    }

    public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default")
    {
        base.Activate(layerIndex, popupParameter, Callback, "pauseAppear");
        UpdateUI(popupParameter);
        // Opening the pause menu at all sets this achievement, and the save that follows stores
        // it.
        Me.instance.SetCompeletedAchievement((int)AchievementName.TIME_STOPPER, true);
        DataSaver.instance.SaveUserData();
    }

    public override void DeactivateWithCallback(string animationName = "default")
    {
        // OnRetryClick sets GAME_REPLAY just before Close, so a retry plays "pauseRestart" and
        // every other close plays "pauseDisappear".
        if (popupParameter.condition == Defines.GAME_REPLAY)
        {
            base.DeactivateWithCallback("pauseRestart");
        }
        else
        {
            base.DeactivateWithCallback("pauseDisappear");
        }
    }

    void OnMenuClick(GameObject btn)
    {
        CommonLoadingController.instance.StartLoadingAnimation(eGAME_SCENE.Title_Ad, false, null);
    }

    void OnResumeClick(GameObject btn)
    {
        // While the restart animation runs, Resume, the background tap and the back key do
        // nothing. This keeps them from overwriting the GAME_REPLAY condition mid-close.
        if (animation.IsPlaying("pauseRestart"))
        {
            return;
        }

        // The condition has to be set before Close so that DeactivateWithCallback picks the plain
        // closing animation.
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        GameController.instance.SetBlockVisibility(true);
        SoundController.instance.Play(SoundName.UI_APPLY, true, null, false);
        PopupController.instance.Close(popupName);
    }

    void OnRetryClick(GameObject btn)
    {
        GameController.instance.SetBlockVisibility(true);
        SoundController.instance.Play(SoundName.UI_APPLY, true, null, false);

        popupParameter = new PopupParam(Defines.GAME_REPLAY);
        PopupController.instance.Close(popupName);
    }

    void OnSoundClick(GameObject btn)
    {
        // Inverts the stored flag instead of reading the toggle, then persists it right away.
        GameSystemInfo.instance.SetSoundEnable(!GameSystemInfo.instance.IsSoundEnabled());
        GameSystemInfo.instance.Save();
    }

    public override void CloseByAndroidBack()
    {
        // The Android back key behaves exactly like Resume, including the guard during
        // "pauseRestart".
        OnResumeClick(null);
    }

    void OnMusicClick(GameObject btn)
    {
        GameSystemInfo.instance.SetMusicEnable(!GameSystemInfo.instance.IsMusicEnabled());
        GameSystemInfo.instance.Save();
    }
}
