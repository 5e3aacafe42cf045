/*
 * A single-acknowledge popup. The yes button, the exit button and a tap on the background all play
 * the apply sound and close the popup through the popup controller. It always opens with the
 * popupAppear animation, whatever animation name is passed in.
 */
using UnityEngine;

/// <summary>
///  수락 여부 팝업 entity
/// </summary>
public class AcceptPopupEntity : BasePopupEntity
{
	protected override void Awake()
	{
		base.Awake();

		AddOnClickListener("btnYes",OnAcceptButton);
		AddOnClickListener("btnExit",OnAcceptButton);
		AddOnClickListener("spriteBackground",OnAcceptButton);
		
		// Adds an AnimationEntity only when none is attached, so the object never carries two.
		if(gameObject.GetComponent<AnimationEntity>() == null) {
			gameObject.AddComponent<AnimationEntity>();
		}
	}

	public override void Activate(int layerIndex, PopupParam popupParam = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		base.Activate(layerIndex, popupParam, Callback, "popupAppear");
	}
	
	private void OnAcceptButton(GameObject go){
		SoundController.instance.Play(SoundName.UI_APPLY);
		PopupController.instance.Close(popupName);
	}
}
