/*
 * Shows a paged leaderboard per difficulty, plus the player's own rank. RankUI wraps one row,
 * cloned from the hidden "grid/clone" template, and caches its labels and sprites. A full Refresh
 * clears all rows and requests ranks rankStart to rankEnd. The paging Refresh, triggered when a
 * drag leaves the last row high enough, requests the next block and appends rows below the
 * existing ones. Each reply checks clearCount, so a reply that comes back after Clear has run is
 * thrown away instead of adding rows to a new list.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankUI
{
    /// <summary>
    /// The template must have children named labelGrade, labelRecord, labelUserName, spritBase and
    /// icon/spriteIcon, or FindChild returns null and GetComponent throws.
    /// </summary>
    public RankUI(GameObject clone)
    {
        gameObject = Creater.Clone(clone);
        transform = gameObject.transform;
        labelGrade = transform.FindChild("labelGrade").GetComponent<UILabel>();
        labelRecord = transform.FindChild("labelRecord").GetComponent<UILabel>();
        labelUserName = transform.FindChild("labelUserName").GetComponent<UILabel>();
        spritBase = transform.FindChild("spritBase").GetComponent<UISprite>();
        spritIcon = transform.FindChild("icon/spriteIcon").GetComponent<UISprite>();
    }

    public GameObject gameObject { get; set; }
    public Transform transform { get; set; }
    UILabel labelGrade { get; set; }
    UILabel labelRecord { get; set; }
    UILabel labelUserName { get; set; }
    public UISprite spritBase { get; set; }
    public UISprite spritIcon { get; set; }

    /// <summary>
    /// Only drops references. The row's GameObject is destroyed in RankingPopupEntity.Clear.
    /// </summary>
    ~RankUI()
    {
        gameObject = null;
        transform = null;
        labelGrade = null;
        labelRecord = null;
        labelUserName = null;
        spritBase = null;
        spritIcon = null;
    }

    public void SetBackgroundColor(Color color)
    {
        spritBase.color = color;
    }

    /// <summary>
    /// Recolors the three text labels only, leaving the background sprite alone.
    /// </summary>
    public void SetHighlightColor(Color color)
    {
        labelGrade.color = color;
        labelRecord.color = color;
        labelUserName.color = color;
    }

    public void SetGrade(string grade)
    {
        labelGrade.text = grade;
    }

    public void SetRecord(string record)
    {
        labelRecord.text = record;
    }

    public void SetName(string name)
    {
        labelUserName.text = name;
    }

    public void SetUserIcon(string iconName)
    {
        spritIcon.spriteName = iconName;
        spritIcon.MakePixelPerfect();
    }
}

public class RankingPopupEntity : BasePopupEntity
{
    /// <summary>
    /// The 0-based rank window last requested. Init sets 0 to 19 with pages of 20.
    /// </summary>
    public int rankStart;
    public int rankEnd;
    public int refreshUserCount;
    
    /// <summary>
    /// Stays false until the first drag ends, so the first drag-finish after Awake never loads a
    /// page. Nothing here sets it back to false.
    /// </summary>
    public bool isUpdate;

    // Raised by Clear, so a reply to a request sent before it is dropped.
    int clearCount;
    
    /// <summary>
    /// Rows in display order, so the last entry is the lowest row on screen.
    /// </summary>
    public List<RankUI> rankList;
    
    AnimationEntity loadingAnimationEntity;
    AnimationEntity rankAnimationEntity;

    string currentLocaleTap;
    string currentLevelTap;

    UILabel labelNoInternet;
    UILabel labelGrade;
    UILabel labelLocal;
    UILabel labelRecord;
    UILabel labelUserName;
    UISprite spriteUserIcon;

    UIScrollView rankScrollView;

    /// <summary>
    /// Cyan text color, used for the player's own panel and for the player's row in the list.
    /// </summary>
    Color MyRankTextColor = new Color(0.5f, 1f, 1f, 1f);

    public void OnDragFinished()
    {
        if (!isUpdate)
        {
            isUpdate = true;
        }
        else
        {
            if (isUpdate)
            {
                if (rankList.Count <= 0)
                {
                    return;
                }

                RankUI rankUIEntity = rankList[rankList.Count - 1];
                MyLogger.Log("rankUIEntity", rankUIEntity.transform.localPosition.ToString());
                MyLogger.Log("rankUIEntity", rankUIEntity.transform.position.ToString());
                // Converts the last row's world position into this popup's local space, so it can
                // be compared with the -221 threshold.
                Vector3 localPosition = gameObject.transform.InverseTransformPoint(rankUIEntity.transform.position);

                // When the bottom row sits above -221 locally, the next page is requested. After
                // the first load (0 to 19) this asks for 20 to 39, then 40 to 59, because the
                // paging Refresh adds refreshUserCount to rankEnd each time.
                if (-221 < localPosition.y)
                {
                    Refresh(currentLevelTap, currentLocaleTap, rankEnd + 1, rankEnd + refreshUserCount);
                }
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Init();
        LinkUI();
    }

    void Update()
    {
    }

    /// <summary>
    /// Activate calls this again, so reopening the popup starts from the first page.
    /// </summary>
    void Init()
    {
        rankStart = 0;
        rankEnd = 19;
        refreshUserCount = 20;
    }

    private void LinkUI()
    {
        rankList = new List<RankUI>();

        loadingAnimationEntity = AddComponent<AnimationEntity>("loadingLoop");
        rankAnimationEntity = AddComponent<AnimationEntity>("rankList");

        rankScrollView = GetComponent<UIScrollView>("rankList");
        rankScrollView.gameObject.SetActive(false);

        rankScrollView.onDragFinished += OnDragFinished;

        labelNoInternet = GetComponent<UILabel>("labelNoInternet");

        AddOnClickListener("btnExit", OnExitBtnClick);
        AddOnClickListener("spriteBackground", OnExitBtnClick);
        AddOnClickListener("tabRankDifficulty", "tabAdvanced", OnDifficultyTapClick);
        AddOnClickListener("tabRankDifficulty", "tabBeginner", OnDifficultyTapClick);
        AddOnClickListener("tabRankDifficulty", "tabExpert", OnDifficultyTapClick);

        labelGrade = GetComponent<UILabel>("userRank", "labelGrade");
        labelRecord = GetComponent<UILabel>("userRank", "labelRecord");
        labelUserName = GetComponent<UILabel>("userRank", "labelUserName");
        spriteUserIcon = GetComponent<UISprite>("userRank", "spriteIcon");
    }

    void OnAnimationFinishCallback(AnimationEntity animationEntity)
    {
        // Runs when "rankListAppear" finishes and hides the loading spinner.
        loadingAnimationEntity.gameObject.SetActive(false);
    }

    void Refresh(string level, string locale, int start, int end)
    {
        MyLogger.Yellow("Refresh " + level, locale);

        labelNoInternet.gameObject.SetActive(false);
        rankAnimationEntity.gameObject.SetActive(false);
        loadingAnimationEntity.gameObject.SetActive(true);

        // Captures the clear counter at send time. The check below drops the reply if Clear has
        // run since.
        int clearCountAtRequest = clearCount;
        PacketPackage.OnRecvCallback onRecvCallback;
        onRecvCallback = delegate(string error, PacketPackage packetPackage) {
            if (clearCountAtRequest != clearCount) return;
            if (error == PacketPackage.ErrorCode.OK)
            {
                RankRecvPacket rankRecvPacket = packetPackage.recvPacket as RankRecvPacket;

                loadingAnimationEntity.gameObject.SetActive(false);

                Transform parent = rankAnimationEntity.transform.FindChild("grid");
                UIGrid grid = parent.GetComponent<UIGrid>();

                // New rows are numbered after the existing ones so their positions carry on down
                // the grid. With 20 rows and a cellHeight of 50, the first new row gets index 20
                // at y = -1000.
                int currentRankSize = rankList.Count;
                for (int i = 0; i < rankRecvPacket.rankingList.Count; i++)
                {
                    RankUserInfo rankUserInfo = rankRecvPacket.rankingList[i];
                    int currentRank = currentRankSize + i;
                    float height = currentRank * grid.cellHeight;
                    RankUI rankUIEntity = CreateRankColumn(currentRank, rankUserInfo, new Vector3(0, -height, 0));
                    Vector3 localPosition = gameObject.transform.InverseTransformPoint(rankUIEntity.transform.position);
                    
                    MyLogger.Red("current" + currentRank.ToString(), localPosition.ToString() + " " + height.ToString());

                    rankList.Add(rankUIEntity);
                }

                // An empty name in myInfo is treated as "no ranking for me". The panel then shows
                // "-" for grade and record, with the local name and GetUserIconName(-1).
                if (string.IsNullOrEmpty(rankRecvPacket.myInfo.name))
                {
                    labelGrade.text = "-";
                    labelRecord.text = "-";
                    labelUserName.text = Me.instance.name;
                    spriteUserIcon.spriteName = Me.instance.GetUserIconName(-1);
                }
                else
                {
                    labelGrade.text = rankRecvPacket.myInfo.rank.ToString();
                    labelRecord.text = Defines.TimeTextFormatLaps(rankRecvPacket.myInfo.lapTime);
                    labelUserName.text = rankRecvPacket.myInfo.name;
                    int iconIndex = rankRecvPacket.myInfo.emblem;
                    spriteUserIcon.spriteName = Me.instance.GetUserIconName(iconIndex);
                }
                spriteUserIcon.MakePixelPerfect();
                labelGrade.color = labelUserName.color = labelRecord.color = MyRankTextColor;
                labelNoInternet.gameObject.SetActive(false);
                rankAnimationEntity.gameObject.SetActive(true);

                // CreateRankColumn activates the template to clone it, so it is hidden again once
                // all rows exist.
                rankAnimationEntity.transform.FindChild("grid/clone").gameObject.SetActive(false);
            }
            else
            {
                labelNoInternet.gameObject.SetActive(true);
                loadingAnimationEntity.gameObject.SetActive(false);
                MyLogger.Yellow("SERVER ERROR", "FAILED TO CONNECT");
            }
        };

        // rankEnd moves forward when the request is sent, not when the reply arrives. A second
        // drag before the reply therefore asks for the block after this one.
        rankEnd += refreshUserCount;
        NetworkRequestController.instance.RequestRank(level, locale, start, end, onRecvCallback);
    }

    void Refresh(string level, string locale)
    {
        MyLogger.Yellow("Refresh " + level, locale);
        // Clear runs first, which empties the rows and raises clearCount. Any page reply still in
        // flight is then dropped.
        Clear();

        labelNoInternet.gameObject.SetActive(false);
        rankAnimationEntity.gameObject.SetActive(false);
        loadingAnimationEntity.gameObject.SetActive(true);
        
        int clearCountAtRequest = clearCount;
        PacketPackage.OnRecvCallback onRecvCallback;
        onRecvCallback = delegate(string error, PacketPackage packetPackage) {
            if (clearCountAtRequest != clearCount) return;
            if (error == PacketPackage.ErrorCode.OK)
            {
                RankRecvPacket rankRecvPacket = packetPackage.recvPacket as RankRecvPacket;

                loadingAnimationEntity.gameObject.SetActive(false);

                Transform parent = rankAnimationEntity.transform.FindChild("grid");
                UIGrid grid = parent.GetComponent<UIGrid>();
                for (int i = 0; i < rankRecvPacket.rankingList.Count; i++)
                {
					RankUserInfo rankUserInfo = rankRecvPacket.rankingList[i];

					// Rows start from index 0 here, because the list was just cleared.
					float height = i * grid.cellHeight;
                    RankUI rankUIEntity = CreateRankColumn(i, rankUserInfo, new Vector3(0, -height, 0));
                    rankList.Add(rankUIEntity);
                }

                if (string.IsNullOrEmpty(rankRecvPacket.myInfo.name))
                {
                    labelGrade.text = "-";
                    labelRecord.text = "-";
                    labelUserName.text = Me.instance.name;
                    spriteUserIcon.spriteName = Me.instance.GetUserIconName(-1);
                }
                else
                {
                    labelGrade.text = rankRecvPacket.myInfo.rank.ToString();
                    labelRecord.text = Defines.TimeTextFormatLaps(rankRecvPacket.myInfo.lapTime);
                    labelUserName.text = rankRecvPacket.myInfo.name;
                    int iconIndex = rankRecvPacket.myInfo.emblem;
                    spriteUserIcon.spriteName = Me.instance.GetUserIconName(iconIndex);
                }
                spriteUserIcon.MakePixelPerfect();
                labelGrade.color = labelUserName.color = labelRecord.color = MyRankTextColor;
                labelNoInternet.gameObject.SetActive(false);
                rankAnimationEntity.gameObject.SetActive(true);

                // Resets the scroll view, then moves it by minus its local position to bring the
                // list back to its origin before the appear animation plays.
                rankAnimationEntity.gameObject.GetComponent<UIScrollView>().ResetPosition();
                Vector3 delta = -rankAnimationEntity.transform.localPosition;
                rankAnimationEntity.gameObject.GetComponent<UIScrollView>().MoveRelative(delta);
                rankAnimationEntity.transform.FindChild("grid/clone").gameObject.SetActive(false);
                rankAnimationEntity.Play("rankListAppear", OnAnimationFinishCallback, true);
            }
            else
            {
                labelNoInternet.gameObject.SetActive(true);
                loadingAnimationEntity.gameObject.SetActive(false);
                MyLogger.Yellow("SERVER ERROR", "FAILED TO CONNECT");
            }
        };
        MyLogger.Log("dd", rankStart.ToString() + " " + rankEnd.ToString());
        NetworkRequestController.instance.RequestRank(level, locale, rankStart, rankEnd, onRecvCallback);
    }

    /// <summary>
    /// rank is the 0-based row position, not the server's rank value, which goes into the grade
    /// label instead.
    /// </summary>
    RankUI CreateRankColumn(int rank, RankUserInfo rankInfo, Vector3 localPosition)
    {
        Transform rankClone = rankAnimationEntity.transform.FindChild("grid/clone");
        rankClone.gameObject.SetActive(true);
        RankUI rankUIEntity = new RankUI(rankClone.gameObject);
        rankUIEntity.transform.parent = rankClone.transform.parent;
        rankUIEntity.transform.localPosition = localPosition;
        rankUIEntity.transform.localScale = Vector3.one;

        rankUIEntity.SetName(rankInfo.name);
        rankUIEntity.SetRecord(Defines.TimeTextFormatLaps(rankInfo.lapTime));
        rankUIEntity.SetGrade(rankInfo.rank.ToString());

        int iconIndex = rankInfo.emblem;
        rankUIEntity.SetUserIcon(Me.instance.GetUserIconName(iconIndex));

        // Only the top three rows get a white tint, fading from alpha 0.11 to 0.07 to 0.03. Every
        // other row hides its background sprite.
        switch (rank)
        {
            case 0:
                rankUIEntity.SetBackgroundColor(new Color(1, 1, 1, 0.11f));
                break;
            case 1:
                rankUIEntity.SetBackgroundColor(new Color(1, 1, 1, 0.07f));
                break;
            case 2:
                rankUIEntity.SetBackgroundColor(new Color(1, 1, 1, 0.03f));
                break;
            default:
                rankUIEntity.spritBase.gameObject.SetActive(false);
                break;
        }

        // The stored rank for the current difficulty is 1-based, so a stored 5 highlights row
        // position 4.
        if (rank == Me.instance.rankList[GameInfo.instance.GetDifficultyIndex(currentLevelTap)] - 1)
        {
            rankUIEntity.SetHighlightColor(MyRankTextColor);
        }

        // Names the row object after its position.
        rankUIEntity.gameObject.name = rank.ToString();

        return rankUIEntity;
    }

    public override void Activate(int layerIndex, PopupParam popupParam = null, PopupController.PopupCallback Callback = null, string animationName = "default")
    {
        Init();
        // Locale is fixed to Korean here, and the first load uses it too.
        currentLocaleTap = Defines.KOREAN;
        // popupParam must be non-null with stageInfo, because the stage id is used as the
        // difficulty key for the first request.
        currentLevelTap = popupParam.stageInfo.stage_id;
        MyLogger.Red("Activate---", currentLevelTap);
        base.Activate(layerIndex, popupParam, Callback, "popupAppear");
        // The list request goes out before the matching tab is switched on.
        Refresh(currentLevelTap, Defines.KOREAN);
        SelectInitialTab(currentLevelTap);
    }

    public void Start()
    {
        MyLogger.Red("Start-----", currentLevelTap);
    }

    public override void DeactivateWithCallback(string animationName = "default")
    {
        base.DeactivateWithCallback("popupDisappear");
        // Clear comes after the disappear animation has started. It removes all rows and
        // invalidates any reply still pending.
        Clear();
    }

    void OnExitBtnClick(GameObject btn)
    {
        popupParameter = new PopupParam(Defines.POPUP_RESPONSE_CLOSE);
        SoundController.instance.Play(SoundName.UI_CLOSE, true, null, false);
        PopupController.instance.Close(popupName);

        UIToggle.GetActiveToggle(1).value = false;
        MyLogger.Log("DEBUG", "OnExitBtnClick is clicked");
    }

    void OnDifficultyTapClick(GameObject btn)
    {
		// Each tab sets the level key and marks its index (0, 1 or 2) as viewed. A button with any
		// other name keeps the current level and refreshes it again.
		if (btn.name == "tabBeginner")
		{
			currentLevelTap = Defines.GAME_LEVEL_BEGINNER;
			Me.instance.SetCheckedRanking(0);
		}
		else if (btn.name == "tabAdvanced")
		{
			currentLevelTap = Defines.GAME_LEVEL_ADVANCED;
			Me.instance.SetCheckedRanking(1);
		}
		else if (btn.name == "tabExpert")
		{
			currentLevelTap = Defines.GAME_LEVEL_EXPERT;
			Me.instance.SetCheckedRanking(2);
		}
		
		// Once all three tabs have been viewed, the MY_PLACE achievement is set.
		if (Me.instance.IsUserCheckedEveryRanking())
		{
			Me.instance.SetCompeletedAchievement((int)AchievementName.MY_PLACE, true);
		}
		
		MyLogger.Red(currentLevelTap, currentLocaleTap);
		Refresh(currentLevelTap, currentLocaleTap);
    }

    public void Clear()
    {
        // Destroys every row object and empties the list. rankStart and rankEnd stay as they are,
        // since only Init resets them.
        for (int i = 0; i < rankList.Count; i++)
        {
            Destroy(rankList[i].gameObject);
        }
        rankList.Clear();
        clearCount++;
    }

    public void SelectInitialTab(string difficulty)
    {
        UIToggle[] difficultyTab = new UIToggle[3];
        // Expects an index from 0 to 2 in the order beginner, advanced, expert, matching the array
        // filled below. Any other value throws.
        int index = GameInfo.instance.GetDifficultyIndex(difficulty);

        difficultyTab[0] = GetComponent<UIToggle>("tabRankDifficulty", "tabBeginner");
        difficultyTab[1] = GetComponent<UIToggle>("tabRankDifficulty", "tabAdvanced");
        difficultyTab[2] = GetComponent<UIToggle>("tabRankDifficulty", "tabExpert");

        difficultyTab[index].value = true;
    }
}
