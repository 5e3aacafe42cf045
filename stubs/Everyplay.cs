// Stand-in for the Everyplay video-sharing plug-in: nothing is recorded or shared; it keeps the
// recording flag, the metadata and a count of sharing dialogs shown.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Everyplay
{
	static bool recording;
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
	public static int SharingModalCount;

	[ModuleInitializer]
	internal static void Install()
	{
		Engine.ResetHooks.Add(() => { recording = false; Metadata.Clear(); SharingModalCount = 0; });
	}

	public static void StartRecording() { recording = true; }
	public static void StopRecording() { recording = false; }
	public static bool IsRecording() { return recording; }
	public static void SetMetadata(string key, object value) { Metadata[key] = value; }

	public static void ShowSharingModal()
	{
		SharingModalCount++;
		Debug.Log("[Everyplay] sharing modal shown");
	}
}
