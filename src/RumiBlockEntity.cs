/*
 * A single tile on the board. Initialize stores its zero-based number and color and finds its
 * child sprites. It shows either a joker icon or the number label, and scales the tile for iPad.
 * During a move the cursor calls OnItweenStart and the tween completion calls OnItweenEnd, which
 * hands the tile back to RumiCursorEntity.PlaceBlock for mSlot. The set logic stores set
 * membership through UpdateSetSize.
 */
using UnityEngine;

public class RumiBlockEntity : AnimationEntity {
	#region Serialize Fields
	[SerializeField]
	private Camera uiCamera;
	[SerializeField]
	private int		runOrGroupSize;
	/// <summary>
	/// True between OnItweenStart and OnItweenEnd. Grab and place calls on the cursor return early
	/// while it is set.
	/// </summary>
	private bool	isBlockOnItweenMove;
	[SerializeField]
	private bool	isJoker;
	[SerializeField]
	private int 	color;
	[SerializeField]
	private int 	number;
	#endregion Serialize Fields

	#region not Serialized Fields
	public UILabel		mLabelNumber;
	public UISprite		mSpriteBase;
	public UISprite		mSpriteColor;
	public UISprite		mSpriteShadow;

	// Use for Joker Block
	public UISprite		mJokerIcon;
	#endregion not Serialized Fields

	#region Public Fields
	// This Slot which is located Block is Located.
	public RumiSlotEntity	mSlot;

	public Vector3	movingSpeed;
	public float timeElapsedSinceMoving;
	#endregion

	#region Private Fields
	private ParticleSystem	effect;
	#endregion Private Fields

	public void Dump() {
		Debug.Log("Block (" + color + ")(" + number + ")");
	}

	public void Initialize(int color, int number, Vector3 pos) {
		if (uiCamera == null) {
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}

		// Needs a child named "effect" with a ParticleSystem; a missing child makes this line
		// throw.
		effect = transform.Find("effect").GetComponent<ParticleSystem>();

		this.color = color;
		this.number = number;

		mSpriteBase = transform.Find("ani").Find("Sprite Base").GetComponent<UISprite>();
		mSpriteColor = transform.Find("ani").Find("Sprite Color").GetComponent<UISprite>();
		mSpriteShadow = transform.Find("ani").Find("Sprite Shadow").GetComponent<UISprite>();

		// isJoker must be set before Initialize, because it decides which child sprite is looked
		// up.
		if(isJoker) {
			// Supporting for Joker Block
			mJokerIcon = transform.Find("ani").Find("Sprite Icon").GetComponent<UISprite>();
		}
		else {
			mLabelNumber = transform.Find("ani").Find("Label").GetComponent<UILabel>();
			// The number is stored zero-based, so 0 shows "1" and 12 shows "13".
			mLabelNumber.text = System.Convert.ToString(number+1);
		}
		runOrGroupSize = 0;

		if(GameEntityManager.instance.isUsingIPAD) {
			transform.localScale = new Vector3(0.82f, 0.82f, 1f);
		}
		else {
			transform.localScale = Vector3.one;
		}

		// A zero scale hides the shadow.
		mSpriteShadow.transform.localScale = new Vector3(0,0,0);
		transform.position = pos;
	}

	public void ActiveSetSprite(bool activeSet) {
		if(activeSet) {
			mSpriteBase.spriteName = "tileBaseConnected";
			effect.Play();
		}
		else {
			mSpriteBase.spriteName = "tileBase";
		}
	}

	public void OnItweenEnd() {
		isBlockOnItweenMove = false;
		// The flag is cleared first because PlaceBlock returns without placing while the tile
		// still counts as moving.
		RumiCursorEntity.instance.PlaceBlock(this, mSlot);
	}

	public void OnItweenStart() {
		isBlockOnItweenMove = true;
	}

	public bool IsBlockOnItweenMove() {
		return isBlockOnItweenMove;
	}

	public int GetColorIndex() {
		return color;
	}

	/// <summary>
	/// Folds the color index into the palette, so with COLORSIZE 4, color 6 gives 2.
	/// </summary>
	public int GetColor() {
		return color % Defines.COLORSIZE;
	}
	
	public void SetColor(int color) {
		this.color = color;
	}
	
	public int GetNumber() {
		return number;
	}
	public bool IsJokerBlock() {
		return isJoker;
	}

	public void SetJoker(bool joker) {
		isJoker = joker;
	}

	public bool IsBlockNotPartofSet() {
		// A size of 0 or 1 counts as not in a set; 2 or more counts as in one.
		if(runOrGroupSize < 2) {
			return true;
		}
		return false;
	}

	public int GetSetSize() {
		return runOrGroupSize;
	}

	public void UpdateSetSize(int setSize) {
		runOrGroupSize = setSize;
	}
}
