using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Single cursor that carries the dragged tiles, follows the pointer and moves them into slots with
/// tweens.
/// </summary>
public class RumiCursorEntity : MonoBehaviour {
	#region Private static Fields
	private static RumiCursorEntity _instance = null;
	#endregion Private static Fields

	#region Serialize Fields
	public Camera						uiCamera;
	#endregion Serialize Fields
	
	#region Private Fields
	private Transform					mTrans;
	private Transform					mBlockPanel;
	private RumiBlockEntity[]			mDraggedBlock;
	private RumiSlotEntity[]			mSlotBeforeDragged;

	// extra for addtional feature 'jumping'
	private bool isBlockJump;
	private float mElapsedSincePressed;

	/// <summary>
	/// Dragged tiles fill mDraggedBlock from index 0, left to right.
	/// </summary>
	private int							mDraggedBlockCount;		// 잡고 있는 블럭의 개수 (인접하지 않은
																// 블럭이 다시 착수중 일 경우
																// 0으로 초기화 시키지 않아도 된다.)
	private int							mBlocksOnITweenMove;	// 이 변수가 0이 되면 잡고 있는 모든 블럭들이
																// 제자리를 찾아간 상태이다.
	private Vector3						mDraggedScale;
	/// <summary>
	/// Must match the tile scale set in RumiBlockEntity.Initialize, or a dropped tile keeps the
	/// wrong size.
	/// </summary>
	private Vector3						mOriginalScale;

	//////////////////////////////
	// Setting Drag to canvreas
	private int mLogicalCursorIndex;	// 왼쪽 부터 집은 경우 mLogicalCursorIndex = 0
										// 오른쪽 부터 집은 경우는 (count - 1)
										
	private bool isMovedFromInitialPoint; // 커서가 처음 집은 곳으로 부터 옴직였는지 확인
	#endregion Private Fields
	
	#region public_Fields
	// For Selecting Empty Slot
	public List< RumiSlotEntity >	mSlotNotOccupied;
	#endregion public_Fields
	
	#region Private const Fields
	private Vector3 OriginalCollider = new Vector3(100,120,0);
	private Vector3 noCollider = new Vector3(0, 0, 0);
	private BoxCollider	setDragAreaCollider;
	#endregion Private const Fields

	#region public_static_Properties
	public static RumiCursorEntity instance 
	{
		get 
		{
			if (_instance == null) 
			{
				// Throws if no "GameCursor" object with this component is in the scene.
				_instance = GameObject.Find("GameCursor").GetComponent<RumiCursorEntity>();
			}
			return _instance;
		}
	}
	#endregion public_static_Properties

	#region extra_Private Fields
	/// <summary>
	/// Set to 0 on press and 1 on release; 1 makes Update place the carried set at releasedSlot,
	/// and 2 is set after a drop.
	/// </summary>
	private int						wasPressed;
	private RumiSlotEntity			releasedSlot;
	private int						singleBlockIndex;
	#endregion extra_Private Fields
	
	#region Private Method
	private void Start() {
		setDragAreaCollider = gameObject.GetComponent<BoxCollider>();
		// Starts the drag area collider at one unit so it picks up little before a drag begins.
		setDragAreaCollider.size = new Vector3(1,1,0);
		mLogicalCursorIndex = 0;
		isMovedFromInitialPoint = false;
		
		InitResources();
		if(Input.multiTouchEnabled == true) {
			// Only one touch is read, so the cursor follows a single pointer.
			Input.multiTouchEnabled = false;
		}
	}

