/*
 * Lets the player pick a difficulty. Each activation refills every level's best lap time from
 * GameInfo. A beginner or advanced tap stores that level in popupParameter and closes the popup,
 * so the choice goes out with the close. The close button, the background and Android back return
 * POPUP_RESPONSE_CLOSE instead, while the expert button opens a web page and leaves the popup
 * open.
 */
using UnityEngine;

public class SelectDifficultyPopupEntity : BasePopupEntity
{
    private UILabel labelEasyLapTime;
    private UILabel labelNormalLapTime;
    private UILabel labelHardLapTime;

    protected override void Awake()
    {
        base.Awake();
        LinkUI();
    }

    private void LinkUI()
    {
        // 버튼이 모두 클로즈에 해당되서 적용함
        AddOnClickListener("btnExit", OnCloseClick);
        AddOnClickListener("spriteBackground", OnCloseClick);

        AddOnClickListener("btnBeginner", OnBeginnerClick);
        AddOnClickListener("btnAdvanced", OnAdvancedClick);
        AddOnClickListener("btnExpert", OnExpertClick);


        // Each best-time label is found under its own difficulty background.
        labelEasyLapTime = FindChild("backgroundBeginner", "labelBest").GetComponent<UILabel>();
        labelNormalLapTime = FindChild("backgroundAdvanced", "labelBest").GetComponent<UILabel>();
        labelHardLapTime = FindChild("backgroundExpert", "labelBest").GetComponent<UILabel>();
    }

    private void UpdateUI(PopupParam popupParameter)
    {
        // The parameter is not used; times are read fresh from GameInfo each time, so a record set
        // since the last showing appears.
        StageInfo stageInfo = GameInfo.instance.GetStageInfo(Defines.GAME_LEVEL_BEGINNER);
        labelEasyLapTime.text = Defines.TimeTextFormat(stageInfo.best_lap_time);

        stageInfo = GameInfo.instance.GetStageInfo(Defines.GAME_LEVEL_ADVANCED);
        labelNormalLapTime.text = Defines.TimeTextFormat(stageInfo.best_lap_time);

        stageInfo = GameInfo.instance.GetStageInfo(Defines.GAME_LEVEL_EXPERT);
        labelHardLapTime.text = Defines.TimeTextFormat(stageInfo.best_lap_time);
    }

    // 활성화 함수 오버라이딩
    public override void Activate(int layerIndex, PopupParam popupParameter = null,
        PopupController.PopupCallback Callback = null,
        string animationName = "default")
    {
        // 이상하게 여기를 동적으로 연결하면 버그가 생김, 따라서 하드코딩
        base.Activate(layerIndex, popupParameter, Callback, "popupAppear");

        UpdateUI(popupParameter);
    }

    // 외부에서 Close 해줄 경우 여기로 들어옴
    public override void DeactivateWithCallback(string animationName = "default")
    {
        // 이상하게 여기를 동적으로 연결하면 버그가 생김, 따라서 하드코딩
        base.DeactivateWithCallback("popupDisappear");
    }

    // 오른쪽 상단에 위치한 닫기 버튼 클릭시 호출되는 이벤트 콜백
    private void OnCloseClick(GameObject btn)
    {
        // The close response is set before Close, so it travels with the popup's result.
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        SoundController.instance.Play(SoundName.UI_CLOSE);
        PopupController.instance.Close(popupName);
    }

    private void OnBeginnerClick(GameObject btn)
    {
        // The chosen level is stored as the result before the popup closes.
        popupParameter = new PopupParam(Defines.GAME_LEVEL_BEGINNER);

        PopupController.instance.Close(popupName);
    }

    private void OnAdvancedClick(GameObject btn)
    {
        popupParameter = new PopupParam(Defines.GAME_LEVEL_ADVANCED);
        PopupController.instance.Close(popupName);
    }

    private void OnExpertClick(GameObject btn)
    {
        // Only opens a web page; it sets no result and does not close the popup.
        Application.OpenURL("https://links.example/expert");
    }

    public override void CloseByAndroidBack()
    {
        OnCloseClick(null);
    }
}
