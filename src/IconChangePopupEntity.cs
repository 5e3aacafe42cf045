/*
 * Builds the profile-icon picker and applies the player's choice. Awake calls LinkUI, which fills
 * iconList with one AchievementIconEntity per visible slot, with the default icon at list position
 * 0. Each entity's Select is wired to its slot's click, the slots past the used ones are hidden,
 * and the current icon is pre-selected. Activate re-reads achievement completion through UpdateUI,
 * so icons earned since Awake become clickable. Apply sends the selected index to the server, and
 * only in the reply stores it locally and closes the popup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Popup that lets the player pick a profile icon: slot 1 is the default icon and slots 2 onward
/// map in order to the achievement indices listed in iconAchievements.
/// </summary>
public class IconChangePopupEntity : BasePopupEntity
{
	public List<AchievementIconEntity> iconList;
	int iconSize;
		
	/// <summary>
	/// Position i here feeds slot i + 2 in LinkUI, so reordering this array moves icons between
	/// slots.
	/// </summary>
	internal static readonly int[] iconAchievements = new int[]
	{
		0, 1, 2, 3, 6, 7, 8, 9, 10, 11, 17, 18, 19, 20, 22, 24, 25,
		26, 27, 28, 29, 30, 31, 32, 33, 34, 39, 40, 42, 43, 45, 46, 47, 49, 50, 51, 52	
	};

    protected override void Awake()
    {
        base.Awake();
		LinkUI();
    }

	void AddIcons(int index, int iconIndex, string spriteName, bool isLocked)
	{
		// Slot objects are named from "1", so list position index lives under the child named
		// index + 1. The lock overlay's sprite is taken only from its "off" state.
		Transform lockIcon = GetComponent<Transform>(Convert.ToString(index + 1), "lock");
		UISprite lockSprite = lockIcon.Find("off").Find("spriteIcon").GetComponent<UISprite>();
		
		Transform unlockIcon = GetComponent<Transform>(Convert.ToString(index + 1), "unlock");
		UISprite unlockSpriteOff = unlockIcon.Find("off").Find("spriteIcon").GetComponent<UISprite>();
		UISprite unlockSpriteOn = unlockIcon.Find("on").Find("spriteIcon").GetComponent<UISprite>();
		
		// Both toggle states show the same achievement sprite, and MakePixelPerfect then sizes
		// each sprite to its own pixels.
		unlockSpriteOff.spriteName = unlockSpriteOn.spriteName = spriteName;
		unlockSpriteOff.MakePixelPerfect();
		unlockSpriteOn.MakePixelPerfect();
		
		BoxCollider unlockIconBoxCollider = GetComponent<BoxCollider>(Convert.ToString(index + 1));
		// A locked slot loses its collider so it can't be clicked. UpdateUI only ever turns
		// colliders back on, never off.
		if (isLocked)
		{
			unlockIconBoxCollider.enabled = false;
		}
		
		// List order matches slot order, so iconList[k] belongs to slot k + 1.
		AchievementIconEntity achievementIconEntity = new AchievementIconEntity(lockSprite, unlockIcon.gameObject, isLocked, iconIndex);
		iconList.Add(achievementIconEntity);
		AddOnClickListener(Convert.ToString(index + 1), achievementIconEntity.Select);
	}

	void LinkUI()
	{
		// The old list is emptied before being replaced, so references held through it no longer
		// see entries.
		if (iconList != null) iconList.Clear();
		iconList = new List<AchievementIconEntity>();

		// The saved icon is used as a position in iconList and as a toggle name offset by one, not
		// as an achievement index. For example, 3 turns on toggle "4" and selects iconList[3].
		int iconIndexBefore = Me.instance.GetUserIconSieved();
		UIToggle iconBefore = GetComponent<UIToggle>(Convert.ToString(iconIndexBefore + 1));
		iconBefore.value = true;
		
		AddIcons(0, (int)AchievementName.DEFAULT_ICON, "iconDefault", false);
		iconSize = 37;
		// iconSize must not exceed iconAchievements.Length (37), or iconAchievements[i] throws.
		for (int i = 0; i < iconSize; i++)
		{
			int iconIndex = iconAchievements[i];
			
			string spriteName = GameInfo.instance.GetAchievementIconName(iconIndex);
			bool isLocked = Me.instance.IsAchievementCompleted(iconIndex) ? false : true;
			
			AddIcons(i + 1, iconIndex, spriteName, isLocked);
		}
		// Hides the unused slots. With iconSize 37 this runs i = 37 to 52, turning off objects
		// "39" through "54", since slots "1" to "38" are in use.
		for (int i = iconSize; i < 53; i++)
		{
			Transform unlockIcon = GetComponent<Transform>(Convert.ToString(i + 1 + 1));
			unlockIcon.gameObject.SetActive(false);
		}

		// This has to follow the loop, because iconIndexBefore indexes the finished list.
		iconList[iconIndexBefore].Select(null);
		
		AddOnClickListener("btnApply", OnApplyClick);

	}
	
	
	/// <summary>
	/// Starts at iconList[1] to skip the default icon, which is never locked. Slot names are again
	/// position + 1, so iconList[i + 1] pairs with collider "i + 2".
	/// </summary>
	void UpdateUI(PopupParam popupParam)
	{
		for (int i = 0; i < iconSize; i++)
		{
			int iconIndex = iconList[i + 1].GetIconIndex();
			bool isLocked = Me.instance.IsAchievementCompleted(iconIndex) ? false : true;
			
			iconList[i + 1].SetLockStatus(isLocked);
			
			BoxCollider unlockIconBoxCollider = GetComponent<BoxCollider>(Convert.ToString(i + 1 + 1));
			if (!isLocked)
			{
				unlockIconBoxCollider.enabled = true;
			}
		}		
	}
	
	public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		// The appear animation is always "languageSelectAppear", whatever animationName is passed.
		base.Activate(layerIndex, popupParameter, Callback, "languageSelectAppear");
		UpdateUI(popupParameter);
		// Saves after UpdateUI has refreshed lock states.
		DataSaver.instance.SaveUserData();
	}
	
	public override void DeactivateWithCallback(string animationName = "default")
	{
		base.DeactivateWithCallback("languageSelectDisappear");
	}
	
	void OnApplyClick(GameObject btn)
	{
		// Only when this reply arrives is the icon changed locally and the popup closed. Until
		// then the popup stays open with the selection pending.
		PacketPackage.OnRecvCallback onRecvCallback = delegate(string error, PacketPackage packetPackage) {
			popupParameter = new PopupParam();

			MyLogger.Blue("OnRecvCallback", "AchievementIconEntity.GetSelectedIconIndex() : " + AchievementIconEntity.GetSelectedIconIndex());
			Me.instance.ChangeUserIconIndex(AchievementIconEntity.GetSelectedIconIndex());
			PopupController.instance.Close(popupName);
		};
		NetworkRequestController.instance.RequestChangeIcon(AchievementIconEntity.GetSelectedIconIndex(), onRecvCallback);
		MyLogger.Blue("RequestChangeIcon", "AchievementIconEntity.GetSelectedIconIndex() : " + AchievementIconEntity.GetSelectedIconIndex());
	}
}
