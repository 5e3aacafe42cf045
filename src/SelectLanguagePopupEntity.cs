/*
 * Lets the player pick Korean, Japanese or English. Awake caches each button's plain caption. Each
 * activation resets all captions and wraps the one matching the current locale in a color tag. A
 * selection closes the popup with POPUP_RESPONSE_CLOSE, the language's display name in language,
 * and its locale code in condition. Android back returns the current locale instead.
 */
using System;
using UnityEngine;

public class SelectLanguagePopupEntity : BasePopupEntity
{
    /// <summary>
    /// Plain captions read once in LinkUI. SetLanguageUI restores them before highlighting, so an
    /// earlier highlight doesn't stay on another button or nest its tags.
    /// </summary>
    private string koreanStr;
    private string japaneseStr;
    private string englishStr;

    protected override void Awake()
    {
        base.Awake();
        LinkUI();
    }

    private void LinkUI()
    {
        // Adds an AnimationEntity to the popup's own object during linking.
        gameObject.AddComponent<AnimationEntity>();

        koreanStr = GetComponent<UILabel>("btnKorean", "label").text;
        japaneseStr = GetComponent<UILabel>("btnJapanese", "label").text;
        englishStr = GetComponent<UILabel>("btnEnglish", "label").text;

        AddOnClickListener("btnEnglish", OnSelectEnglish);
        AddOnClickListener("btnJapanese", OnSelectJapanese);
        AddOnClickListener("btnKorean", OnSelectKorean);
    }

    public override void Activate(int layerIndex, PopupParam popupParam = null,
        PopupController.PopupCallback Callback = null,
        string animationName = "default")
    {
        base.Activate(layerIndex, popupParam, Callback, "languageSelectAppear");
        SetLanguageUI(GameSystemInfo.instance.GetLocale());
    }

    public override void DeactivateWithCallback(string animationName = "default")
    {
        base.DeactivateWithCallback("languageSelectDisappear");
        Clear();
    }

    private void SetLanguageUI(string locale)
    {
        // All three captions are reset first; a locale that matches none of the three leaves every
        // button plain.
        GetComponent<UILabel>("btnKorean", "label").text = koreanStr;
        GetComponent<UILabel>("btnJapanese", "label").text = japaneseStr;
        GetComponent<UILabel>("btnEnglish", "label").text = englishStr;

        if (locale.CompareTo(Defines.KOREAN) == 0)
            GetComponent<UILabel>("btnKorean", "label").text = "[41b6ff]" + koreanStr + "[-]";
        else if (locale.CompareTo(Defines.JAPANESE) == 0)
            GetComponent<UILabel>("btnJapanese", "label").text = "[41b6ff]" + japaneseStr + "[-]";
        else if (locale.CompareTo(Defines.ENGLISH) == 0)
            GetComponent<UILabel>("btnEnglish", "label").text = "[41b6ff]" + englishStr + "[-]";
    }

    private void OnSelectKorean(GameObject btn)
    {
        // Each language handler builds a fresh parameter, so nothing from an earlier selection
        // remains.
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        popupParameter.language = "한국어";
        popupParameter.condition = Defines.KOREAN;
        PopupController.instance.Close(popupName);
    }

    private void OnSelectJapanese(GameObject btn)
    {
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        popupParameter.language = "日本語";
        popupParameter.condition = Defines.JAPANESE;
        PopupController.instance.Close(popupName);
    }

    private void OnSelectEnglish(GameObject btn)
    {
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        popupParameter.language = "English";
        popupParameter.condition = Defines.ENGLISH;
        PopupController.instance.Close(popupName);
    }

    public override void CloseByAndroidBack()
    {
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        // Reports the current locale back, so the caller receives the language already in use.
        popupParameter.condition = GameSystemInfo.instance.GetLocale();
        PopupController.instance.Close(popupName);
    }

    /// <summary>
    /// Called after each deactivation; it has no body.
    /// </summary>
    public void Clear()
    {
    }
}
