/*
 * Shows the end-of-run result: the lap time against the previous and best times, an animated
 * experience and IQ gain, the server rank, and an occasional interstitial ad. Activate drives the
 * sequence. UpdateUI fills labels from the stage data as it was before the run, then starts a
 * coroutine chain that counts up the earned experience, bounces a highlight sprite, and tweens the
 * total experience and the gauge. In parallel, a rank update request's callback swaps the loading
 * state for the rank display. The ad countdown lives in a static counter shared by all
 * activations, and the input-blocking panel raised for an ad is lowered when the bar animation
 * ends.
 */
using System.Collections;

using UnityEngine;
using GoogleMobileAds.Api;
public class ResultPopupEntity : BasePopupEntity
{
    // ui objects
    private const float SPRITE_INITIAL_POSITION = -40f;
    /// <summary>
    /// Duration in seconds of the highlight sprite's rise.
    /// </summary>
    private const float BAR_MOVING_ANIMATION_PERIORD = 0.5f;
	private Transform loadingLoopArrow;
    private Transform spriteGageTransform;
    private Transform pointTransform;
    /// <summary>
    /// True while StartBarMoveAnimation is waiting; OnMoveUpAnimationFinish clears it, which lets
    /// the experience coroutine chain go on.
    /// </summary>
    private bool isPointBarSpriteAnimationDone;
    /// <summary>
    /// Set by UpdateUI on each activation and cleared by the first accepted retry tap, so a retry
    /// can start only once per showing.
    /// </summary>
    private bool isRetryBtnEnabled;
    private UILabel labelExp;
    private UILabel labelClear;
    private UILabel labelDifficulty;
    private UILabel labelRank;
    private UILabel labelTime;
    private UILabel labelBefore;
    private UILabel labelBest;
    private UILabel labelUser;
	private UISprite userSpriteIcon;
    private UILabel labelCurruntExp;
    private UILabel labelEarnedExp;
    private UILabel labelBeforeDifference;
    private Animation animationNewRecord;
    private UISprite spriteRankArrow;
    private AnimationEntity iqUpEffect;
    private AnimationEntity rankAnimation;
    private AnimationEntity loadingLoop;
    private Transform newAchievementIcon;

    // for admob
    private InterstitialAd interstitial;
    /// <summary>
    /// Set when Activate schedules an ad; read and cleared after the bar animation finishes.
    /// </summary>
    private bool isTimeToShowAd;
    /// <summary>
    /// Static, so the count carries across activations and instances. Each Activate adds 25 and
    /// compares it with a roll of 0 to 99, which gives these chances: 0 (never) on the first
    /// showing, then 25, 50 and 75 percent, and from the fifth showing a value of 100 always wins.
    /// Showing the ad resets it to -25, so the next activation starts again at 0.
    /// </summary>
    private static int adCount = -25;


    protected override void Awake()
    {
        base.Awake();
        LinkUI();
    }

