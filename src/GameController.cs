/*
 * Builds and runs one round of the tile puzzle. Replay picks the stage sizes, Restore resets the
 * counters and empties the table, and Initialize fills kubOnTable by alternating same-number
 * groups and same-color runs drawn from the kubArray grid, whose table flags mark tiles already
 * used. The finished list goes to GameEntityManager, which creates the scene objects. Awake starts
 * the first round from the last played stage, Update advances the stage timer and the cursor
 * checks, and OnDestroy clears the grid and both entity managers. It also reloads an interstitial
 * ad each round and hides the block panel during the in-game tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// managing all block objects in game scene

public class GameController : BaseController {
    /// <summary>
    /// Counts of sets and tiles placed so far; Restore zeroes them, and Initialize compares them
    /// with RunSize, GroupSize and TotalBlockSize to decide when to stop.
    /// </summary>
    public int RunMadeCount = 0;
    public int GroupMadeCount = 0;
    /// <summary>
    /// Tile budget for the round; Initialize stops adding sets once TotalBlockMadeCount nears it,
    /// and CreateJoker raises it by one for each joker it adds.
    /// </summary>
    public int TotalBlockSize = 40;
    public int TotalBlockMadeCount = 0;
    public int RunSize = 0;
    public int GroupSize = 0;
    public int JokerSize = 0;
    public int JokerMade = 0;
    /// <summary>
    /// Upper limits on tiles per group and per run, set by Replay for each stage; they cap the
    /// random set lengths and also set the stopping margins in Initialize.
    /// </summary>
    public int MaxGroupSize = 0;
    public int MaxRunSize = 0;
    public int jokerCountsInSet = 0;

    /// <summary>
    /// Grid indexed [color, number] with one entry per possible tile; an entry's table flag turns
    /// true once that tile is placed, so later sets skip it.
    /// </summary>
    private RumiBlockEntityInfo[,] kubArray = null;
    /// <summary>
    /// Tiles chosen for the current round, in creation order; this list is what
    /// GameEntityManager.Initialize receives.
    /// </summary>
    private List<RumiBlockEntityInfo> kubOnTable = null;
    
    [SerializeField]
    private float mSetDragTimeLimit = 0.2f;
    [SerializeField]
    private float mSetDragColliderSize =0.7f;
    /// <summary>
    /// Both containers are allocated here so Clear and Initialize can index them before any round
    /// exists; the grid entries stay null until Initialize fills them.
    /// </summary>
    private GameController() {
        kubArray = new RumiBlockEntityInfo[Defines.SETSIZE, Defines.NUMBERSIZE];
        kubOnTable = new List<RumiBlockEntityInfo>();
    }

    private static GameController _instance = null;
    /// <summary>
    /// Looked up once by the scene object name "In Game UI" and then cached, so that object must
    /// keep this name and carry this component.
    /// </summary>
    public static GameController instance
	{
		get
		{
			if (_instance == null)
			{
                _instance = GameObject.Find ("In Game UI").GetComponent<GameController>();
			}
			return _instance;
		}		
	}

     //ad controller methods

    GoogleMobileAds.Api.InterstitialAd interstitial;
    
    /// <summary>
    /// The previous interstitial is destroyed before a new one is created and loaded, so the old ad
    /// object is released before it is replaced; Replay calls this once per round.
    /// </summary>
    private void InitInterstitialAd()
    {
        if(interstitial != null) {
            interstitial.Destroy();
        }
        interstitial = new GoogleMobileAds.Api.InterstitialAd("ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX");
	GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
    
    /// <summary>
    /// Shows the ad only when loading has finished and otherwise just logs; interstitial must
    /// already have been created by InitInterstitialAd through Replay.
    /// </summary>
    public void ShowInterstitialAd()
    {
        if(interstitial.IsLoaded()) {
            MyLogger.Red("DEBUG","Show Full screen AD");
            interstitial.Show();
        }
        else {
            MyLogger.Red("DEBUG","AD is not ready yet");
        }
    }
    protected override void Awake() {
        base.Awake();

        //fields managing begin

        GameUIEntityManager.instance.Initialize(this, Me.instance.lastPlayedStageId);
        // Replay runs after the UI manager is initialized because it writes to UI such as the
        // timer text.
        Replay(Me.instance.lastPlayedStageId);

        
        // ui first contact animation
        if (Me.instance.currentTutorial != 1) {
            // The coroutine waits one frame before starting the animation; in tutorial 1 the
            // animation is skipped, and the tutorial's finish callback restarts the UI instead.
            StartCoroutine(PlayStartAnimation());
        }

        SoundController.instance.Initialize(SoundName.PATH);

    }
    IEnumerator PlayStartAnimation() {
        yield return null;
        GameUIEntityManager.instance.PlayStartAnimation();
    }
    
    protected override void Update() {
       
        base.Update();

        // The stage timer does not advance during tutorial 1, while the cursor's jump check runs
        // every frame as long as the controller is enabled.
        if (this.enabled) {
            if(Me.instance.currentTutorial != 1) {
                GameInfo.instance.UpdateTime();
                GameUIEntityManager.instance.SetTimerTextUI(GameInfo.instance.stagePlayedTime);
            }

            RumiCursorEntity.instance.CheckBlockJumping();
        }
	}

	public override void OnDestroy() {
        base.OnDestroy();

        // Resets this controller's grid and tile list, then clears the game and UI entity
        // managers.
        Clear();
        GameEntityManager.instance.Clear();
        GameUIEntityManager.instance.Clear();
    }

    public void Clear() 
    {
        kubOnTable.Clear();
        // Before the first Initialize the grid holds only nulls, so the first entry is checked
        // before any flag is touched; after that every tile's table flag is reset to false.
        if (kubArray[0, 0] != null)
        {
            for (int i = 0; i < Defines.SETSIZE; i++)
            {
                for (int j = 0; j < Defines.NUMBERSIZE; j++)
                {
                    kubArray[i, j].table = false;
                }
            }
        }
    }
    protected override void OnControllerEnable() {
        base.OnControllerEnable();
        // Enabling or disabling the controller turns all UI buttons on or off with it.
        GameUIEntityManager.instance.SetEnableAllButtons(true);
    }

    protected override void OnControllerDisable() {
        base.OnControllerDisable();
        GameUIEntityManager.instance.SetEnableAllButtons(false);
    }
    public void Replay(string stage_id)
    {
        // These calls overwrite the serialized drag settings every round, so values set in the
        // inspector last only until the first Replay.
        UpdateSetDragColliderSize(0.7f);
        UpdateSetDragTimeLimit(0.3f);


        GameInfo.instance.Refresh();
        
        RumiCursorEntity.instance.Clear();
        GameEntityManager.instance.Clear();
        GameUIEntityManager.instance.SetTimerTextUI(GameInfo.instance.stagePlayedTime);
        
        //flag reset for repeated activity
        Me.instance.ResetRepeatedFlag(Defines.AchievementCode.RESTART);

        InitInterstitialAd();
        //select stage
        int totalBlockSize, runSize, groupSize, jokerSize;
        switch (stage_id)
        {
            // Beginner uses a 10-tile budget, one run, two groups and one joker.
            case Defines.GAME_LEVEL_BEGINNER :
                totalBlockSize = 10;
                runSize = 1;
                groupSize = 2;
                MaxGroupSize = 3;
                MaxRunSize = 4;
                jokerSize = 1;
                Restore(totalBlockSize, runSize, groupSize, jokerSize);
                break;

            case Defines.GAME_LEVEL_ADVANCED :
                totalBlockSize = 20;
                // Integer Random.Range excludes its upper bound, so runSize is 2 or 3 and
                // groupSize becomes 4 or 3, giving six sets in total.
                runSize = UnityEngine.Random.Range(2, 4); // >=2, <4
                MaxGroupSize = 4;
                MaxRunSize = 5;
                groupSize = 6 - runSize;
                jokerSize = 1;
                Restore(totalBlockSize, runSize, groupSize, jokerSize);
                break;

            case Defines.GAME_LEVEL_EXPERT :
                totalBlockSize = 30;
                // Expert asks for nine runs, two groups and two jokers; Initialize stops once the
                // 30-tile margin is passed, so not every requested run has to be built.
                runSize = 9;
                MaxGroupSize = 4;
                MaxRunSize = 5;
                groupSize = 2;
                jokerSize = 2;
                Restore(totalBlockSize, runSize, groupSize, jokerSize);
                break;

            // An unknown stage id skips Restore, so the previous sizes and counters stay in
            // effect.
            default:
                break;
        }
        
        // Initialize runs after Restore has emptied kubOnTable, and GameEntityManager.Initialize
        // runs after Initialize because it receives the finished list.
        Initialize();
        GameEntityManager.instance.Initialize(kubOnTable);

        TutorialManager.OnTutorialFinishDelegate	OnTutorialFinish;
        // During tutorial 1 the block panel is hidden until the tutorial finishes; the callback
        // then shows it again and restarts the UI.
        if(Me.instance.currentTutorial == 1)
        {
            OnTutorialFinish = new TutorialManager.OnTutorialFinishDelegate(	
                ()=>{	SetBlockVisibility(true); 
                        GameUIEntityManager.instance.Restart();}
            );
            
            TutorialManager.instance.CreateTutorial( Defines.TUTORIAL_INGAME_PATH, OnTutorialFinish );
            SetBlockVisibility(false);
        }

        if(GameSystemInfo.instance.IsEveryplayEnabled())
        {
            Everyplay.StartRecording();
        }
    }

    /// <summary>
    /// The parameters shadow the fields of the same names, hence the this. prefixes. Every
    /// made-counter is zeroed and Clear empties kubOnTable, so Initialize starts from no tiles.
    /// </summary>
    public void Restore (int TotalBlockSize, int RunSize, int GroupSize, int JokerSize) {
        this.TotalBlockSize = TotalBlockSize;
        this.RunSize = RunSize;
        this.GroupSize = GroupSize;
        this.JokerSize = JokerSize;

        GroupMadeCount = 0;
        RunMadeCount = 0;
        TotalBlockMadeCount = 0;
        JokerMade = 0;

        Clear();
    }

    /// <summary>
    /// Replaces every grid entry with a fresh unused tile, then alternates one group and one run
    /// until both targets are met. A failed attempt changes no counter, so the loop simply tries
    /// again. The margins stop it early: with beginner values (budget 10, MaxRunSize 4,
    /// MaxGroupSize 3) it stops after a group once more than 6 tiles exist, or after a run once
    /// more than 7 exist.
    /// </summary>
    public void Initialize()
    {
        //kub init
        for (int j = 0; j < Defines.NUMBERSIZE; j++) // j for number
        {
            for (int i = 0; i < Defines.SETSIZE; i++) // i for color
            {
                kubArray[i, j] = new RumiBlockEntityInfo(i, j, false);
            }
        }

        while (RunMadeCount <  RunSize || GroupMadeCount < GroupSize) {

            if (GroupMadeCount < GroupSize) {
                CreateSameNumberSet();
                if (TotalBlockMadeCount > TotalBlockSize - MaxRunSize) {
                    break;
                }
            }

            if (RunMadeCount < RunSize) {
                CreateSameColorSet();

                if (TotalBlockMadeCount > TotalBlockSize - MaxGroupSize) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Takes the first unused tile in scan order, adds it to the table as a joker and marks it
    /// used. It then raises both the made count and the budget by one, so the margin checks in
    /// Initialize see the same remaining room.
    /// </summary>
    private void CreateJoker() {
        RumiBlockEntityInfo newBlock = GetNextAvailableBlock();
        kubOnTable.Add(new RumiBlockEntityInfo(newBlock.color, newBlock.number, true));
        kubArray[newBlock.color, newBlock.number].table = true;
        
        TotalBlockMadeCount++;
        TotalBlockSize++;
    }

    /// <summary>
    /// Scans colors in the outer loop and numbers in the inner loop, returning the first entry
    /// whose table flag is false, or null once every tile is placed.
    /// </summary>
    private RumiBlockEntityInfo GetNextAvailableBlock() {
        for (int i = 0; i < Defines.SETSIZE; i++)
        {
            for (int j = 0; j < Defines.NUMBERSIZE; j++)
            {
                if (!kubArray[i, j].table) {
                    return kubArray[i, j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Makes at most five random draws over the whole grid and returns the first unused entry, or
    /// null if all five land on placed tiles; callers treat null as a failed attempt even when free
    /// tiles remain.
    /// </summary>
    private RumiBlockEntityInfo GetRandomBlock (int colorSize, int numberSize) {
        if (colorSize > Defines.SETSIZE) {
            colorSize = Defines.SETSIZE;
        }
        if (numberSize > Defines.NUMBERSIZE) {
            numberSize = Defines.NUMBERSIZE;
        }

        // random check until made 5 times
        for (int consumed = 0; consumed < 5; consumed++) {
            int colorIndex = Random.Range(0, Defines.SETSIZE);
            int numberIndex = Random.Range(0, Defines.NUMBERSIZE);
            if (!kubArray[colorIndex, numberIndex].table) {
                return kubArray[colorIndex, numberIndex];
            }
        }
        return null;
    }

    private bool IsEmpty (RumiBlockEntityInfo block) {
        return !block.table;
    }

    //random pick
    private int[] GetSameNumberSetStart(out int size, int number) {
        int[] colors = new int[Defines.COLORSIZE];
        size = 0;

        int check = 0;
        int lastLength = Random.Range(Defines.MINGROUPSIZE, MaxGroupSize + 1);

        for (int i = 0; i < Defines.SETSIZE; i++) {
            if (IsEmpty(kubArray[i, number])) {
                int s = 1 << (i % Defines.COLORSIZE);
                if ((check & s) == s) {
                    continue;
                }

                // The bit is known to be clear at this point, so adding it is the same as setting
                // it.
                check += s;
                colors[size] = i;
                size++;
            }
        }
        if (size > lastLength) {
            size = lastLength;
        }
        if (size < Defines.MINGROUPSIZE) {
            return null;
        }
        return colors;
    }
    
    //return whether set is made
    private bool CreateSameNumberSet() {
        RumiBlockEntityInfo baseBlock = GetRandomBlock(Defines.SETSIZE, Defines.NUMBERSIZE);
        if (baseBlock == null) {
            Debug.Log("-----------------------------------------------");
            Debug.Log("-----------------------------------------------");
            return false;
        }

        //random length
        int size;
        int[] colors = GetSameNumberSetStart(out size, baseBlock.number);
        if (colors == null) {
            return false;
        }

        for (int i = 0; i < size; i++) {
            int colorIndex = colors[i];
            kubOnTable.Add(new RumiBlockEntityInfo(colorIndex, baseBlock.number, false));
            kubArray[colorIndex, baseBlock.number].table = true;
        }
        GroupMadeCount++;
        TotalBlockMadeCount += size;
        return true;
    }

    /// <summary>
    /// Counts consecutive free numbers in one color row, starting at indexToStart and stopping at
    /// the first placed tile or the end of the row. Example: with numbers 4, 5 and 6 free and 7
    /// placed, a start of 4 gives 3. Any start above 10 gives 0.
    /// </summary>
    private int GetSameColorLength(int color, int indexToStart) {
        int length = 0;
        if (indexToStart > 10) {
            return 0;
        }
        for (; indexToStart < Defines.NUMBERSIZE; indexToStart++) {
            if (kubArray[color, indexToStart].table) {
                break;
            }
            length++;
        }
        return length;
    }

    //return whether set is made
    private bool CreateSameColorSet() {
        RumiBlockEntityInfo baseBlock = GetRandomBlock(Defines.SETSIZE, 10);
        if (baseBlock == null) {
            Debug.Log("--------------------------------");
            Debug.Log("--------------------------------");
            return false;
        }
        //random length
        int lastLength = Random.Range(Defines.MINRUNSIZE, MaxRunSize + 1);

        int totalLength = GetSameColorLength(baseBlock.color, baseBlock.number);

        if (totalLength >= Defines.MINRUNSIZE) {
            if (totalLength > lastLength) {
                totalLength = lastLength;
            }
            for (int i = 0; i < totalLength; i++) {
                if (i == 2 && JokerMade < JokerSize) {
                    //insert joker
                    kubOnTable.Add(new RumiBlockEntityInfo(baseBlock.color, baseBlock.number + i, true));
                    JokerMade += 1;
                }
                else {
                    //normal block
                    kubOnTable.Add(new RumiBlockEntityInfo(baseBlock.color, baseBlock.number + i, false));
                }
                kubArray[baseBlock.color, baseBlock.number + i].table = true;
            }
            RunMadeCount++;
            TotalBlockMadeCount += totalLength;
            return true;
        }
        return false;
    }
    
    public void SetBlockVisibility(bool visible)
    {
         // The panel is found by its child path under this object, so the names Camera, Center
         // Anchor and Block Panel must stay as they are.
         Transform blockPanel = this.transform.Find("Camera").Find("Center Anchor")
                                .Find("Block Panel");
         blockPanel.gameObject.SetActive(visible);
    }




    #region getter setter
    /// <summary>
    /// Accessors for the drag settings; Replay resets them to 0.7 and 0.3 every round.
    /// </summary>
    public float GetSetDragTimeLimit() {
        return mSetDragTimeLimit;
    }
    public float GetSetDragColliderSize() {
        return mSetDragColliderSize;
    }
    public void UpdateSetDragColliderSize(float size) {
        mSetDragColliderSize = size;
    }
    public void UpdateSetDragTimeLimit(float time) {
        mSetDragTimeLimit =time;
    }
    #endregion

}