	void InitResources() {
		if(GameEntityManager.instance.isUsingIPAD) {
			mDraggedScale = new Vector3(1.0f, 1.0f, 1f);
			mOriginalScale = new Vector3(0.82f, 0.82f, 1f);
		}
		else {
			mDraggedScale = new Vector3(1.1f, 1.1f, 1f);
			mOriginalScale = new Vector3(1.0f, 1.0f, 1f);
		}

		mBlockPanel = GameObject.Find("Block Panel").transform;
		
		// Both buffers hold one row, so a carried set can be at most COLUMN tiles.
		mDraggedBlock = new RumiBlockEntity[GameEntityManager.instance.COLUMN];
		mSlotBeforeDragged = new RumiSlotEntity[GameEntityManager.instance.COLUMN];
		if (mSlotNotOccupied == null) {
			mSlotNotOccupied = new List< RumiSlotEntity >();
		}

		mDraggedBlockCount = 0;
		mBlocksOnITweenMove = 0;

		if (uiCamera == null) {
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		
		mTrans = gameObject.transform;
	}
	public void Clear() {
		mSlotNotOccupied = null;
		mSlotNotOccupied = new List< RumiSlotEntity >();
	}
	void Update () {
		if(IsDraging()) {
			if(isMovedFromInitialPoint == false) {
				// Time is counted only while the pointer stays on the first slot;
				// IsWaitingForSetDraging compares it with the set-drag time limit.
				mElapsedSincePressed += Time.deltaTime;
			} 
			else {
				mElapsedSincePressed = 0.0f;
			}

			// Manage Cursor Position
			Vector3 pos = Input.mousePosition;
			if (uiCamera != null) {
				// Since the screen can be of different than expected size, we want to convert
				// mouse coordinates to view space, then convert that to world position.
				pos.x = Mathf.Clamp01(pos.x / Screen.width);
				pos.y = Mathf.Clamp01(pos.y / Screen.height);

				mTrans.position = uiCamera.ViewportToWorldPoint(pos); 

				// For pixel-perfect results on orthographic cameras.
				// Ignored when using the mobile device keyboard.
				if (uiCamera.isOrthoGraphic){
					Vector3 lp = mTrans.localPosition;
					lp.x = Mathf.Round(lp.x);
					lp.y = Mathf.Round(lp.y);

					// Update Dragged Set Position
					SetPositionForDraggingSet(lp);

					///////////////////////////////////////////////////
					// Manages Collidable Area while Dragging Set to Other Slot
					///////////////////////////////////////////////////
					// Move the collidable area to the cursor location at dragging.
					transform.localPosition = lp;
					///////////////////////////////////////////////////
				}
			}
		}

		if (IsDraging()) {
			// After release, placing is tried every frame until IsDraging turns false once the
			// tweens finish.
			if (wasPressed != 3) {
				if (wasPressed == 1) {
					PlaceSetsUsingITween(releasedSlot);
				}
			}
		}

		if (Input.GetMouseButtonUp(0)){
			mElapsedSincePressed = 0.0f;
		}
	}

	/*
	 * function used by Update()
	 */
	void SetPositionForDraggingSet(Vector3 lp) {
		// The grabbed tile stays under the pointer, and the rest line up on either side. For
		// example, with three tiles, grab index 1 and width 100 at scale 1.1, the tiles sit at
		// x-110, x and x+110.
		lp.x += -mLogicalCursorIndex * GameEntityManager.instance.blockWidth * mDraggedScale.x;

		for(int i=-mLogicalCursorIndex; i<(mDraggedBlockCount-mLogicalCursorIndex) ; i++) {
			mDraggedBlock[i + mLogicalCursorIndex].transform.localPosition = lp;
			lp.x += GameEntityManager.instance.blockWidth * mDraggedScale.x;
		}
	}

	/*
	 * public function used by PlaceBlockUsingITween()
	 */
	public Vector3 CalcLogicalCursorPosition(int count) {
		Vector3 lp = GetCursorLocalPosition();
		// Like SetPositionForDraggingSet, but without the dragged scale, so this is where the tile
		// rests after it shrinks back.
		lp.x += -mLogicalCursorIndex * GameEntityManager.instance.blockWidth;
		lp.x += GameEntityManager.instance.blockWidth * count;
		return lp;
	}

	public void PlaceBlockUsingITween(int count, RumiSlotEntity slot) {
		// cancel placing when the block is already in the play (on moving)
		if(mDraggedBlock[count].IsBlockOnItweenMove() == true) {
			return;
		}

		isBlockJump = false;

		Vector3 lp = CalcLogicalCursorPosition(count);
		var dis = GetDistanceBetweenPoints(lp, slot.transform.parent.localPosition);
		mDraggedBlock[count].transform.localPosition = lp;
		mDraggedBlock[count].mSlot = slot;

		// Time grows with distance, 1 ms per unit, held between 0.05 s and 0.5 s; 300 units take
		// 0.3 s.
		float movingTime = Mathf.Clamp(dis / 1000, 0.05f, 0.5f);
		Hashtable hash = new Hashtable();
		hash.Add("position", slot.transform.position);
		hash.Add("time", movingTime);
		hash.Add("onstart", "OnItweenStart");
		hash.Add("onstarttarget", mDraggedBlock[count].gameObject);
		hash.Add("oncomplete", "OnItweenEnd");
		hash.Add("oncompletetarget", mDraggedBlock[count].gameObject);
		
		NGUITools.SetActiveChildren(mDraggedBlock[count].gameObject, true);

		mDraggedBlock[count].OnItweenStart();
		// Long moves ease out smoothly; moves within two tile heights use an overshoot easing.
		if(dis > GameEntityManager.instance.blockHeight*2) {
			LeanTween.move(mDraggedBlock[count].gameObject, slot.transform.position, movingTime).setOnComplete(mDraggedBlock[count].OnItweenEnd).setEase(LeanTweenType.easeOutCubic);
		}
		else {
			LeanTween.move(mDraggedBlock[count].gameObject, slot.transform.position, movingTime).setOnComplete(mDraggedBlock[count].OnItweenEnd).setEase(LeanTweenType.easeOutBack);
		}

		// The slot is claimed now, before the tween ends, so other drops see it as taken.
		slot.mBlock = mDraggedBlock[count];

		///////////////////////////////////////////////////
		// Setting Collidable Area for   when Dragging Set to Other Slot
		///////////////////////////////////////////////////
		for(int i=0; i<mDraggedBlockCount; i++) {
			BoxCollider col = mSlotBeforeDragged[i].gameObject.GetComponent<BoxCollider>();
			col.size = OriginalCollider;
		}
		///////////////////////////////////////////////////

		mDraggedBlockCount--;
		if(mDraggedBlockCount <= 0) {
			mDraggedBlockCount = 0;
		}
	}



	/*
	 * This function get NearestEmpty Column when check the corner.
	 * becuase if set is on the corner, miss click is occured on empty column.
	 */
	public RumiSlotEntity CheckAndGetBoundarySlot(RumiSlotEntity slot) {
		Vector3 lp = GetCursorLocalPosition();
		RumiSlotEntity divertedSlot = null;
		// Board edges come from slot (0,0) and the last slot, scaled by iPadScale to match cursor
		// space.
		Vector3 upSideSlotPos = GameEntityManager.instance.GetSlotLocalPosition(0,0);
		Vector3 downSideSlotPos = GameEntityManager.instance.GetSlotLocalPosition(GameEntityManager.instance.COLUMN-1, GameEntityManager.instance.ROW-1);
		int topSideSlotPosY = (int)(upSideSlotPos.y * GameEntityManager.instance.iPadScale);
		int downSideSlotPosY = (int)(downSideSlotPos.y * GameEntityManager.instance.iPadScale);
		int leftSideSlotPosX = (int)(upSideSlotPos.x * GameEntityManager.instance.iPadScale);
		int rightSideSlotPosX = (int)(downSideSlotPos.x * GameEntityManager.instance.iPadScale);
		int halfBlockHeight = GameEntityManager.instance.blockHeight/2;
		int halfBlockWidth = GameEntityManager.instance.blockWidth/2;

		//
		// Check near boundary
		//
		if(lp.y > topSideSlotPosY + halfBlockHeight) {
			divertedSlot = GameEntityManager.instance.GetNearestEmpty(slot.x, 0, true, 0);
		}
		else if(lp.y < downSideSlotPosY - halfBlockHeight){
			divertedSlot = GameEntityManager.instance.GetNearestEmpty(slot.x, GameEntityManager.instance.ROW-1, false, 0);
		}
		//
		// Check far boundary
		//
		else if(lp.x < leftSideSlotPosX-halfBlockWidth) {
			divertedSlot = GameEntityManager.instance.GetNearestEmpty(0, slot.y, true, 0);
		}
		else if (lp.x > rightSideSlotPosX+halfBlockWidth) {
			divertedSlot = GameEntityManager.instance.GetNearestEmpty(GameEntityManager.instance.COLUMN-1, slot.y, true, 0);
		}

		return divertedSlot;
	}
	public void PlaceSetsUsingITween(RumiSlotEntity slot) {
		// leftSide and rightSide give the room needed on each side of the target slot, measured
		// from the grabbed tile.
		int leftSide = -mLogicalCursorIndex;
		int rightSide = mDraggedBlockCount - mLogicalCursorIndex;
		// Taken now because PlaceBlockUsingITween lowers mDraggedBlockCount in each loop pass.
		int draggingSize = mDraggedBlockCount;
		
		// cancel placing when the block is already in the play (on moving)
		if(mDraggedBlock[0].IsBlockOnItweenMove() == true) {
			return;
		}

		///////////////////////////////////////////////////
		// This statement fix below issue.
		// When User is moving set, if the set hit the corner, miss slot selecting is happened.
		// Because this can screwup drag and drop experience, It should be free slot selectable when 
		// hitting corner part.
		RumiSlotEntity boundarySlot = CheckAndGetBoundarySlot(slot);
		if(boundarySlot != null) {	// accept it to click slot
			slot = boundarySlot;
		}
		///////////////////////////////////////////////////
       	if(GameEntityManager.instance.IsSlotHasEnoughSpace(ref slot, leftSide, rightSide) == true) {
			int currentX = slot.x;
			for(int i=0; i<draggingSize; i++) {
				PlaceBlockUsingITween(i, slot);
				slot = GameEntityManager.instance.GetSlot(currentX + (i+1), slot.y);
			}
			return;
		}

		WithdrawBlock(slot);
	}

	public void WithdrawBlock(RumiSlotEntity slot) {
		// Who cares where did it go.
		RumiSlotEntity nearestSlot = GameEntityManager.instance.GetNearestEmptySlotFromCursor(slot.y, true);
		// A set of several tiles always returns to its old slots; only a single tile may move to
		// the nearest free slot.
		if(nearestSlot == null || mDraggedBlockCount > 1) {
			for(int i=mDraggedBlockCount, j=0; j<i; j++) {
				PlaceBlockUsingITween(j, mSlotBeforeDragged[j]);
			}
			return;
		}

		PlaceBlockUsingITween(singleBlockIndex, nearestSlot);
	}

	public void GrabSet(RumiSlotEntity slot) {
		// A second press on the emptied start slot, held past the time limit, turns a single-tile
		// drag into a whole-set drag.
		if(IsDraging() == true && IsWaitingForSetDraging(slot) == true) {
			// Puts the single tile back before the whole set around it is picked up.
			slot.mBlock = mDraggedBlock[singleBlockIndex];
			NGUITools.AdjustDepth(slot.mBlock.gameObject, -100);


			mDraggedBlockCount = 0;
			mLogicalCursorIndex = 0;

			// Called once Per Dragging
			OnSlotBeingOccupied(slot);

			int start, end;
			if(GameEntityManager.instance.GetSetConsistOfSlot(slot, out start, out end) == true) {
				mLogicalCursorIndex = slot.x - start;
				// mBlocksOnITweenMove is set to the set size and goes down once per tile placed;
				// it reaches 0 only after every tile lands.
				mDraggedBlockCount = mBlocksOnITweenMove = end - start + 1;
				for(int i=start; i<=end; i++) {
					GrabBlock(i-start, GameEntityManager.instance.GetSlot(i, slot.y));
				}

				///////////////////////////////////////////////////
				//
				// Do not set collidable to false, because when ther cursor moving after grabbing,
				// New Set Collider overlaps with the previous collider, the player experiences 
				// empty slot grabbing.
				//
				///////////////////////////////////////////////////
				setDragAreaCollider.enabled = false;
			}
			return;
		} 
		
		// Ignores presses during a drag and presses on empty slots.
		if(IsDraging() == true || slot.mBlock == null) {
			return;
		}
		
		GrabBlock(singleBlockIndex, slot);
		mBlocksOnITweenMove = mDraggedBlockCount = 1;
		mLogicalCursorIndex = 0;
	}

	public void GrabBlock(int count, RumiSlotEntity slot) {
		// cancel when the block is already in the play (on moving)
		if(slot.mBlock.IsBlockOnItweenMove() == true) {
			return;
		}

		SoundController.instance.Play(SoundName.GAME_GRABBLOCK, true);

		// The tile leaves its set before its slot is freed and set status is checked again.
		GameEntityManager.instance.UnCheckSet(slot.mBlock);
		OnSlotSettingFree(slot);
		mSlotBeforeDragged[count] = slot;
		mDraggedBlock[count] = slot.mBlock;
		mDraggedBlock[count].transform.localScale = mDraggedScale;
		mDraggedBlock[count].mSpriteShadow.transform.localScale = Vector3.zero;
		NGUITools.AdjustDepth(mDraggedBlock[count].gameObject, 100);
		
		///////////////////////////////////////////////////
		// to avoid overlapping slot initial position with moving block on Slot
		SetEmptySlotCollidableStatus(true);
		///////////////////////////////////////////////////

		// Set the Block to SettingControllList. / Unset the pointer variable.
		slot.mBlock = null;

		GameEntityManager.instance.UpdateSetStatus(slot);

		setDragAreaCollider.enabled = true;
	}

	// For Initial Set Placing
	public void PlaceInitialBlock(RumiBlockEntity block, RumiSlotEntity slot) {
		// Sets up the board at the start with no tween, sound or set check.
		slot.mBlock = block;
		slot.mBlock.transform.position = slot.transform.position;
		block.mSlot = slot;

		OnSlotBeingOccupied(slot);
	}

	public void OnSlotSettingFree(RumiSlotEntity slot) {
		BoxCollider col = slot.gameObject.GetComponent<BoxCollider>();
		col.size = OriginalCollider;
		// Duplicates are possible if a slot is freed twice; Remove only takes out one copy.
		mSlotNotOccupied.Add(slot);
	}

	public void OnSlotBeingOccupied(RumiSlotEntity slot) {
		BoxCollider col = slot.gameObject.GetComponent<BoxCollider>();
		col.size = OriginalCollider;
		mSlotNotOccupied.Remove(slot);
	}

	public void SetEmptySlotCollidableStatus(bool status) {
		if(status == true) {
			for(int i=0; i<mSlotNotOccupied.Count; i++) {
				BoxCollider col = mSlotNotOccupied[i].gameObject.GetComponent<BoxCollider>();
				col.size = OriginalCollider;
			}
		}
		else {
			for(int i=0; i<mSlotNotOccupied.Count; i++) {
				BoxCollider col = mSlotNotOccupied[i].gameObject.GetComponent<BoxCollider>();
				col.size = noCollider;
			}
		}
	}

	public void PlaceBlock(RumiBlockEntity dragged, RumiSlotEntity slot) {
		// cancel placing when the block is already in the play (on moving)
		if(dragged.IsBlockOnItweenMove() == true) {
			return;
		}

		SoundController.instance.Play( SoundName.GAME_DROPBLOCK, true);

		// add block to slot object transform
		slot.mBlock = dragged;
		slot.mBlock.transform.position = slot.transform.position;
		slot.mBlock.Play("blockDropped", null, true);
		NGUITools.AdjustDepth(dragged.gameObject, -100);
		
		GameEntityManager.instance.UpdateSetStatus(slot);
		
		// Reset
		slot.mBlock.transform.localScale = mOriginalScale;
		slot.mBlock.mSpriteShadow.transform.localScale = new Vector3(0,0,0);

		// Each landing lowers the count; at 0 IsDraging is false and the drag ends.
		mBlocksOnITweenMove--;

		setDragAreaCollider.enabled = false;

		isMovedFromInitialPoint = false;

		// Empty slots lose their colliders between drags.
		SetEmptySlotCollidableStatus(false);

		// Called once Per Dragging
		OnSlotBeingOccupied(slot);
	}

	public bool IsWaitingForSetDraging(RumiSlotEntity slot) {
		// The slot still holds a block.
		if(slot.mBlock != null) {
			return false;
		}

		// Already dragging single or some
		if(mDraggedBlockCount != 1) {
			return false;
		}
		// Already dragging single or some
		if(mDraggedBlockCount != 1) {
			return false;
		}

		// Update 2014.04.03 Bug(Grabbing Slot and place it again) issue.
		if(mElapsedSincePressed < GameController.instance.GetSetDragTimeLimit()) {
			return false;
		}

		// Slot has Empty Block and Not Dragging
		return true;
	}

	public bool IsDraging() {
		if(mBlocksOnITweenMove <= 0) {
			return false;
		}
		return true;
	}

	public bool IsNotDraging() {
		return !IsDraging();
	}
	#endregion Private Method
	
	#region Private Event Listener
	private void OnTriggerStay(Collider other) {
		if( other.gameObject.tag != "SLOT" )
			return;
		
		RumiSlotEntity slot = other.gameObject.GetComponent< RumiSlotEntity >();

		// Staying on the first slot can start a set grab; touching any other slot marks the cursor
		// as moved, which stops the timer and blocks the set grab.
		if(slot == mSlotBeforeDragged[mLogicalCursorIndex]) {
				if(isMovedFromInitialPoint == false && IsWaitingForSetDraging(slot) == true) {
					GrabSet(slot);
				}
		} 
		else {
			isMovedFromInitialPoint = true;
		}
	}

	#endregion Private Event Listener

	#region public_method
	// public function
	public void OnClickRumiSlotEntityCallback(RumiSlotEntity slot) {
		// Click Event
		// Do not Use on this case
	}
	public void OnPressRumiSlotEntityCallback(RumiSlotEntity slot, bool isDown) {
		// for Drag & Drop
		if(isDown == true) {
			// pressed: the set-drag time counts from here, not from the tweens of the last drop
			mElapsedSincePressed = 0.0f;
			GrabSet(slot);
			wasPressed = 0;
		}
		else {
			// Released
			wasPressed = 1;
			releasedSlot = slot;
		}
	}
	public void OnDropRumiSlotEntityCallback(RumiSlotEntity slot) {
		if(IsDraging() == true) {
			if(slot.mBlock) {
				WithdrawBlock(slot);
			}
			else {
				PlaceSetsUsingITween(slot);
			}
			wasPressed = 2;
		}
	}
	public void OnDragRumiSlotEntityCallback(RumiSlotEntity slot) {
		if(IsNotDraging() == true) {
			GrabSet(slot);
		}
	}
	///////////////////////////////////////////////////
	public void CheckBlockJumping() {
		if(isBlockJump == true) {
			isBlockJump = false;

			// Calc Column
			float cursorPosY = instance.transform.localPosition.y;
			float slotBaseSpriteY = GameEntityManager.instance.GetSlotLocalPosition(0, GameEntityManager.instance.ROW-1).y * GameEntityManager.instance.iPadScale;
			float diffLength = (cursorPosY - slotBaseSpriteY);
			float tempY = diffLength/((GameEntityManager.instance.blockHeight-12) * GameEntityManager.instance.iPadScale);
			// error 한계에 대한 보정이 0.x 단위까지 잡아준다.
			float balance = (GameEntityManager.instance.isUsingIPAD) ? 0.4f : 0.0f;

			int y = Mathf.CeilToInt(tempY - balance);
			// Converts the cursor height to a row index counted from the top and keeps it inside
			// 0..ROW-1; the result is not used.
			y = GameEntityManager.instance.ROW - y;
			// Bounding Check
			if(y < 0)					y = 0;
			else if(y >= GameEntityManager.instance.ROW)	y = GameEntityManager.instance.ROW - 1;
		}
	}


	public float GetDistanceBetweenPoints(Vector3 p1, Vector3 p2) {
		float dx = p1.x - p2.x;
		float dy = p1.y - p2.y;
		return Mathf.Sqrt((dx * dx) + (dy * dy));
	}
	public float GetDistanceFromCursor(Vector3 localPos) {
		Vector3 cursorPos = GetCursorLocalPosition();
		return GetDistanceBetweenPoints(localPos, cursorPos);
	}

	public Vector3 GetCursorLocalPosition() {
		return transform.localPosition;
	}
	public Vector3 GetCursorPosition() {
		return transform.position;
	}
	///////////////////////////////////////////////////
	#endregion public_method

	#region public_static_method
	// For Joker Block
	public void SetJokerCursor() {
		NGUITools.SetActiveChildren(mDraggedBlock[singleBlockIndex].gameObject, true);
	}
	#endregion public_static_method
}
