using UnityEngine;

/// <summary>
/// Shows a tutorial prefab over the screen; a tap anywhere on it ends it and moves the player on to
/// the next tutorial step.
/// </summary>
public class TutorialManager
{
	public delegate void OnTutorialFinishDelegate();

	private static TutorialManager _instance = new TutorialManager();
	public static TutorialManager instance
	{
		get { return _instance; }
	}

	public void CreateTutorial(string prefabPath, OnTutorialFinishDelegate onFinish)
	{
		GameObject tutorial = Creater.Create(prefabPath);
		UIEventListener.Get(tutorial).onClick = delegate(GameObject go) {
			Object.Destroy(tutorial);

			Me.instance.currentTutorial++;
			DataSaver.instance.SaveUserData();

			if (onFinish != null)
			{
				onFinish();
			}
		};
	}
}