    private void LinkUI()
    {
        // The "new" marker under the achievement button, toggled by UpdateAchievementStatus.
        newAchievementIcon = GetComponent<Transform>("btnAchievement", "new");

        userSpriteIcon = GetComponent<UISprite>("User Panel", "spriteIcon");
        userSpriteIcon.spriteName = Me.instance.GetUserIconName(-1);
        userSpriteIcon.MakePixelPerfect();

        // The panel that blocks input starts hidden; SetButtonsBlocked shows it only while an ad
        // is pending.
        GetComponent<Transform>("AdCollision Panel").gameObject.SetActive(false);
        spriteRankArrow = GetComponent<UISprite>("spriteRankArrow");
        labelTime = GetComponent<UILabel>("labelTime");
        labelBefore = GetComponent<UILabel>("labelBefore");
        labelBest = GetComponent<UILabel>("labelBest");
        labelUser = GetComponent<UILabel>("labelUser");
        labelCurruntExp = GetComponent<UILabel>("labelCurruntExp");
        labelEarnedExp = GetComponent<UILabel>("labelEarnedExp");
        labelRank = GetComponent<UILabel>("rank", "labelRank");
        labelBeforeDifference = GetComponent<UILabel>("labelBeforeDifference");
        labelClear = GetComponent<UILabel>("tabClear", "labelClear");
        labelDifficulty = GetComponent<UILabel>("tabDifficulty", "labelDifficulty");
        animationNewRecord = GetComponent<Animation>("labelNewRecord");

        loadingLoopArrow = FindChild("loadingLoop", "loadingLoopArrow").transform;
        spriteGageTransform = FindChild("exp", "spriteGage").transform;
        labelExp = GetComponent<UILabel>("exp", "labelExp");

        pointTransform = FindChild("expHighlight", "sprite").transform;

        // Each effect object gets an AnimationEntity, is set up and starts hidden. iqUpEffect
        // appears when the total tween crosses an IQ threshold, and rank appears once the rank
        // reply arrives.
        iqUpEffect = AddComponent<AnimationEntity>("contents", "iqUpEffect");
        iqUpEffect.SetAnimationEntity();
        iqUpEffect.gameObject.SetActive(false);

        rankAnimation = AddComponent<AnimationEntity>("contents", "rank");
        rankAnimation.SetAnimationEntity();
        rankAnimation.gameObject.SetActive(false);

        loadingLoop = AddComponent<AnimationEntity>("contents", "loadingLoop");
        loadingLoop.SetAnimationEntity();
        loadingLoop.gameObject.SetActive(false);

        // 순위 상승 하락 기호
        spriteRankArrow.gameObject.SetActive(false);

        // add click listener
        AddOnClickListener("btnMenu", OnMenuClick);
        AddOnClickListener("btnRetry", OnRetryClick);
        AddOnClickListener("btnRank", OnRankClick);
        AddOnClickListener("btnAchievement", OnAchievementClick);
        AddOnClickListener("hiddenMolaMola", OnHiddenMolaMolaClick);
        AddOnClickListener("btnSocial", OnSocialSharingClick);
    }

    /// <summary>
    /// Must run before Activate writes the new lap time and play count: it shows the stage's
    /// previous times and adds 1 to the old play count for the clear label. It captures saved,
    /// earned and total experience before storing the new totals on userInfo, so the animations
    /// tween from the pre-run values even though the user data already holds the result.
    /// </summary>
    private void UpdateUI(PopupParam popupParam)
    {
        StageInfo currentPlayingStageInfo = popupParam.stageInfo;
        SimpleUserInfo userInfo = popupParam.userInfo;

        SetLapTimeUI(popupParam.currentTime, currentPlayingStageInfo.before_lap_time,
            currentPlayingStageInfo.best_lap_time);

        long savedExp = userInfo.GetExp();
        // currentExp is the saved amount plus the earned amount, e.g. 1200 + 300 = 1500. That is
        // where the total tween ends and what is stored below.
        long earnedExp = currentPlayingStageInfo.GetEarnedExp(userInfo.GetIQ(), popupParam.currentTime);
        long currentExp = userInfo.GetExp() + earnedExp;
        long totalExpForThisIQ = GameInfo.instance.GetLevelUpTotalExp(userInfo.GetIQ());

        if (GameSystemInfo.instance.IsEveryplayEnabled())
        {
            Everyplay.SetMetadata("score", "Your Lap time is " + popupParam.currentTime);
        }

		labelBefore.text = Defines.TimeTextFormat(currentPlayingStageInfo.before_lap_time);
        labelTime.text = Defines.TimeTextFormat(popupParam.currentTime);
        labelRank.text = Defines.RankTextFormat(userInfo.rank);
        labelUser.text = Defines.IQTextFormat(Me.instance.GetIQ()) + " " + Defines.NameTextFormat(Me.instance.name);
        labelCurruntExp.text = "[7e92a0]" + Defines.ExpTextFormat(savedExp) + " / " + Defines.ExpTextFormat(totalExpForThisIQ) + " Exp[-]";
        // Starts at 0 and is counted up by SetEarnExpAsync once the coroutine chain runs.
        labelEarnedExp.text = "0";
        labelClear.text = Defines.PlayCountTextFormat(currentPlayingStageInfo.play_count + 1);
		labelDifficulty.text = Defines.DifficultyTextFormat(Me.instance.lastPlayedStageId);

		iqUpEffect.gameObject.SetActive(false);
        // Returns the highlight sprite to its start, so a popup reopened after an earlier run
        // begins from rest.
        pointTransform.localPosition = new Vector3(0, SPRITE_INITIAL_POSITION, 0);

        UpdateExpUIAsync(savedExp, currentExp, earnedExp);
        // The gauge shows the pre-run progress until SetTotalExpAsync starts redrawing it.
        SetGageSprite(savedExp, userInfo.GetIQ());

        // turn on retry btn
        isRetryBtnEnabled = true;

        // save user data
        userInfo.SetTotalExp(currentExp);
        // The new IQ is derived from the new total through GameInfo.GetIQ.
        userInfo.SetIQ(GameInfo.instance.GetIQ(currentExp));
    }

