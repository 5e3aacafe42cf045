/*
 * Rename popup. Activate shows the name passed in the parameter and saves user data. Apply, by
 * button or the Return key, strips spaces and newlines and sends a change-name request. Only on an
 * OK response does it store the name, save an Init snapshot of the player and stage list, and
 * close. Cancel closes with a close response.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeNamePopupEntity : BasePopupEntity
{
	private UILabel labelName;
	
	protected override void Awake()
	{
		base.Awake();
		
		LinkUI();
	}

	private void LinkUI()
	{
		labelName = GetComponent<UILabel>("nameField", "labelName");
		
		AddOnClickListener("btnApply", OnApplyClick);
		AddOnClickListener("btnCancel", OnExitClick);
		AddOnClickListener("spriteBackgroundNameChange", OnExitClick);
	}
	
	private void UpdateUI(PopupParam popupParam)
	{
		labelName.text = popupParam.name;
	}
	
	public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		base.Activate(layerIndex, popupParameter, Callback, "languageSelectAppear");
		UpdateUI(popupParameter);
		DataSaver.instance.SaveUserData();
	}
	
	public override void DeactivateWithCallback(string animationName = "default")
	{
		base.DeactivateWithCallback("languageSelectDisappear");
	}

	private void OnExitClick(GameObject btn)
	{
		popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
		
		SoundController.instance.Play(SoundName.UI_CLOSE);
		PopupController.instance.Close(popupName);
	}
	private void OnApplyClick(GameObject btn)
	{
		popupParameter = new PopupParam();
		// The stripped text is written back to the label, so the request, the parameter and the
		// later SetName all use the same string.
		labelName.text = ConvertWithOutSpace(labelName.text);
		popupParameter.name = labelName.text;

        PacketPackage.OnRecvCallback Response = delegate(string error, PacketPackage packetPackage) {
			// On any other result the popup stays open and nothing is saved.
			if( error == PacketPackage.ErrorCode.OK ) {
				Me.instance.SetName(labelName.text);
				
				InitRecvPacket init = new InitRecvPacket();
				init.me = Me.instance;
				init.stage_list = GameInfo.instance.GetStageList();
				DataSaver.instance.Save(Protocol.Init, init);	
				
				SoundController.instance.Play(SoundName.UI_CLOSE);
				PopupController.instance.Close(popupName);
			}
		};
		NetworkRequestController.instance.RequestChangeName(labelName.text, Response);
	}

	void Update(){
		if(Input.GetKeyDown(KeyCode.Return)){
			labelName.text = ConvertWithOutSpace(labelName.text);
			// Pressing Return on blank-only text clears the label instead of sending an empty
			// name.
			if(labelName.text.Length > 0){
				OnApplyClick(null);
			}
			else{
				labelName.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Removes every space and newline. After each removal, i steps back and the bound is reread so
	/// the character that slid into position i is checked; for example, "a  b" becomes "ab".
	/// </summary>
	private string ConvertWithOutSpace(string name) {
		int lastIndex = name.Length;
		for (int i = 0; i < lastIndex; i++) {
			if(name.Substring(i,1).CompareTo(" ") == 0 || name.Substring(i,1).CompareTo("\n")==0){
				name = name.Remove (i, 1);
				i--;
				lastIndex = name.Length;
			}
		}
		return name;
	}
}
