using UnityEngine;

/// <summary>
/// Plays clips on the Animation of its object and calls back once when the clip it last played has
/// ended. A new Play replaces a callback that has not fired yet.
/// </summary>
public class AnimationEntity : MonoBehaviour
{
	public delegate void OnAnimationFinishDelegate(AnimationEntity animationEntity);

	private Animation mAnimation;
	private string mPlayingName;
	private OnAnimationFinishDelegate mOnFinish;

	/// <summary>
	/// Caches the object's Animation, adding one when the object has none.
	/// </summary>
	public void SetAnimationEntity()
	{
		mAnimation = gameObject.GetComponent<Animation>();
		if (mAnimation == null)
		{
			mAnimation = gameObject.AddComponent<Animation>();
		}
	}

	private Animation GetAnimation()
	{
		if (mAnimation == null)
		{
			SetAnimationEntity();
		}
		return mAnimation;
	}

	/// <summary>
	/// With rewind the clip starts over even when it is playing already.
	/// </summary>
	public void Play(string animationName, OnAnimationFinishDelegate onFinish = null, bool rewind = false)
	{
		Animation animation = GetAnimation();
		if (rewind)
		{
			animation.Rewind();
		}
		animation.Play(animationName);
		mPlayingName = animationName;
		mOnFinish = onFinish;
	}

	public bool IsPlaying()
	{
		return GetAnimation().isPlaying;
	}

	public bool IsPlaying(string animationName)
	{
		return GetAnimation().IsPlaying(animationName);
	}

	public float GetAnimationLength(string animationName)
	{
		return GetAnimation()[animationName].length;
	}

	void Update()
	{
		if (mOnFinish == null || mAnimation.IsPlaying(mPlayingName))
		{
			return;
		}
		// Cleared before the call, so the callback may start the next clip with its own callback.
		OnAnimationFinishDelegate onFinish = mOnFinish;
		mOnFinish = null;
		onFinish(this);
	}
}
