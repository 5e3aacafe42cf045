/*
 * Four-page help popup with wrap-around arrows. Each move updates the index and marks the page as
 * seen; once all four pages are seen, it sets the RULES achievement. The visible swap waits for
 * the disappear animation to finish, then shows the new page and plays the appear animation.
 * Activate always restarts at the first page, while the seen flags persist across openings.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpPopupEntity : BasePopupEntity
{
	private const int maxPage = 4;
	private int currentPageIndex;
	
	private List<Transform> contentesInPage;
	private Transform currentPage;
	private AnimationEntity animation;

	private UILabel labelPageIndex;
	bool[] isPageSeen;

	protected override void Awake()
	{
		base.Awake();
		LinkUI();
	}

	private void ResetStartPage(int start)
	{
		// The loop starts at 1 and never hides page 0; every call here passes 0, which is then
		// shown anyway.
		for(int i =1; i < maxPage; i++){
			contentesInPage[i].gameObject.SetActive(false);
		}
		currentPageIndex = start;
		currentPage = contentesInPage[start];
		currentPage.gameObject.SetActive(true);
	}

	private void LinkUI()
	{
		isPageSeen = new bool[maxPage];
		// Page 0 counts as seen from the start, because the popup opens on it.
		isPageSeen[0] = true;

		animation = GetComponent<AnimationEntity>("pages");

		labelPageIndex = GetComponent<UILabel>("labelpage");

		contentesInPage = new List<Transform>();
		contentesInPage.Add(GetComponent<Transform>("page_01"));
		contentesInPage.Add(GetComponent<Transform>("page_02"));
		contentesInPage.Add(GetComponent<Transform>("page_03"));
		contentesInPage.Add(GetComponent<Transform>("page_04"));
		ResetStartPage(0);
		
		SetPageIndexLabel();
		AddOnClickListener("arrowPage_01", OnLeftArrowBtnClick);
		AddOnClickListener("arrowPage_02", OnRightArrowBtnClick);
		AddOnClickListener("btnExit", OnExitBtnClick);
		AddOnClickListener("spriteBackground", OnExitBtnClick);
	}

	private void OnLeftArrowBtnClick(GameObject btn)
	{
		GetPreviousPage();
	}

	private void OnRightArrowBtnClick(GameObject btn)
	{
		GetNextPage();
	}
	
	public override void DeactivateWithCallback(string animationName = "default")
	{
		base.DeactivateWithCallback("popupDisappear");
	}

	private void OnExitBtnClick(GameObject btn) {
		SoundController.instance.Play(SoundName.UI_CLOSE);
		PopupController.instance.Close(popupName);
	}

	private void SetPageIndexLabel(){
		labelPageIndex.text = "- " + (currentPageIndex+1) +" / " + maxPage +" -";
	}
	
	private void GetNextPage(){
		MovePage(1);
	}

	private void GetPreviousPage(){
		MovePage(-1);
	}

	private void MovePage(int movement){
		// Wraps both ways: moving right from index 3 gives 0, and moving left from 0 gives 3.
		currentPageIndex += movement;
		if( currentPageIndex >= maxPage ) {
			currentPageIndex = 0;
		}else if( currentPageIndex < 0 ) {
			currentPageIndex = maxPage-1;
		}

		// The all-seen check runs only on a first visit, so the achievement is set when the last
		// unseen page is reached.
		if(!isPageSeen[currentPageIndex]) {
			isPageSeen[currentPageIndex] = true;
			
			bool isAllSeen = true;
			for(int i =0; i <maxPage; i++){
				if(!isPageSeen[i]){
					isAllSeen = false;
				}
			}
			
			if(isAllSeen){
				Me.instance.SetCompeletedAchievement((int)AchievementName.RULES,true);
			}
		}

		// The swap reads currentPageIndex when the callback runs, not when the move was requested.
		AnimationEntity.OnAnimationFinishDelegate AnimationFinish = delegate(AnimationEntity animationEntity) {
			currentPage.gameObject.SetActive(false);
			currentPage = contentesInPage[currentPageIndex];
			currentPage.gameObject.SetActive(true);
			
			animation.Play("helpPageAppearL");			
			SetPageIndexLabel();
		};
		
		animation.Play("helpPageDisappearL", AnimationFinish);

	}

	private void UpdateUI(PopupParam popupParam)
	{
		ResetStartPage(0);
		SetPageIndexLabel();
	}

	public override void Activate(int layerIndex, PopupParam popupParameter = null, PopupController.PopupCallback Callback = null, string animationName = "default")
	{
		base.Activate(layerIndex, popupParameter, Callback, "popupAppear");
		UpdateUI(popupParameter);
	}
}