    private void SetLapTimeUI(float currentTime, float beforeLapTime, float bestLapTime)
    {
        // Example: current 12.0 and before 15.0 give a difference of -3. That takes the faster
        // branch, which prints "-" with the negated value 3. A slower time gets "+" with the
        // difference; an equal time prints the zero difference with no sign or color tag.
        float difference = currentTime - beforeLapTime;

        if (beforeLapTime > currentTime)
        {
			labelBeforeDifference.text = "[65bcf3]-" + Defines.TimeTextFormat(-difference) + "[-]";

        }
        else if (beforeLapTime < currentTime)
        {
            labelBeforeDifference.text = "[ff9898]+" + Defines.TimeTextFormat(difference) + "[-]";
        }
        else
        {
            labelBeforeDifference.text = Defines.TimeTextFormat(difference);
        }

        // A best time of 0 means there is no record yet, so a first clear also counts as a new
        // record and shows the current time. OLYMPIC_RECORD is granted only when an existing
        // record is beaten.
        if (currentTime < bestLapTime || bestLapTime == 0f)
        {
            animationNewRecord.gameObject.SetActive(true);
            animationNewRecord.Play();

            if (bestLapTime != 0f)
            {
                Me.instance.SetCompeletedAchievement((int)AchievementName.OLYMPIC_RECORD);
            }

            labelBest.text = Defines.TimeTextFormat(currentTime);
        }
        else
        {
            // Stopped and hidden explicitly because the object may still be active from an earlier
            // showing of this popup.
            animationNewRecord.Stop();
            animationNewRecord.gameObject.SetActive(false);
            labelBest.text = Defines.TimeTextFormat(bestLapTime);
        }
    }

