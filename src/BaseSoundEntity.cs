using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound made of the AudioSources in soundSourceList. Play starts the source at soundIndex;
/// Pause and Stop act on every source of the sound. The sources are muted while the sound setting
/// is off.
/// </summary>
public class BaseSoundEntity : MonoBehaviour
{
	public List<AudioSource> soundSourceList = new List<AudioSource>();
	public int soundIndex;

	/// <summary>
	/// Indices of all sources of the sound.
	/// </summary>
	public List<int> soundIndexList
	{
		get
		{
			List<int> indexList = new List<int>();
			for (int i = 0; i < soundSourceList.Count; i++)
			{
				indexList.Add(i);
			}
			return indexList;
		}
	}

	public bool IsPlaying()
	{
		foreach (AudioSource source in soundSourceList)
		{
			if (source.isPlaying)
			{
				return true;
			}
		}
		return false;
	}

	public virtual void Play(bool notPlayingOver = true)
	{
		if (IsPlaying() && notPlayingOver) return;
		soundSourceList[soundIndex].Play();
	}

	public virtual void Pause()
	{
		foreach (int i in soundIndexList)
		{
			soundSourceList[i].Pause();
		}
	}

	public virtual void Stop()
	{
		foreach (int i in soundIndexList)
		{
			soundSourceList[i].Stop();
		}
	}

	void Update()
	{
		float volume = GameSystemInfo.instance.IsSoundEnabled() ? 1f : 0f;
		foreach (AudioSource source in soundSourceList)
		{
			source.volume = volume;
		}
	}
}
