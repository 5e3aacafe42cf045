using UnityEngine;

/// <summary>
/// Base of the plain (non-component) managers that create and remove scene objects.
/// </summary>
public class BaseEntityManager
{
	protected void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
}