    public override void Activate(int layerIndex, PopupParam popupParam = null, PopupController.PopupCallback Callback = null, string animationName = "default")
    {
        // The base animation is always "default", whatever the caller passes.
        base.Activate(layerIndex, popupParam, Callback, "default");

        UpdateUI(popupParam);

        // for ad
        adCount += 25;
        // An integer from 0 to 99; adCount must exceed it for an ad to be scheduled.
        int probability = UnityEngine.Random.Range(0, 100);

        if (adCount > probability)
        {
            MyLogger.Blue("Activate", "( probability : " + probability + ", adCount : " + adCount + " )");
            // Any earlier interstitial is destroyed before a new one is made, so the popup holds
            // at most one.
            if (interstitial != null) interstitial.Destroy();
            interstitial = new InterstitialAd("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID");
            AdRequest request = new AdRequest.Builder().Build();
            interstitial.LoadAd(request);
            isTimeToShowAd = true;
            // Input stays blocked until OnMoveUpAnimationFinish shows the ad and unblocks it.
            SetButtonsBlocked(true);
        }

        // Runs when the rank reply arrives. On success it compares the server rank with the rank
        // stored for this difficulty, updates the stored rank and sets the arrow; on error it
        // shows "--". Both paths then hide loadingLoop and show the rank animation.
        PacketPackage.OnRecvCallback callback = (error, packetPackage) => 
            {
                if (error == PacketPackage.ErrorCode.OK)
                {
                    RankUpdateRecvPacket rankUpdateRecvPacket = packetPackage.recvPacket as RankUpdateRecvPacket;

                    SimpleUserInfo currentPlayingUserInfo = popupParam.userInfo;
                    int currentPlayingDifficultyIndex = popupParam.stageInfo.GetDifficultyIndex(null);

                    loadingLoopArrow.gameObject.SetActive(false);
                    spriteRankArrow.gameObject.SetActive(false);

                    int currentRank = currentPlayingUserInfo.rankList[currentPlayingDifficultyIndex];

                    // A negative stored rank is treated as 0 from here on.
                    if (currentRank < 0) currentRank = 0;
                    MyLogger.Yellow("OnRecvRankUpdate", "currentRank : " + currentRank);
                    
                    // A server rank of 0 leaves the stored rank list untouched and shows the
                    // existing rank.
                    if (rankUpdateRecvPacket.rank == 0)
                    {
                        labelRank.text = Defines.RankTextFormat(currentRank);
                    }
                    else
                    {
                        // Example: stored 10 and new 7 give -3, which shows "rankArrowUp". Stored
                        // 7 and new 10 give +3, which picks "rankArrowDown", but that arrow is
                        // shown only if the stored rank was not 0. A variation of 0 leaves the
                        // arrow hidden.
                        int rankVariation = rankUpdateRecvPacket.rank - currentRank;

                        MyLogger.Yellow("OnRecvRankUpdate", "rankVariation : " + rankVariation);

                        // Stored so the next result compares against this rank.
                        currentPlayingUserInfo.rankList[currentPlayingDifficultyIndex] = rankUpdateRecvPacket.rank;

                        if (rankVariation > 0)
                        {
                            if (currentRank != 0)
                            {
                                spriteRankArrow.gameObject.SetActive(true);
                            }
                            spriteRankArrow.spriteName = "rankArrowDown";
                        }
                        else if (rankVariation < 0)
                        {
                            spriteRankArrow.gameObject.SetActive(true);
                            spriteRankArrow.spriteName = "rankArrowUp";
                        }

                        labelRank.text = Defines.RankTextFormat(rankUpdateRecvPacket.rank);
                    }
                }
                else
                {
                    labelRank.text = "--";
                    spriteRankArrow.gameObject.SetActive(false);
                }
                MyLogger.Log("popupParam.stageInfo",popupParam.stageInfo.stage_id);
                loadingLoop.gameObject.SetActive(false);
                rankAnimation.gameObject.SetActive(true);
                MyLogger.Yellow("OnRecvRankUpdate", "previous best record" + popupParam.stageInfo.best_lap_time);
                MyLogger.Yellow("OnRecvRankUpdate", "current record" + popupParam.currentTime);
            };

        // These stage updates come after UpdateUI has already read the old lap times and play
        // count.
        StageInfo currentPlayingStageInfo = popupParam.stageInfo;

        // The rank request carries the lap time converted to milliseconds.
        long ms = Defines.TimeToMilliseconds(popupParam.currentTime);

        NetworkRequestController.instance.RequestRankUpdate(currentPlayingStageInfo.stage_id, Defines.KOREAN,ms , 0, callback);
        currentPlayingStageInfo.UpdateLapTime(popupParam.currentTime);
        currentPlayingStageInfo.IncreasePlayCount();

        // Achievements are applied first, so the refresh right after can show the new-achievement
        // marker at once.
        ApplyAchievement(popupParam);
        UpdateAchievementStatus();
        CheckAndStartTutorial();
        ShowReviewPopup(currentPlayingStageInfo);

        // Moves the hidden button to a new random spot on each activation.
        RandomizeHiddenRummyrummy();
        BaseController.instance.SetEffectCameraStatus(true);
    }

