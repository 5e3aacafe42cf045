// Stand-in for the Everyplay video-sharing plug-in: nothing is recorded or shared; it keeps the
// recording flag and writes each request (recording, metadata, sharing modal) to the log.
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Everyplay
{
	static bool recording;

	[ModuleInitializer]
	internal static void Install()
	{
		Engine.ResetHooks.Add(() => recording = false);
	}

	public static void StartRecording() { recording = true; Debug.Log("[Everyplay] recording started"); }
	public static void StopRecording() { recording = false; Debug.Log("[Everyplay] recording stopped"); }
	public static bool IsRecording() { return recording; }
	public static void SetMetadata(string key, object value) { Debug.Log("[Everyplay] metadata " + key + ": " + value); }
	public static void ShowSharingModal() { Debug.Log("[Everyplay] sharing modal shown"); }
}
