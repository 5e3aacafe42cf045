/*
 * Shows a countdown popup that plays its "startCount" animation when activated and closes itself
 * through PopupController once that animation finishes.
 */
using UnityEngine;

public class StartGamePopupEntity : BasePopupEntity {

	private AnimationEntity animationStart;

	protected override void Awake() {
		
		base.Awake();
		animationStart = this.GetComponent<AnimationEntity>("ani");
        animationStart.SetAnimationEntity();
	}


	public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default") {
		// The "default" animation is used whatever name the caller passes.
		base.Activate(layerIndex, popupParameter, Callback, "default");

        animationStart.Play("startCount", new AnimationEntity.OnAnimationFinishDelegate(OnAnimationComplete), true);
	}

    public override void DeactivateWithCallback(string animationName = "default") {
        base.DeactivateWithCallback("default");
    }


    private void OnAnimationComplete(AnimationEntity animation) {
        PopupController.instance.Close(popupName);
    }

    /// <summary>
    /// Left empty so the Android back key cannot close the popup during the count.
    /// </summary>
    public override void CloseByAndroidBack() {
        
    }
}