    private void ShowReviewPopup(StageInfo stageInfo)
    {
        int totalPlayCount = GameInfo.instance.GetTotalPlayedCount();
        // The popup is eligible whenever the total play count is a multiple of the interval, e.g.
        // every 10th play with an interval of 10. A count of 0 also qualifies.
        bool isReviewablePlayCount = (totalPlayCount % Defines.INTERVAL_USER_REVIEW == 0);

        // 리뷰 하지 않았고
        if (Me.instance.IsGameReviewed() == false && Me.instance.IsUserDeclinedToReview() == false &&
            isReviewablePlayCount)
        {
            // 큰 리뷰 창 띄우기
            PopupController.PopupCallback reviewPopupCallback = (string response, PopupParam popup) =>
            {
                // Any response other than accept, including a plain close, records a decline. Once
                // either flag is set, the condition above keeps this popup from opening again, and
                // the choice is saved right away.
                if (response == Defines.POPUP_RESPONSE_ACCEPT)
                {
                    Me.instance.UserReviewedThisGame();
                }
                else
                {
                    Me.instance.UserDeclinedToReview();
                }

                DataSaver.instance.SaveUserData();
            };

            PopupController.instance.Open("Review Popup Panel", null, reviewPopupCallback);
        }
    }

    private void CheckAndStartTutorial()
    {
        // Only at tutorial step 2. The step is incremented and saved before the tutorial is
        // created, so a later activation won't start it again.
        if (Me.instance.currentTutorial == 2)
        {
            // change the tutorial status
            Me.instance.currentTutorial++;
            DataSaver.instance.SaveUserData();

            TutorialManager.instance.CreateTutorial(Defines.TUTORIAL_RESULT_PATH, null);
        }
    }

    public override void DeactivateWithCallback(string animationName = "default")
    {
        UpdateAchievementStatus();

        base.DeactivateWithCallback("default");
        // Stops the experience coroutine chain if the popup closes partway through the animation.
        StopAllCoroutines();

    }


    private void OnMenuClick(GameObject btn)
    {
        // This is the component's enabled flag. Clearing it makes the first menu tap win and also
        // turns off the retry, rank and achievement handlers, which all check it.
        if (enabled)
        {
            enabled = false;
            CommonLoadingController.instance.StartLoadingAnimation(eGAME_SCENE.Title_Ad, false);
        }
    }

    private void OnRetryClick(GameObject btn)
    {
        if (enabled && isRetryBtnEnabled)
        {
            isRetryBtnEnabled = false;
            CommonLoadingController.instance.StartLoadingAnimation(eGAME_SCENE.Game_Ad, true, Retry);
        }
    }

    private void OnRankClick(GameObject btn)
    {
        if (enabled)
        {
            PopupParam popupParameter = new PopupParam();
            // The rank panel opens for the last played stage; its close callback does nothing.
            popupParameter.stageInfo = GameInfo.instance.GetStageInfo(Me.instance.lastPlayedStageId);

            PopupController.PopupCallback callback = (string response, PopupParam popupParam) =>
            {

            };

            PopupController.instance.Open("Rank Panel", popupParameter, callback);
        }
    }

    private void OnAchievementClick(GameObject btn)
    {
        if (enabled)
        {
            PopupController.PopupCallback callback = (string response, PopupParam popupParam) =>
            {
                // After the achievement panel closes, the marker is refreshed and the user data
                // saved.
                UpdateAchievementStatus();
                DataSaver.instance.SaveUserData();
            };

            PopupController.instance.Open("Achievement Panel", null, callback);
        }
    }

    private void Retry()
    {
        // GAME_REPLAY is placed in popupParameter before the close, so it goes out with the
        // popup's result.
        popupParameter = new PopupParam(Defines.GAME_REPLAY);
        PopupController.instance.Close(popupName);
    }

    private void OnMoveUpAnimationUpdate(float fValue)
    {
        float iqUpEffectMoveDistance = 50;

        // fValue runs from 0 to 1 under easeOutBack, which overshoots past 1 before settling. At 1
        // the sprite sits at -40 + 50 = 10.
        float moveDistance = iqUpEffectMoveDistance * fValue;

        pointTransform.localPosition = new Vector3(0, SPRITE_INITIAL_POSITION + moveDistance, 0);
    }

