/*
 * Plays the opening logo animation once per app run. The static count lets only the first instance
 * survive scene loads, and every later copy destroys itself. Start hides the in-game UI, plays the
 * logo, and on completion deactivates this object and shows the in-game UI again.
 */
using UnityEngine;

public class OpeningLogoManager : BaseWidgetEntity {
	
	// singleton instance of the object
	static OpeningLogoManager _instance = null;

	public bool isStarted;

	static int count = 0;
	int index;


	public static OpeningLogoManager instance {
		get {
			if (_instance == null) {
				// The object is found by name, and isStarted is reset only on this first lookup.
				_instance = GameObject.Find("Logo Selrevo UI").GetComponent<OpeningLogoManager>();
				_instance.isStarted = false;
			}
			return _instance;
		}
	}

	void Awake () {
		// The first instance gets index 0 and is kept; any later copy sees a higher index.
		index = count;
		count++;

		if (index == 0) {
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () {
		if (!isStarted) {
			AnimationEntity animationEntity = this.AddComponent<AnimationEntity>("Logo Panel");
			AnimationEntity.OnAnimationFinishDelegate cb
				= (AnimationEntity animationEntity2) => {
					gameObject.SetActive(false);
					MainMenuUIEntityManager.instance.SetIngameActive();
				};
			animationEntity.Play("Selrevo Logo Ani", cb, true);
			MainMenuUIEntityManager.instance.SetIngameInActive();
			// Set right after playing starts, so a second Start on this instance will not replay
			// the logo.
			isStarted = true;
		}
	}
}
