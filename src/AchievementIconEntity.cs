/*
 * Wraps one achievement icon in a toggle group. The lock state switches between showing the locked
 * sprite and showing the on object. A static field remembers the last unlocked icon chosen through
 * Select, so GetSelectedIconIndex can report it.
 */
using UnityEngine;

public class AchievementIconEntity
{
	private UISprite lockedIcon;
	private GameObject on;
	private int indexInToggle;
	private bool isLocked;

	public AchievementIconEntity(UISprite locked, GameObject on , bool isLocked, int indexInToggle){
		this.on = on;
		this.lockedIcon = locked;
		this.lockedIcon.MakePixelPerfect();
		
		this.SetLockStatus(isLocked);
		this.indexInToggle = indexInToggle;
	}
	private static AchievementIconEntity selected=null;
	
	public static int GetSelectedIconIndex ()
	{
		// Requires that Select has already run on an unlocked icon. DEFAULT_ICON is returned as
		// is, and any other toggle position is shifted up by one, so position 0 yields 1.
		if(selected.indexInToggle == (int)AchievementName.DEFAULT_ICON){
			return (int)AchievementName.DEFAULT_ICON;
		}
		return selected.indexInToggle+1;
	}
	
	public int GetIconIndex()
	{
		return indexInToggle;
	}

	public void SetLockStatus(bool locked){
		this.isLocked = locked;
		if(this.isLocked){
			this.lockedIcon.gameObject.SetActive(true);
			this.on.SetActive(false);
		}else{
			this.lockedIcon.gameObject.SetActive(false);
			this.on.SetActive(true);
		}
	}
	
	public void Select(GameObject btn)
	{
		// A click on a locked icon leaves the previous selection in place.
		if(this.isLocked){
		}else{
			selected = this;
		}
	}
}
