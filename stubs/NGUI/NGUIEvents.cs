// Stand-in for the NGUI UI plug-in: event delegates, the event listener, NGUITools helpers and the
// UICamera pointer dispatch (press, drag, drop and click messages to the collider under the pointer).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	// Calls the parameterless method by name on the target, private ones included.
	public void Execute()
	{
		if (target == null || methodName == null) return;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null) { m.Invoke(target, null); return; }
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		return l != null ? l : go.AddComponent<UIEventListener>();
	}

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}
}

public static class NGUITools
{
	/// <summary>
	/// The layer argument is ignored: this returns the main camera, or else the first camera under
	/// a scene root. NGUI instead picks a camera whose culling mask includes that layer.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		if (Camera.main != null) return Camera.main;
		foreach (GameObject root in Engine.Roots)
		{
			Camera c = root.GetComponentInChildren<Camera>();
			if (c != null) return c;
		}
		return null;
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		foreach (Transform child in go.transform) child.gameObject.SetActive(state);
	}

	public static void AdjustDepth(GameObject go, int adjustment)
	{
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) w.depth += adjustment;
	}
}

// The pointer dispatch of NGUI's UI camera, run by the engine each frame before Update.
public static class UICamera
{
	static GameObject pressed;
	static bool dragged;
	static Vector3 lastPos;

	[ModuleInitializer]
	internal static void Install()
	{
		Engine.InputHooks.Add(Dispatch);
		Engine.ResetHooks.Add(() => { pressed = null; dragged = false; });
	}

	static void Dispatch()
	{
		Vector3 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			Collider hit = Engine.Raycast(pos);
			pressed = hit != null ? hit.gameObject : null;
			dragged = false;
			lastPos = pos;
			if (pressed != null) pressed.SendMessage("OnPress", true);
		}
		bool up = Input.GetMouseButtonUp(0);
		if ((Input.GetMouseButton(0) || up) && pos != lastPos)
		{
			Vector3 d = pos - lastPos;
			lastPos = pos;
			if (pressed != null)
			{
				// Any movement while pressed counts as a drag and so suppresses OnClick, whereas
				// NGUI applies pixel thresholds for dragging and clicking.
				dragged = true;
				pressed.SendMessage("OnDrag", new Vector2(d.x, d.y));
			}
		}
		if (up)
		{
			GameObject go = pressed;
			pressed = null;
			if (go == null) return;
			go.SendMessage("OnPress", false);
			if (dragged)
			{
				Collider hit = Engine.Raycast(pos);
				if (hit != null) hit.gameObject.SendMessage("OnDrop", go);
			}
			else if (go != null) go.SendMessage("OnClick");
		}
	}
}
