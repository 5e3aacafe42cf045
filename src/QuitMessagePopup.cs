/*
 * Confirmation popup for leaving the app. No, Exit and a background tap play a sound and close the
 * popup; Yes quits at once. As in the other popups, appear and disappear always use the
 * "popupAppear" and "popupDisappear" animations, whatever the caller passes.
 */
using UnityEngine;

public class QuitMessagePopup : BasePopupEntity {
	protected override void  Awake () {
		base.Awake ();
		AddOnClickListener("btnNo", OnCancelButton);
		AddOnClickListener("btnYes", OnQuitButton);
		AddOnClickListener("btnExit", OnCancelButton);
		AddOnClickListener("spriteBackground", OnCancelButton);

		// Add AnimationEntity for Appear Animation and Disappear Animation
		if(gameObject.GetComponent<AnimationEntity>() == null) {
			gameObject.AddComponent<AnimationEntity>();
		}
	}
	
	public override void Activate(int layerIndex, PopupParam popupParam=null, 
	                              PopupController.PopupCallback Callback=null, 
	                              string animationName = "default") {
		// Ignores the passed animation name.
		base.Activate(layerIndex, popupParam, Callback, "popupAppear");
	}

	void OnQuitButton(GameObject go) {
		// Application.Quit is ignored in the Unity editor. No sound plays on this path, unlike
		// cancel.
		Application.Quit();
	}

	void OnCancelButton(GameObject go) {
		SoundController.instance.Play(SoundName.UI_APPLY, true);
		PopupController.instance.Close(popupName);
	}

	public override void DeactivateWithCallback(string animationName = "default") {
		base.DeactivateWithCallback("popupDisappear");
	}
}
