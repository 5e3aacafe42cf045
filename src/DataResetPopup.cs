/*
 * Confirmation popup for wiping progress. Awake wires No, Exit and a background tap to cancel, and
 * Yes to reset. Yes sends a rank-reset request to the server, resets local user data, marks the
 * popup accepted, plays a sound and closes. Appear and disappear always use the popup animations,
 * whatever name the caller passes.
 */
using UnityEngine;

public class DataResetPopup : BasePopupEntity {
	static PacketPackage.OnRecvCallback nb;

	protected override void  Awake () {
		base.Awake ();
		AddOnClickListener("btnNo", OnCancelButton);
		AddOnClickListener("btnYes", OnResetButton);
		AddOnClickListener("btnExit", OnCancelButton);
		AddOnClickListener("spriteBackground", OnCancelButton);

		// Add AnimationEntity for Appear Animation and Disappear Animation
		if(gameObject.GetComponent<AnimationEntity>() == null) {
			// Only added when missing, so a prefab that already carries an AnimationEntity keeps
			// its own.
			gameObject.AddComponent<AnimationEntity>();
		}
	}

	public override void Activate(int layerIndex, PopupParam popupParam=null, 
	                              PopupController.PopupCallback Callback=null, 
	                              string animationName = "default") {
		// The animationName argument is ignored; "popupAppear" is always passed on.
		base.Activate(layerIndex, popupParam, Callback, "popupAppear");
	}

	void OnResetButton(GameObject go) {
		///////////////////////////////
		// Reset Server Data
		PacketPackage.OnRecvCallback cb 
			= (string error, PacketPackage packetPackage) => {
			if(error == PacketPackage.ErrorCode.OK) {
				RankResetRecvPacket pk = packetPackage.recvPacket as RankResetRecvPacket;
			}
			// Logs the error code on every reply, success or not.
			MyLogger.Yellow("RankResetSendPacket", error);
		};
		// The local reset below runs right after this call, whether or not the server reset
		// succeeds.
		NetworkRequestController.instance.RequestRankReset(cb);
		///////////////////////////////

		///////////////////////////
		DataSaver.instance.ResetUserData();		
		// Only this path sets response to accepted; cancel closes without touching it.
		response = Defines.POPUP_RESPONSE_ACCEPT;

		SoundController.instance.Play(SoundName.UI_APPLY, true);
		PopupController.instance.Close(popupName);
		///////////////////////////
	}

	void OnCancelButton(GameObject go) {
		SoundController.instance.Play(SoundName.UI_APPLY, true);
		PopupController.instance.Close(popupName);
	}

	public override void DeactivateWithCallback(string animationName = "default") {
		// Always plays "popupDisappear", whatever name is passed.
		base.DeactivateWithCallback("popupDisappear");
	}
}
