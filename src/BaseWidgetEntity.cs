using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the UI scripts: finds children by name, adds click listeners and counts numbers up.
/// A name is looked for anywhere below the previous match (inactive children too), the
/// shallowest first; several names walk down one after another, e.g. ("userRank", "labelGrade").
/// </summary>
public class BaseWidgetEntity : MonoBehaviour
{
	public static GameObject FindChild(Transform root, params string[] names)
	{
		Transform current = root;
		foreach (string name in names)
		{
			Transform found = FindBelow(current, name);
			if (found == null)
			{
				MyLogger.LogError("BaseWidgetEntity", "no \"" + name + "\" below \"" + current.name + "\"");
				return null;
			}
			current = found;
		}
		return current.gameObject;
	}

	private static Transform FindBelow(Transform root, string name)
	{
		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(root);
		while (queue.Count > 0)
		{
			foreach (Transform child in queue.Dequeue())
			{
				if (child.name == name)
					return child;
				queue.Enqueue(child);
			}
		}
		return null;
	}

	protected GameObject FindChild(params string[] names)
	{
		return FindChild(transform, names);
	}

	/// <summary>
	/// With no name, the component on this object itself.
	/// </summary>
	protected T GetComponent<T>(params string[] names) where T : Component
	{
		return FindChild(transform, names).GetComponent<T>();
	}

	protected T GetComponent<T>(GameObject root, string name) where T : Component
	{
		return FindChild(root.transform, name).GetComponent<T>();
	}

	protected T AddComponent<T>(params string[] names) where T : Component
	{
		return FindChild(transform, names).AddComponent<T>();
	}

	protected UIButton GetButton(string name)
	{
		return GetComponent<UIButton>(name);
	}

	protected void AddOnClickListener(string name, UIEventListener.VoidDelegate callback)
	{
		UIEventListener.Get(FindChild(transform, name)).onClick = callback;
	}

	protected void AddOnClickListener(string parentName, string name, UIEventListener.VoidDelegate callback)
	{
		UIEventListener.Get(FindChild(transform, parentName, name)).onClick = callback;
	}

	/// <summary>
	/// Coroutine that counts from "from" to "to" over period seconds, calling onUpdate every frame
	/// with the current whole value and the same value as a float, and last with exactly "to".
	/// </summary>
	protected IEnumerator StartTween(long from, long to, float period, Action<long, float> onUpdate)
	{
		float elapsed = 0f;
		while (elapsed < period)
		{
			float value = from + (to - from) * (elapsed / period);
			onUpdate((long)value, value);
			yield return null;
			elapsed += Time.deltaTime;
		}
		onUpdate(to, to);
	}
}
