using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens and closes the popups of a scene by name. The popups are the children of this object
/// ("Popup UI"), each named by its popup name; one that is not there is made from the prefab at
/// that path. Open popups are stacked, the newest on top: the back key goes to the top one, and the
/// scene's controller is paused while any popup is open.
/// </summary>
public class PopupController : MonoBehaviour
{
	public delegate void PopupCallback(string response, PopupParam popupParam);

	private static PopupController _instance = null;
	public static PopupController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.Find("Popup UI").GetComponent<PopupController>();
			}
			return _instance;
		}
	}

	private List<BasePopupEntity> mOpenPopups = new List<BasePopupEntity>();

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && mOpenPopups.Count > 0)
		{
			mOpenPopups[mOpenPopups.Count - 1].CloseByAndroidBack();
		}
	}

	public bool HasOpenPopup()
	{
		return mOpenPopups.Count > 0;
	}

	public void Open(string name, PopupParam popupParam = null, PopupCallback callback = null)
	{
		GameObject popupObject = null;
		// Compared by name, not Transform.Find, because a prefab path such as
		// Defines.ACHIEVEMENT_REWARD holds slashes.
		foreach (Transform child in transform)
		{
			if (child.name == name)
			{
				popupObject = child.gameObject;
				break;
			}
		}
		if (popupObject == null)
		{
			popupObject = Creater.Create(name);
			popupObject.name = name;
			popupObject.transform.parent = transform;
			popupObject.transform.localPosition = Vector3.zero;
			popupObject.transform.localScale = Vector3.one;
		}

		BasePopupEntity popup = popupObject.GetComponent<BasePopupEntity>();
		popup.popupName = name;
		mOpenPopups.Add(popup);
		if (mOpenPopups.Count == 1 && BaseController.instance != null)
		{
			BaseController.instance.SetControllerEnable(false);
		}
		popup.Activate(mOpenPopups.Count, popupParam, callback);
	}

	/// <summary>
	/// Starts the disappear clip of the open popup with that name; it leaves the stack when the clip
	/// has ended.
	/// </summary>
	public void Close(string name)
	{
		BasePopupEntity popup = mOpenPopups.Find(p => p.popupName == name);
		if (popup != null)
		{
			popup.DeactivateWithCallback();
		}
	}

	/// <summary>
	/// Called by a popup once it has disappeared.
	/// </summary>
	public void OnPopupClosed(BasePopupEntity popup)
	{
		mOpenPopups.Remove(popup);
		if (mOpenPopups.Count == 0 && BaseController.instance != null)
		{
			BaseController.instance.SetControllerEnable(true);
		}
	}
}
