using UnityEngine;

/// <summary>
/// Tagged log lines. Red, Yellow and Blue only mark how a line stood out in the editor console;
/// here they all go to Debug.Log.
/// </summary>
public class MyLogger
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void Log(string tag, string message)
	{
		Debug.Log("[" + tag + "] " + message);
	}

	public static void Red(string tag, string message)
	{
		Debug.Log("[" + tag + "] " + message);
	}

	public static void Yellow(string tag, string message)
	{
		Debug.Log("[" + tag + "] " + message);
	}

	public static void Blue(string tag, string message)
	{
		Debug.Log("[" + tag + "] " + message);
	}

	public static void LogError(string tag, string message)
	{
		Debug.LogError("[" + tag + "] " + message);
	}
}
