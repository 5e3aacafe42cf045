using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the named sound effects (SoundName). Initialize loads one clip per name onto its own
/// AudioSource of the "SoundController" object, which lives across scenes. Nothing plays while the
/// sound setting is off, and a name that was not loaded is ignored.
/// </summary>
public class SoundController
{
	private static SoundController _instance = new SoundController();
	public static SoundController instance
	{
		get { return _instance; }
	}

	private static readonly string[] SOUND_NAMES =
	{
		SoundName.UI_CLOSE, SoundName.UI_APPLY,
		SoundName.GAME_GRABBLOCK, SoundName.GAME_DROPBLOCK, SoundName.GAME_CONNECTEDBLOCK,
		SoundName.GAME_TIMER_TICK,
	};

	private GameObject mSoundObject;
	private Dictionary<string, AudioSource> mSourceList = new Dictionary<string, AudioSource>();

	/// <summary>
	/// Every scene calls this; the clips are loaded only once, while the sound object exists.
	/// </summary>
	public void Initialize(string path)
	{
		if (mSoundObject != null)
		{
			return;
		}
		mSoundObject = new GameObject("SoundController");
		Object.DontDestroyOnLoad(mSoundObject);

		mSourceList = new Dictionary<string, AudioSource>();
		foreach (string name in SOUND_NAMES)
		{
			AudioSource source = mSoundObject.AddComponent<AudioSource>();
			source.clip = Resources.Load<AudioClip>(path + "/" + name);
			mSourceList[name] = source;
		}
	}

	/// <summary>
	/// With notPlayingOver a sound that is still playing is not started again. source plays the
	/// clip on another AudioSource instead of the sound's own one.
	/// </summary>
	public void Play(string name, bool notPlayingOver = true, AudioSource source = null, bool loop = false)
	{
		if (!GameSystemInfo.instance.IsSoundEnabled())
		{
			return;
		}
		AudioSource soundSource;
		if (!mSourceList.TryGetValue(name, out soundSource))
		{
			return;
		}
		if (source == null)
		{
			source = soundSource;
		}
		if (notPlayingOver && source.isPlaying)
		{
			return;
		}
		source.clip = soundSource.clip;
		source.loop = loop;
		source.Play();
	}
}