    private void OnMoveUpAnimationFinish()
    {
        // Releases the wait loop in StartBarMoveAnimation, which lets SetTotalExpAsync begin.
        isPointBarSpriteAnimationDone = false;

        if (GameSystemInfo.instance.IsEveryplayEnabled())
        {
            Everyplay.SetMetadata("level", "Your IQ is " + Me.instance.GetIQ());

            if (Everyplay.IsRecording())
            {
                Everyplay.StopRecording();
                MyLogger.Red("OnMoveUpAnimationFinish.IsRecording", "StopRecording");
            }
            else
            {
                MyLogger.Red("OnMoveUpAnimationFinish.WasntRecording", "--");
            }
        }

        // The ad is shown only if Activate scheduled one; the buttons are unblocked either way.
        if (isTimeToShowAd)
        {
            CheckAndStartFullscreenAD();
        }

        SetButtonsBlocked(false);


    }

    private void CheckAndStartFullscreenAD()
    {
        MyLogger.Blue("CheckAndStartFullscreenAD", "( adCount : " + adCount + " )");

        GameController.instance.ShowInterstitialAd();

        // Resetting to -25 means the next Activate brings it to 0, which cannot beat any roll.
        adCount = -25;
        isTimeToShowAd = false;
    }

    private void SetButtonsBlocked(bool blocked)
    {
        GetComponent<Transform>("AdCollision Panel").gameObject.SetActive(blocked);
    }

    private IEnumerator StartBarMoveAnimation()
    {
        // The flag is set before the tween starts; the loop below yields one frame at a time until
        // the finish callback clears it.
        isPointBarSpriteAnimationDone = true;
        pointTransform.localPosition = new Vector3(0, SPRITE_INITIAL_POSITION, 0);

        float fTime = BAR_MOVING_ANIMATION_PERIORD;
        float fValueFrom = 0;
        float fValueTo = 1;

        LeanTween
            .value(gameObject, OnMoveUpAnimationUpdate, fValueFrom, fValueTo, fTime)
            .setOnComplete(OnMoveUpAnimationFinish)
            .setEase(LeanTweenType.easeOutBack);

        while (isPointBarSpriteAnimationDone)
        {
            yield return null;
        }
    }

    private void SetGageSprite(long currentUserExp, int currentIQ)
    {
        // Progress within the current level. Example: thresholds of 1000 for IQ-1 and 1500 for IQ,
        // with 1200 experience, give 200 / 500 = 0.4. That shows "40%" and scales the gauge's x to
        // 0.4.
        long levelTotalExp = GameInfo.instance.GetLevelUpTotalExp(currentIQ) - GameInfo.instance.GetLevelUpTotalExp(currentIQ - 1);
        long userLevelExp = currentUserExp - GameInfo.instance.GetLevelUpTotalExp(currentIQ - 1);
        // The cast to double avoids integer division, which would truncate every partial level to
        // 0.
        float percent = (float)((double)userLevelExp / levelTotalExp);
        labelExp.text = string.Format("{0}%", (int)(percent * 100));
        spriteGageTransform.localScale = new Vector3(percent, spriteGageTransform.localScale.y, spriteGageTransform.localScale.z);
    }

    /// <summary>
    /// Counts the earned label up from 0 through StartTween, then rewrites it with the exact final
    /// value in the settled color.
    /// </summary>
    private IEnumerator SetEarnExpAsync(long updatedPoint, float period = Defines.TWEEN_DEFAULT_PERIOD)
    {
        long from = 0;
        long to = updatedPoint;

        System.Action<long, float> UpdateAction = (updatedPointAmount, updatedExpAmountFloat) =>
        {
            labelEarnedExp.text = "[378fc6]+" + Defines.ExpTextFormat(updatedPointAmount) + " Exp[-]";
        };

        yield return StartCoroutine(StartTween(from, to, period, UpdateAction));

        labelEarnedExp.text = "[7e92a0]+" + Defines.ExpTextFormat(updatedPoint) + " Exp[-]";
    }

