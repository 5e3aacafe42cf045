// Stand-in for the NGUI UI plug-in: button, toggle, grid, scroll view and text input. Only what the
// scripts use; clicks and drags arrive as OnClick/OnPress/OnDrag messages from UICamera.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	// A disabled button turns its collider off, so the pointer no longer reaches it.
	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c != null ? c.enabled : enabled; }
		set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> live = new List<UIToggle>();

	public int group;
	bool state;

	public bool value
	{
		get { return state; }
		set
		{
			state = value;
			if (!value || group == 0) return;
			foreach (UIToggle t in live.ToArray())
				if (t != this && t != null && t.group == group) t.state = false;
		}
	}

	// The toggle of the group that is on, among the enabled toggles; null when none is.
	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in live)
			if (t != null && t.group == group && t.state) return t;
		return null;
	}

	void OnEnable() { if (!live.Contains(this)) live.Add(this); }
	void OnDisable() { live.Remove(this); }
	void OnDestroy() { live.Remove(this); }

	void OnClick()
	{
		if (group == 0) value = !value;
		else value = true;
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;

	// Active children, sorted by name, one cellHeight apart downward from the grid's origin.
	public void Reposition()
	{
		List<Transform> rows = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) rows.Add(child);
		rows.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < rows.Count; i++)
			rows[i].localPosition = new Vector3(0, -i * cellHeight, rows[i].localPosition.z);
	}
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();
	public OnDragNotification onDragFinished;

	bool hasOrigin;
	Vector3 origin;
	bool dragged;

	void Start() { Remember(); }

	void Remember()
	{
		if (hasOrigin) return;
		hasOrigin = true;
		origin = transform.localPosition;
	}

	// Back to where the view sat when it started.
	public void ResetPosition()
	{
		Remember();
		transform.localPosition = origin;
	}

	public void MoveRelative(Vector3 delta)
	{
		Remember();
		transform.localPosition = transform.localPosition + delta;
	}

	// The view itself carries the collider and is dragged vertically.
	void OnPress(bool down)
	{
		if (down) { dragged = false; return; }
		if (dragged && onDragFinished != null) onDragFinished();
		dragged = false;
	}

	void OnDrag(Vector2 delta)
	{
		dragged = true;
		MoveRelative(new Vector3(0, delta.y, 0));
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string text = "";

	// Setting a different text shows it on the label and runs onChange; the same text does nothing.
	public string value
	{
		get { return text; }
		set
		{
			if (value == null) value = "";
			if (value == text) return;
			text = value;
			if (label == null) label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}
}
