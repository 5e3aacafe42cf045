using UnityEngine;

public class ReviewPopupEntity : BasePopupEntity
{
    protected override void Awake()
    {
        base.Awake();
        LinkUI();
    }

    private void LinkUI()
    {
        // 버튼이 모두 클로즈에 해당되서 적용함
        AddOnClickListener("btnExit", OnExitClick);
        // Exit, later and the background all close without setting response, so the result popup
        // records them as declined.
        AddOnClickListener("btnLater", OnExitClick);
        AddOnClickListener("spriteBackground", OnExitClick);

        AddOnClickListener("btnSure", OnReviewClick);
    }

    public override void Activate(int layerIndex, PopupParam popupParameter = null,
        PopupController.PopupCallback Callback = null,
        string animationName = "default")
    {
        // 이상하게 여기를 동적으로 연결하면 버그가 생김, 따라서 하드코딩
        base.Activate(layerIndex, popupParameter, Callback, "reviewPopupAppear");
    }

    // 외부에서 Close 해줄 경우 여기로 들어옴
    public override void DeactivateWithCallback(string animationName = "default")
    {
        // 이상하게 여기를 동적으로 연결하면 버그가 생김, 따라서 하드코딩
        base.DeactivateWithCallback("popupDisappear");
    }

    // 오른쪽 상단에 위치한 닫기 버튼 클릭시 호출되는 이벤트 콜백
    private void OnExitClick(GameObject btn)
    {
        MyLogger.Log("DEBUG", gameObject.name + " OnExit click");

        SoundController.instance.Play(SoundName.UI_CLOSE);
        PopupController.instance.Close(popupName);
    }

    private void OnReviewClick(GameObject btn)
    {
        MyLogger.Log("DEBUG", gameObject.name + " OnApplyIcon click");

        Application.OpenURL("https://links.example/review");
        // Only this button sets "accepted", which the result popup stores as reviewed. It also
        // grants achievement 43.
        response = Defines.POPUP_RESPONSE_ACCEPT;
        Me.instance.SetCompeletedAchievement((int)AchievementName.PARTNER);
        PopupController.instance.Close(popupName);
    }

    public override void CloseByAndroidBack()
    {
        OnExitClick(null);
    }
}