    private IEnumerator SetTotalExpAsync(long savedExp, long updatedExp, float period = Defines.TWEEN_DEFAULT_PERIOD)
    {
        long from = savedExp;
        long to = updatedExp;

        int savedIQ = GameInfo.instance.GetIQ(savedExp);
        // savedTotalExp starts as the level-up total for the starting IQ; each tween step compares
        // the tweened value with it.
        long savedTotalExp = GameInfo.instance.GetLevelUpTotalExp(savedIQ);

        System.Action<long, float> UpdateAction = (updatedExpAmount, updatedExpAmountFloat) =>
        {
            int currentIQ = GameInfo.instance.GetIQ(updatedExpAmount);
            long currentTotalExp = GameInfo.instance.GetLevelUpTotalExp(currentIQ);

            // When a step reaches the stored threshold, the IQ label is updated and the effect
            // plays. The threshold is then replaced by the current step's level total, so later
            // steps compare against the level reached.
            if (updatedExpAmount >= savedTotalExp)
            {
                labelUser.text = Defines.IQTextFormat(currentIQ) + " " + Defines.NameTextFormat(Me.instance.name);

                iqUpEffect.gameObject.SetActive(true);
                iqUpEffect.Play("iqUpEffect");
            }
            savedTotalExp = currentTotalExp;

            SetGageSprite(updatedExpAmount, currentIQ);
            labelCurruntExp.text = "[378fc6]" + Defines.ExpTextFormat(updatedExpAmount) + " / " + Defines.ExpTextFormat(currentTotalExp) + " Exp[-]";


        };

        yield return StartCoroutine(StartTween(from, to, period, UpdateAction));
    }

    /// <summary>
    /// The three stages run strictly in order; each waits for the one before it to finish.
    /// </summary>
    private IEnumerator SetExpUI(long savedExp, long earnedExp, long totalExp)
    {
        yield return StartCoroutine(SetEarnExpAsync(earnedExp));
        yield return StartCoroutine(StartBarMoveAnimation());
        yield return StartCoroutine(SetTotalExpAsync(savedExp, totalExp));
    }

    private void UpdateExpUIAsync(long savedExp, long currentExp, long earnedExp)
    {
        // currentExp is passed as SetExpUI's totalExp argument, the end value of the total tween.
        StartCoroutine(SetExpUI(savedExp, earnedExp, currentExp));
    }

    private void UpdateAchievementStatus()
    {
        newAchievementIcon.gameObject.SetActive(Me.instance.IsAnyAchievementRecentlyCompleted());
    }

    // 몰라몰라를 누르면 몰라몰라 이펙트가 등장한다.
    private void OnHiddenMolaMolaClick(GameObject btn)
    {
        // Plays the hidden animation once, then hides the button when it finishes.
        AnimationEntity ani = GetComponent<AnimationEntity>("hiddenMolaMola");

        AnimationEntity.OnAnimationFinishDelegate OnAnimationFinish = (animationEntity) =>
        {
            ani.gameObject.SetActive(false);
        };

        ani.Play("hiddenMolaMola", OnAnimationFinish);
    }



    private void RandomizeHiddenRummyrummy()
    {
        Transform RummyrummyButton = GetComponent<Transform>("hiddenMolaMola");
        BoxCollider ButtonCollider = GetComponent<BoxCollider>("hiddenMolaMola");
        // A random local position within plus or minus the screen size, minus half the collider.
        // Example: width 800 and collider width 100 give x between -750 and 750.
        float xPos = Random.Range((-Screen.width) + ButtonCollider.size.x / 2,
            Screen.width - ButtonCollider.size.x / 2);
        float yPos = Random.Range((-Screen.height) + ButtonCollider.size.y / 2,
            Screen.height - ButtonCollider.size.y / 2);

        RummyrummyButton.localPosition = new Vector3(xPos, yPos, 0);
    }

    // share button
    private void OnSocialSharingClick(GameObject btn)
    {
        if (GameSystemInfo.instance.IsEveryplayEnabled())
        {
            // Any running recording is stopped before the sharing modal opens; the achievement is
            // granted when the modal is shown. With Everyplay disabled, a message panel opens
            // instead.
            if (Everyplay.IsRecording())
            {
                Everyplay.StopRecording();
                MyLogger.Red("EVERYPLAY", "StopRecording");
            }
            Everyplay.ShowSharingModal();
            MyLogger.Red("EVERYPLAY", "SHOW SHARING MODAL");

            Me.instance.SetCompeletedAchievement((int)AchievementName.EVERYPLAY);
        }
        else
        {
            PopupController.instance.Open("Everyplay Message Panel");
        }
    }


