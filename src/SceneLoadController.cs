using UnityEngine;

/// <summary>
/// Loads a scene in the background; GetProgress reaches 1.0 once it has loaded.
/// </summary>
public class SceneLoadController
{
	private static SceneLoadController _instance = new SceneLoadController();
	public static SceneLoadController instance
	{
		get { return _instance; }
	}

	private AsyncOperation mOperation;

	public void Load(eGAME_SCENE scene)
	{
		mOperation = Application.LoadLevelAsync(scene.ToString());
	}

	/// <summary>
	/// 0 before any load.
	/// </summary>
	public float GetProgress()
	{
		if (mOperation == null)
		{
			return 0f;
		}
		return mOperation.isDone ? 1.0f : mOperation.progress;
	}
}
