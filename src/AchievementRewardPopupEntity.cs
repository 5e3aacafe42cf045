/*
 * Reward popup shown for an achievement tier. Activate reads the tier from the parameter's
 * condition, picks the percentage text and trophy sprite, and records the matching icon name.
 * Closing spawns an effect that shows that icon beside the popup, and the effect destroys itself
 * when its animation ends.
 */
using UnityEngine;
using System;

public class AchievementRewardPopupEntity : BasePopupEntity
{
	private UISprite spriteTrophyIcon;
	private string spriteRewardedIconName;
	private UILabel labelPercentage;

	protected override void Awake()
	{
		base.Awake();

		LinkUI();
	}

	private void LinkUI()
	{
		labelPercentage = GetComponent<UILabel>("labelPercentage");
		spriteTrophyIcon = GetComponent<UISprite>("spriteAchievementRewardIcon");
		
		AddOnClickListener("btnCheck", OnExitClick);
		AddOnClickListener("spriteBackground", OnExitClick);
	}
	
	public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{	
		base.Activate(layerIndex, popupParameter, Callback, "achievementRewardPopupAppear");
		// popupParameter must be non-null, with a condition convertible to an int; that value
		// selects the tier case below.
		int colorByPercent = Convert.ToInt32(popupParameter.condition);
		ShowAchievementReward(colorByPercent);
	}
	
	public override void DeactivateWithCallback(string animationName = "default")
	{
		base.DeactivateWithCallback("popupDisappear");
	}
	
	private void OnExitClick(GameObject btn)
	{
		GameObject effect = Creater.Create(Defines.ACHIEVEMENT_REWARD_EFFECT);
		
		// The effect goes under the popup's parent rather than the popup, so closing the popup
		// does not take the effect with it.
		effect.transform.parent = transform.parent;
		effect.transform.localScale = new Vector3(1f, 1f, 1f);
        UISprite effectSprite = GetComponent<UISprite>(effect, "spriteIcon");
        effectSprite.spriteName = spriteRewardedIconName;
        effectSprite.MakePixelPerfect();

		// The effect is destroyed from its own animation-finish callback, once the reward
		// animation has played.
		AnimationEntity.OnAnimationFinishDelegate effectDestroyCallback = delegate(AnimationEntity animationEntity) {
			Destroy(effect);
		};

		AnimationEntity effectAnimation = effect.GetComponent<AnimationEntity>();
		effectAnimation.Play("achievementRewardEffect", effectDestroyCallback);
		
		PopupController.instance.Close(popupName);
	}

	public void ShowAchievementReward(int iconIndex){
		// Only the three reward tiers set the text and sprite. Any other value keeps the previous
		// ones but still takes the icon name from GameInfo.
		switch( iconIndex ){
			case (int)AchievementName.BRONZE_REWARD_ICON:
				labelPercentage.text = Defines.ACHIEVEMENT_BRONZE_COUNT + "%";
				spriteTrophyIcon.spriteName = "achievementRewardIcon_01";
			break;
			case (int)AchievementName.SILVER_REWARD_ICON:
				labelPercentage.text = Defines.ACHIEVEMENT_SILVER_COUNT + "%";
				spriteTrophyIcon.spriteName = "achievementRewardIcon_02";
			break;
			case (int)AchievementName.GOLDEN_REWARD_ICON:
				labelPercentage.text = Defines.ACHIEVEMENT_GOLDEN_COUNT + "%";
				spriteTrophyIcon.spriteName = "achievementRewardIcon_03";
			break;
		}

		spriteTrophyIcon.MakePixelPerfect();
		spriteRewardedIconName = GameInfo.instance.GetAchievementIconName(iconIndex);
	}
}