    private void ApplyIQAchievement()
    {
        int currentIQ = Me.instance.GetIQ();

        // The thresholds are cumulative: IQ 120 earns GETTING_SMARTER and HUMAN_BEING but not
        // SUPERB.
        if (currentIQ >= 90) Me.instance.SetCompeletedAchievement((int)AchievementName.GETTING_SMARTER);
        if (currentIQ >= 100) Me.instance.SetCompeletedAchievement((int)AchievementName.HUMAN_BEING);
        if (currentIQ >= 130) Me.instance.SetCompeletedAchievement((int)AchievementName.SUPERB);
    }

    private void ApplyEasyDiffcultyAchievement(StageInfo stageInfo, SimpleUserInfo userInfo, float elapsedTime)
    {
        userInfo.SetCompeletedAchievement((int)AchievementName.START_BRAIN_EXERCISE);
        userInfo.SetCompeletedAchievement((int)AchievementName.PIECE_OF_CAKE);

        // The first two are granted on every beginner clear. The timed ones use strict less-than,
        // so 4.0 seconds earns AVERAGE and FASTER but not FAST_N_FURIOUS.
        if (elapsedTime < 15f) userInfo.SetCompeletedAchievement((int)AchievementName.AVERAGE);
        if (elapsedTime < 5f) userInfo.SetCompeletedAchievement((int)AchievementName.FASTER);
        if (elapsedTime < 3f) userInfo.SetCompeletedAchievement((int)AchievementName.FAST_N_FURIOUS);
    }

    private void ApplyAdvancedDiffcultyAchievement(StageInfo stageInfo, SimpleUserInfo userInfo, float elapsedTime)
    {
        userInfo.SetCompeletedAchievement((int)AchievementName.PUMP_IT_UP);
        userInfo.SetCompeletedAchievement((int)AchievementName.BRAIN_STORMING);

        // These use less-or-equal, so exactly 30.0 seconds still earns BUZZER_BEATER.
        if (elapsedTime <= 30f) userInfo.SetCompeletedAchievement((int)AchievementName.BUZZER_BEATER);
        if (elapsedTime <= 13f) userInfo.SetCompeletedAchievement((int)AchievementName.INJURY_TIME);
        if (elapsedTime <= 10f) userInfo.SetCompeletedAchievement((int)AchievementName.GOODBYE_HOMERUN);
    }

    private void ApplyExpertDiffcultyAchievement(StageInfo stageInfo, SimpleUserInfo userInfo, float elapsedTime)
    {
        userInfo.SetCompeletedAchievement((int)AchievementName.TOO_MANY);
        userInfo.SetCompeletedAchievement((int)AchievementName.IM_PRO);

        // Same pattern as advanced, with 60, 40 and 25 second limits, all inclusive.
        if (elapsedTime <= 60f) userInfo.SetCompeletedAchievement((int)AchievementName.PROFESSIONAL);
        if (elapsedTime <= 40f) userInfo.SetCompeletedAchievement((int)AchievementName.BRAINY);
        if (elapsedTime <= 25f) userInfo.SetCompeletedAchievement((int)AchievementName.INCREDIBLE);
    }

    private void ApplyAchievement(PopupParam popupParam)
    {
        StageInfo stageInfo = popupParam.stageInfo;
        SimpleUserInfo userInfo = popupParam.userInfo;
        float elapsedTime = popupParam.currentTime;

        // IQ achievements are checked on every result. Stage ids other than the three cases below
        // get no stage achievements.
        ApplyIQAchievement();

        switch (stageInfo.stage_id)
        {
            case Defines.GAME_LEVEL_BEGINNER:
                ApplyEasyDiffcultyAchievement(stageInfo, userInfo, elapsedTime);
                break;
            case Defines.GAME_LEVEL_ADVANCED:
                ApplyAdvancedDiffcultyAchievement(stageInfo, userInfo, elapsedTime);
                break;
            case Defines.GAME_LEVEL_EXPERT:
                ApplyExpertDiffcultyAchievement(stageInfo, userInfo, elapsedTime);
                break;
        }
    }

    public override void CloseByAndroidBack()
    {
        // Back behaves exactly like the menu button, including its enabled guard.
        OnMenuClick(null);
    }
}
