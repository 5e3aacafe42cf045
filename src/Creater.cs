/*
 * Instantiates copies of a given GameObject, or of a prefab loaded from a Resources path through
 * Loader.
 */
using UnityEngine;

public class Creater
{		
	public static GameObject Clone( GameObject gameObj )
	{
		return Object.Instantiate(gameObj) as GameObject;
	}

	public static GameObject Create( string path )
	{
		GameObject obj = Loader.LoadPrefab (path);
		return Object.Instantiate(obj) as GameObject;
	}
}
