using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the plain UI managers of a scene: finds objects below its controller's object and keeps
/// the buttons it gave a click listener, so they can be switched off together.
/// </summary>
public class UIEntityManager
{
	private BaseController mController;
	private List<GameObject> mButtonList = new List<GameObject>();

	public void SetController(BaseController controller)
	{
		mController = controller;
	}

	public void AddOnClickListener(string name, UIEventListener.VoidDelegate callback)
	{
		GameObject button = BaseWidgetEntity.FindChild(mController.transform, name);
		UIEventListener.Get(button).onClick = callback;
		mButtonList.Add(button);
	}

	public T GetComponent<T>(params string[] names) where T : Component
	{
		return BaseWidgetEntity.FindChild(mController.transform, names).GetComponent<T>();
	}

	/// <summary>
	/// Switches the colliders of the listened buttons, so a disabled button ignores taps.
	/// </summary>
	public void SetEnableAllButtons(bool enable)
	{
		foreach (GameObject button in mButtonList)
		{
			button.GetComponent<Collider>().enabled = enable;
		}
	}

	public virtual void Clear()
	{
		mButtonList.Clear();
		mController = null;
	}
}
