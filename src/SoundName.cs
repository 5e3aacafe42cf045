using UnityEngine;

public class SoundName
{
	/// <summary>
	/// Values are bare names; PATH is not prefixed onto them here.
	/// </summary>
	public const string PATH = "SOUND";

	// UI 관련 사운드 이름
	public const string UI_CLOSE = "UIClose";
	public const string UI_APPLY = "buttonSoundApply";

	// GAME 관련 사운드 이름
	public const string GAME_GRABBLOCK = "blockGrab";
	public const string GAME_DROPBLOCK = "blockDrop";
	public const string GAME_CONNECTEDBLOCK = "blockConnected";

    // 타이머 시계 초침 채깍채깍 소리.
    public const string GAME_TIMER_TICK = "clockTicking";
}
