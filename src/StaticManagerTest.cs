/*
 * Keeps a persistent logo object that loads a GameStatus from the "idle" text resource, plays the
 * logo animation only while isLoaded is false, and saves the status back through DataSaver when
 * destroyed. The in-game UI stays inactive until the animation's finish callback hides the logo
 * and reactivates it.
 */
using System;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

public class StaticManagerTest : BaseWidgetEntity
{
    private static StaticManagerTest instance_ = null;
    public GameStatus gameStatus { get; set; }

    public class GameStatus
    {
        public GameStatus()
        {
        }
        public bool isLoaded { get; set; }
        
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public T Deserialize<T>(string jsonString) where T : GameStatus
    {
        return JsonConvert.DeserializeObject<T>(jsonString);
    }

    public static StaticManagerTest instance
	{
		get
		{
			if (instance_ == null)
			{
                // Found by object name, so the logo object must keep exactly the name "Logo
                // Selrevo UI".
                instance_ = GameObject.Find ("Logo Selrevo UI").GetComponent<StaticManagerTest>();
			}
			return instance_;
		}		
	}

	// Use this for initialization
	void Start () {
		// Surviving scene loads keeps gameStatus alive until the object is destroyed, which is
		// when it gets saved.
		DontDestroyOnLoad(this.gameObject);

        TextAsset asset = (TextAsset)Resources.Load("idle");


        if (asset != null) {
            gameStatus = Deserialize<GameStatus>(asset.text);
        }
        else {
            gameStatus = new GameStatus();
        }

        AnimationEntity animationPlayer = AddComponent<AnimationEntity>("Logo Panel");
        var action = new AnimationEntity.OnAnimationFinishDelegate
        ((AnimationEntity animationEntity) => {
            this.gameObject.SetActive(false);
            MainMenuUIEntityManager.instance.SetIngameActive();
            return;
        });
        if (!gameStatus.isLoaded) {
            animationPlayer.Play("Selrevo Logo Ani", action, true);
            MainMenuUIEntityManager.instance.SetIngameInActive();
            // Setting the flag here puts isLoaded = true into the JSON that OnDestroy saves.
            gameStatus.isLoaded = true;
        }
	}

    void OnDestroy () {    
        string directory = "/Resources/JsonFiles/Status/";
        string path = directory + "json.txt";

        // Any file at that path is removed before the status is serialized and saved under "idle".
        if (File.Exists(path)) {
            File.Delete(path); 
        }
        string json = gameStatus.Serialize();
        DataSaver.instance.Save("idle", json);
    }
}
