/*
 * Name entry popup. Every input change runs onSubmit, which strips a newly typed space or newline,
 * mirrors the result into the input, and enables the check button only for non-empty text. Check
 * saves the name if Me accepts its format, then closes with a close response. Deactivating resets
 * the label, the saved text and the input.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnterPopupEntity : BasePopupEntity
{
	private UILabel labelName;
	private UIInput uiInput;
	private UIButton btnCheck;
	private string savedString;

	private void LinkUI()
	{
		labelName = GetComponent<UILabel>("labelName");
		AddOnClickListener("btnCheck", OnCheckBtnClick);
		btnCheck = GetButton("btnCheck");
		uiInput = GetComponent<UIInput>("nameField");
		
		// The delegate finds onSubmit by its method name, so renaming the method breaks the link.
		EventDelegate changeDelegate = new EventDelegate(this,"onSubmit");
		uiInput.onChange.Add(changeDelegate);
	}
	
	protected override void Awake()
	{
		MyLogger.Red("EnterPopupEntity","AWAKE");
		base.Awake ();
		LinkUI();
	}
	
	public override void Activate(int layerIndex, PopupParam popupParameter= null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		MyLogger.Red("EnterPopupEntity","---Activate");
		base.Activate (layerIndex, popupParameter , Callback , "EnterPopupAppear");
		savedString = string.Empty;
		btnCheck.isEnabled = false;

		MyLogger.Red("EnterPopupEntity","Activate---");
	}

	public override void DeactivateWithCallback(string animationName = "default")
	{
		MyLogger.Red("EnterPopupEntity","DeactivateWithCallback");
		base.DeactivateWithCallback("popupDisappear");

		labelName.text = string.Empty;
		savedString = string.Empty;
		uiInput.value = savedString;
	}

	private string ConvertWithOutSpace(string name)
	{
		MyLogger.Red("EnterPopupEntity","ConvertWithOutSpace");
		string result = name;
		// Only the character at the previous text's length is examined; for example, saved "ab"
		// with new "ab " yields "ab". Text that is not longer than the saved text is returned
		// unchanged.
		if(savedString.Length < name.Length ){
			int i = savedString.Length;
			
				if(name.Substring(i,1).CompareTo(" ") == 0 || name.Substring(i,1).CompareTo("\n")==0){
					result = name.Remove (i, 1);
				}
		}
		return result;
	}

	private void CheckIsNameVaild()
	{
		if(labelName.text.Length > 0){
			btnCheck.isEnabled= true;
		}
		else{
			btnCheck.isEnabled= false;
		}
	}

	private void onSubmit()
	{
		MyLogger.Red("EnterPopupEntity","onSubmit");
		labelName.text = ConvertWithOutSpace(labelName.text);
		savedString = labelName.text;
		uiInput.value = savedString;
		CheckIsNameVaild();
	}

	private void OnCheckBtnClick(GameObject btn)
	{
		MyLogger.Red("EnterPopupEntity","OnCheckBtnClick");
		if( Me.instance.IsVaildNameFormat( labelName.text )) {
			Me.instance.SetName(labelName.text);
			DataSaver.instance.SaveUserData();

			// The button is disabled before closing, so a second click cannot save again while the
			// popup disappears.
			btnCheck.isEnabled = false;
			
			popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
			PopupController.instance.Close(popupName);
		}
	}
}
