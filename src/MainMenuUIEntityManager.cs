using System.Collections;
using UnityEngine;

/// <summary>
/// The title menu ("Title UI"). On start it brings up what every scene needs (loading overlay,
/// StaticController, sounds), loads the saved player and logs in once, and its buttons open the
/// title popups. The menu is blocked while the opening logo plays.
/// </summary>
public class MainMenuUIEntityManager : BaseWidgetEntity
{
	private static MainMenuUIEntityManager _instance = null;
	public static MainMenuUIEntityManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.Find("Title UI").GetComponent<MainMenuUIEntityManager>();
			}
			return _instance;
		}
	}

	private static readonly string[] BUTTON_NAMES =
	{
		"btnStart", "btnProfile", "btnLanguage", "btnRanking", "btnAchievement", "btnHelp", "btnReset"
	};

	void Awake()
	{
		_instance = this;

		AddOnClickListener("btnStart", OnStartClick);
		AddOnClickListener("btnProfile", OnProfileClick);
		AddOnClickListener("btnLanguage", OnLanguageClick);
		AddOnClickListener("btnRanking", OnRankingClick);
		AddOnClickListener("btnAchievement", OnAchievementClick);
		AddOnClickListener("btnHelp", OnHelpClick);
		AddOnClickListener("btnReset", OnResetClick);
	}

	void Start()
	{
		// The loading overlay and StaticController live across scenes, so they are made only by
		// the first title scene.
		if (CommonLoadingController.instance == null)
		{
			GameObject loading = Creater.Create(Defines.LOADING_UI);
			loading.name = "Loading UI_AD";
			loading.GetComponent<CommonLoadingController>().Initialize();
		}

		SoundController.instance.Initialize(SoundName.PATH);

		if (GameObject.Find(Defines.STATIC_CONTROLLER) == null)
		{
			new GameObject(Defines.STATIC_CONTROLLER).AddComponent<StaticController>();

			// Once, with the StaticController that sends it: the saved player and stages come
			// back, then the game logs in.
			PacketPackage.OnRecvCallback onInit = delegate(string error, PacketPackage packetPackage) {
				InitRecvPacket initPacket = packetPackage.recvPacket as InitRecvPacket;
				Me.instance.Load(initPacket.me);
				GameInfo.instance.Initialize(initPacket.stage_list);

				// Not Login() here: this runs inside NetworkRequestController.OnUpdate's loop over its
				// queue, which a new request would change.
				StartCoroutine(LoginNextFrame());
				OpenEnterPanelIfNoName();
			};
			NetworkRequestController.instance.RequestInit(onInit);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !PopupController.instance.HasOpenPopup())
		{
			// Opened a frame later, so this key press cannot also close it again.
			StartCoroutine(OpenQuitPanel());
		}
	}

	IEnumerator OpenQuitPanel()
	{
		yield return null;
		PopupController.instance.Open("Quit Panel");
	}

	IEnumerator LoginNextFrame()
	{
		yield return null;
		Login();
	}

	/// <summary>
	/// The server sends the player's id and ranks, and keeps the name and icon sent.
	/// </summary>
	private void Login()
	{
		PacketPackage.OnRecvCallback onLogin = delegate(string error, PacketPackage packetPackage) {
			if (error == PacketPackage.ErrorCode.OK)
			{
				LoginRecvPacket loginPacket = packetPackage.recvPacket as LoginRecvPacket;
				Me.instance.id = loginPacket.id;
				Me.instance.rankList = loginPacket.rank;
				DataSaver.instance.SaveUserData();
			}
		};
		NetworkRequestController.instance.RequestLogin(Me.instance.name, Me.instance.GetUserIconIndex(), onLogin);
	}

	/// <summary>
	/// A player without a name enters one first; the new name then goes to the server with a login.
	/// </summary>
	private void OpenEnterPanelIfNoName()
	{
		if (string.IsNullOrEmpty(Me.instance.name))
		{
			PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
				// The back key closes the panel without a name, so it comes again.
				if (string.IsNullOrEmpty(Me.instance.name))
				{
					OpenEnterPanelIfNoName();
				}
				else
				{
					Login();
				}
			};
			PopupController.instance.Open("Enter Panel", null, callback);
		}
	}

	public void SetIngameActive()
	{
		SetButtonsEnabled(true);
	}

	public void SetIngameInActive()
	{
		SetButtonsEnabled(false);
	}

	private void SetButtonsEnabled(bool enable)
	{
		foreach (string name in BUTTON_NAMES)
		{
			GetComponent<BoxCollider>(name).enabled = enable;
		}
	}

	#region button handlers
	private void OnStartClick(GameObject btn)
	{
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			// Expert only opens a link, and the other ways out return "closed".
			if (popupParam.condition == Defines.GAME_LEVEL_BEGINNER || popupParam.condition == Defines.GAME_LEVEL_ADVANCED)
			{
				Me.instance.lastPlayedStageId = popupParam.condition;
				DataSaver.instance.SaveUserData();
				CommonLoadingController.instance.StartLoadingAnimation(eGAME_SCENE.Game_Ad);
			}
		};
		PopupController.instance.Open("Select Difficulty Panel", new PopupParam(), callback);
	}

	private void OnProfileClick(GameObject btn)
	{
		PopupParam param = new PopupParam(GameInfo.instance, string.Empty);
		param.userInfo = Me.instance;
		PopupController.instance.Open("User Info Panel", param);
	}

	private void OnLanguageClick(GameObject btn)
	{
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			GameSystemInfo.instance.SetLocale(popupParam.condition);
			GameSystemInfo.instance.Save();
		};
		PopupController.instance.Open("Language Panel", null, callback);
	}

	private void OnRankingClick(GameObject btn)
	{
		PopupParam param = new PopupParam();
		param.stageInfo = GameInfo.instance.GetStageInfo(Me.instance.lastPlayedStageId);
		PopupController.instance.Open("Rank Panel", param);
	}

	private void OnAchievementClick(GameObject btn)
	{
		PopupController.instance.Open("Achievement Panel");
	}

	private void OnHelpClick(GameObject btn)
	{
		PopupController.instance.Open("Help Panel");
	}

	private void OnResetClick(GameObject btn)
	{
		PopupController.PopupCallback callback = delegate(string response, PopupParam popupParam) {
			if (response == Defines.POPUP_RESPONSE_ACCEPT)
			{
				OpenEnterPanelIfNoName();
			}
		};
		PopupController.instance.Open("Data Reset Panel", null, callback);
	}
	#endregion
}
