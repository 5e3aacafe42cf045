/*
 * Plays the end-of-run effect and closes the popup when it finishes. While it plays, a new-record
 * mark shows if the run time beats the stored best lap. The effect camera is switched on for the
 * duration.
 */
using UnityEngine;

public class ResultEffectPopupEntity : BasePopupEntity
{
    AnimationEntity animationFinish;
    Transform newRecordMark;

    protected override void Awake()
    {
        base.Awake();
        LinkUI();
    }

    private void LinkUI()
    {
        animationFinish = GetComponent<AnimationEntity>("resultEffect");
        animationFinish.SetAnimationEntity();

        newRecordMark = GetComponent<Transform>("newRecord");
    }

    public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default")
    {
        base.Activate(layerIndex, popupParameter, Callback, "default");
        AnimationEntity.OnAnimationFinishDelegate onAnimationFinishCallback = delegate(AnimationEntity animationEntity) {
            PopupController.instance.Close(popupName);
        };
        animationFinish.Play("resultEffect", onAnimationFinishCallback, true);

        // The mark is hidden first, because the popup object is reused between runs.
        newRecordMark.gameObject.SetActive(false);

        float time = popupParameter.currentTime;
        float bestTime = popupParameter.stageInfo.best_lap_time;
        // A best time of 0 counts as no record yet, so the mark shows. Otherwise it needs a
        // strictly lower time, for example 41.2 against 43.0.
        if (time < bestTime || bestTime == 0f)
        {
            newRecordMark.gameObject.SetActive(true);
        }

        BaseController.instance.SetEffectCameraStatus(true);
    }

    public override void DeactivateWithCallback(string animationName = "default")
    {
        base.DeactivateWithCallback("default");
    }

    /// <summary>
    /// Left empty so the back key can't cut the effect short. Only the animation's finish callback
    /// closes the popup.
    /// </summary>
    public override void CloseByAndroidBack()
    {
    }
}
