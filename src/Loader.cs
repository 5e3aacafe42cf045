/*
 * Static wrappers over Unity's Resources loading.
 */
using UnityEngine;

public class Loader
{
	public static object Load( string path )
	{
		return Resources.Load(path);
	}

	public static object[] LoadAll( string path )
	{
		return Resources.LoadAll(path);
	}
	
	public static GameObject LoadPrefab( string prefabpath )
	{
		return Resources.Load (prefabpath) as GameObject;
	}

	public static string LoadTextAsset( string filepath )
	{
		// The path must name a TextAsset; otherwise file is null and reading text throws.
		TextAsset file = Resources.Load (filepath) as TextAsset;
		return file.text;
	}


}
