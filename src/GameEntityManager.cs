/*
 * Builds and runs the board of a block-matching game. A single shared instance picks a column and
 * row count from the camera's aspect ratio. Initialize then clones one slot per grid cell under
 * named anchor transforms, wires each slot's input to RumiCursorEntity, and deals the blocks onto
 * random slots, reshuffling until no row holds a set. Adjacent occupied slots in a row form a
 * batch: UpdateSetStatus tests a batch as a same-color run or a same-number group, marks it, and
 * records its blocks in runMadeList or groupMadeList. Each validation checks whether every
 * non-joker block now sits in a set, and if so ends the game and shows the result UI. Clear
 * destroys the blocks and slots before the next Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * After make Blocks & Slots, passing
 * */
[System.Serializable]
public class GameEntityManager : BaseEntityManager {
	// Constant Parameters
	private const int COLUMN_MAX = 19; // according to actually display

	// declare functions to make single instance
	#region Singleton instance maker
	private static GameEntityManager _instance = new GameEntityManager();
	/// <summary>
	/// Runs when the static _instance is initialized, so a GameObject named "Camera" must already
	/// exist in the scene. It fixes the readonly grid size once. An aspect below iPadAspect matches
	/// no branch and leaves COLUMN and ROW at 0.
	/// </summary>
	private GameEntityManager() {
		rumiBlockEntityList = new List<RumiBlockEntity>();
		
		Camera mainCamera = GameObject.Find ("Camera").GetComponent<Camera>();
		// The 1.01 factor lifts ratios sitting just under a threshold over it. 16:9 gives 1.7778 *
		// 1.01 = 1.7956, above wideAspect 1.775, and 4:3 gives 1.3467, above iPadAspect.
		mCameraAspect = mainCamera.aspect * 1.01f; // magic number here, sadly cannnot escape it. original value is too irregular
		
		// Thresholds are tested from widest down, so the first one the scaled aspect reaches wins;
		// 16:10 scales to 1.616 and lands in the 17-column branch.
		if (mCameraAspect >= wideAspect) {
			COLUMN = COLUMN_MAX;
			ROW = 5;
			iPadScale = 1F;
			MyLogger.Log("DEBUG", "Screen aspect = "+mainCamera.aspect + " in 16:9 ratio");
		} else if(mCameraAspect >= goldenAspect) {
			COLUMN = 17;
			ROW = 5;
			iPadScale = 1F;
			MyLogger.Log ("DEBUG", "Screen aspect = "+mainCamera.aspect + " in 16:10 ratio");
		} else if(mCameraAspect >= iPhoneAspect) {
			COLUMN = 15;
			ROW = 5;
			iPadScale = 1F;
			MyLogger.Log ("DEBUG", "Screen aspect = "+mainCamera.aspect + " in 4:3, iPhone4");
		} else if(mCameraAspect >= iPadAspect) {
			// Only this branch sets isUsingIPAD, which makes Initialize use the iPad anchors with
			// no side padding; it also shrinks iPadScale.
			isUsingIPAD = true;
			COLUMN = 17;
			ROW = 6;
			iPadScale = 0.82F;
			MyLogger.Log ("DEBUG", "Screen aspect = "+mainCamera.aspect + " in IPad");
		}
		
		// Indexed [x, y], i.e. [column, row], throughout this class.
		slotArray = new RumiSlotEntity[this.COLUMN, this.ROW];
	}
	public static GameEntityManager instance {
		get {return _instance;}
	}
	#endregion
	#region Member Variable
	/// <summary>
	/// Every block made by CreateBlocks, in the same order as the info list it came from;
	/// PlaceBlockRandomly depends on that index match.
	/// </summary>
	private List<RumiBlockEntity> rumiBlockEntityList;
	private RumiSlotEntity[,] slotArray;

	/// <summary>
	/// Blocks currently counted in valid groups; together with runMadeList, its count feeds
	/// CheckGameClearCondition.
	/// </summary>
	public List<RumiBlockEntity> groupMadeList = new List<RumiBlockEntity>();
	/// <summary>
	/// Blocks currently counted in valid runs; FindStraight and CountSpecificColorRuns read their
	/// stored set sizes.
	/// </summary>
	public List<RumiBlockEntity> runMadeList = new List<RumiBlockEntity>();

	// calculation variable
	private float mCameraAspect;

	// parent
	private readonly float wideAspect = 1.775f;
	private readonly float goldenAspect = 1.6f;
	private readonly float iPhoneAspect = 1.5f;
	private readonly float iPadAspect = 1.3333334F;

	public readonly bool isUsingIPAD;
	public readonly int COLUMN;
	public readonly int ROW;
	/// <summary>
	/// Multiplies slot anchor positions before they are compared with the cursor position in
	/// GetNearestEmptySlotFromCursor.
	/// </summary>
	public readonly float iPadScale;

	// Accessible Game Parameter
	public readonly int blockWidth = 64; // temp size
	public readonly int blockHeight = 104; // temp size

	/// <summary>
	/// Parent of every cloned block; set at the start of Initialize, before CreateBlocks needs it.
	/// </summary>
	private Transform mParentPanel;
	#endregion
	#region public method
	// Called before game started
	public void Initialize(List<RumiBlockEntityInfo> blockEntityInfoList) {
		// Initialize fills slotArray, so slot lookups only work after it. The background width
		// follows the same aspect thresholds as the constructor.
		mParentPanel = GameObject.Find("Block Panel").transform;
		// variable restart
		GameController.instance.jokerCountsInSet = 0;

		// set background size
		if (mCameraAspect >= wideAspect) {
			//normal background
		} else if(mCameraAspect >= goldenAspect) {
			GameObject backgroundPanel = GameObject.Find("spriteBackgroundArea");
			UISprite backgroundSprite = backgroundPanel.GetComponent<UISprite>();

			backgroundSprite.width = 1130;
		} else if(mCameraAspect >= iPhoneAspect) {
			GameObject backgroundPanel = GameObject.Find("spriteBackgroundArea");
			UISprite backgroundSprite = backgroundPanel.GetComponent<UISprite>();
			
			backgroundSprite.width = 1024;
		} else if(mCameraAspect >= iPadAspect) {
			GameObject backgroundPanel = GameObject.Find("spriteBackgroundArea");
			UISprite backgroundSprite = backgroundPanel.GetComponent<UISprite>();
			
			backgroundSprite.width = 934;
		}

		// make slotArray
		// Determine position to insert blocks
		int xSpace = (COLUMN_MAX - COLUMN) / 2;
		// Anchors are named by index in a 19-wide grid. With COLUMN 17 the padding is 1, so row 0
		// uses names 1 to 17; adding twice the padding after each row gives row 1 names 3 + j + 17
		// = 20 to 36. In general the name is padding + j + 19 * i.
		int ySpace = (COLUMN_MAX - COLUMN) / 2;

		// find points
		GameObject parentSlot;
		// iPad anchors are numbered densely from 0 to COLUMN*ROW-1, so no padding is added.
		if (isUsingIPAD) {
			parentSlot = GameObject.Find("Slot Position iPad");

			xSpace = 0;
			ySpace = 0;
		} else {
			parentSlot = GameObject.Find("Slot Position");
		}

		for (int i=0;i<this.ROW;i++) {
			for (int j=0;j<this.COLUMN;j++) {
				string slotString = System.Convert.ToString(xSpace+j+i*this.COLUMN);
				// Every computed name must exist as a child of the anchor parent.
				Transform slotTransform = parentSlot.transform.Find(slotString).GetComponent<Transform>();
			
				GameObject prefab = Loader.LoadPrefab(Defines.SLOT_LOAD_PATH);
				GameObject obj = Creater.Clone(prefab);

				// Each cell gets its own clone; slotArray[j, i] is column j, row i.
				slotArray[j, i] = obj.GetComponent<RumiSlotEntity>();
				// Slot Init
				Vector3 tempVector = new Vector3(slotTransform.position.x,slotTransform.position.y,0F);

				// set slot at empty set block
				slotArray[j, i].Initialize(j, i,tempVector, new RumiSlotEntity.OnPressDelegate(RumiCursorEntity.instance.OnPressRumiSlotEntityCallback)
				                           , new RumiSlotEntity.OnClickDelegate(RumiCursorEntity.instance.OnClickRumiSlotEntityCallback)
				                           , new RumiSlotEntity.OnDropDelegate(RumiCursorEntity.instance.OnDropRumiSlotEntityCallback)
				                           , new RumiSlotEntity.OnDragDelegate(RumiCursorEntity.instance.OnDragRumiSlotEntityCallback));
				 
				// Slot set Parent
				slotArray[j, i].transform.parent = slotTransform.transform;
				// Assigning a parent keeps the world scale by changing localScale; resetting it to
				// 1 makes the slot take the anchor's scale.
				slotArray[j, i].transform.localScale = new Vector3(1F,1F,1F);

				// set empty of Cursor
				RumiCursorEntity.instance.OnSlotSettingFree(slotArray[j, i]);
			}

			xSpace += ySpace*2;
		}

		MyLogger.Log("DEBUG", "slotArray size: "+slotArray.Length);
		// Place Blocks
		CreateBlocks(blockEntityInfoList);
		// Blocks are dealt only after every slot exists; empty slots are then made non-collidable.
		RumiCursorEntity.instance.SetEmptySlotCollidableStatus(false);
	}
	// Called after game ended
	public void Clear() {
		// Destroys all block objects, then the remaining slots, nulling their entries so a second
		// Clear skips them. COLUMN and ROW stay fixed, so the next Initialize refills an array of
		// the same size.
		for (int i=0;i<rumiBlockEntityList.Count;i++) {
			Destroy(rumiBlockEntityList[i].gameObject);
		}
		for (int i=0;i<this.COLUMN;i++) {
			for (int j=0;j<this.ROW;j++) {
				if (slotArray[i, j] != null) {
					MyLogger.Log("DESTORY", "BLOCK ENTITY");
					Destroy(slotArray[i, j].gameObject);
					slotArray[i,j] = null;
				}
			}
		}

		rumiBlockEntityList.Clear();
		runMadeList.Clear();
		groupMadeList.Clear();
	}
	/// <summary>
	/// Returns null for any index outside the grid; GetNearestEmpty treats that null as its stop
	/// signal.
	/// </summary>
	public RumiSlotEntity GetSlot(int x, int y) {
		if (x >= COLUMN || x < 0) {
			return null;
		}
		
		if (y >= ROW || y < 0) {
			return null;
		}
		
		return slotArray[x, y];
	}
	/// <summary>
	/// Scans row yIdx for empty slots and keeps the one whose scaled anchor x is closest to the
	/// cursor's local x. The strict comparison keeps the lowest column on a tie. yIdx must be a
	/// valid row, because it indexes slotArray directly.
	/// </summary>
	public RumiSlotEntity GetNearestEmptySlotFromCursor(int yIdx, bool downward = true) {
		Vector3 localposition = RumiCursorEntity.instance.GetCursorLocalPosition();
		RumiSlotEntity selectedEmptySlot = null;
		float targetDistance = 10000; // arbitrary big distance

		// calculate (unity) distance between each empty slot
		for (int i=0;i<this.COLUMN;i++) {
			if (slotArray[i, yIdx].mBlock != null) continue;

			Vector3 slotPosition = (slotArray[i, yIdx].transform.parent.localPosition)*iPadScale;
			float tempDistance = Mathf.Abs(slotPosition.x - localposition.x);
			
			if (tempDistance < targetDistance) {
				selectedEmptySlot = slotArray[i, yIdx];
				targetDistance = tempDistance;
			}
			MyLogger.Red("GetNearestEmptySlotFromCursor", " : ("+ slotPosition + ")");
			MyLogger.Red("GetNearestEmptySlotFromCursor", " : ("+ localposition + ")");
		}
		#region downward is during iPAD updown'ing
		// A full row sends the search one row down. At the bottom row it turns upward with
		// downward false. An upward search keeps climbing and returns null if row 0 is full too.
		if (selectedEmptySlot == null) {
			if (downward) {
			if(yIdx < ROW-1) {
				selectedEmptySlot = GetNearestEmptySlotFromCursor(yIdx+1);
			} else {
				selectedEmptySlot = GetNearestEmptySlotFromCursor(yIdx-1, false);
			}
			} else {
				if (yIdx > 0) {
					selectedEmptySlot = GetNearestEmptySlotFromCursor(yIdx-1, false);
				}
			}
		}
		#endregion
		return selectedEmptySlot;
	}
	// downward is composed of two function, downwardIpad and upwardIpad
	public RumiSlotEntity GetNearestEmpty(int xIdx, int yIdx, bool isDownward = true, int carry = 0) {
		carry++;
		int vertCarry = isDownward ? 1 : -1;
		// check if outbound
		RumiSlotEntity slot = GetSlot(xIdx, yIdx);
		if (slot == null) return null;
		if (slot.mBlock == null) return slot;
		
		// carry counts the calls made in this row: its parity picks the direction and its size is
		// the jump across the starting column.
		if (carry % 2 == 0) {
			if (xIdx + carry > instance.COLUMN -1) {
				carry++;
				if (xIdx - 1 < 0) {
					return GetNearestEmpty(xIdx + carry/2, yIdx + vertCarry, isDownward);
				}
				
				return GetNearestEmpty(xIdx - 1, yIdx, isDownward, carry);
			}
			
			return GetNearestEmpty(xIdx + carry, yIdx, isDownward, carry);
		} else {
			if (xIdx - carry < 0) {
				carry++;
				if (xIdx + 1 > instance.COLUMN -1) {
					return GetNearestEmpty(xIdx - carry/2 + 1, yIdx + vertCarry, isDownward);
				}
				return GetNearestEmpty(xIdx + 1, yIdx, isDownward, carry);
			}
			
			return GetNearestEmpty(xIdx - carry, yIdx, isDownward, carry);
		}
	}
	/// <summary>
	/// Checks that columns slot.x+start up to slot.x+end-1 of the slot's row are inside the grid
	/// and empty; end is exclusive. On success slot becomes the leftmost of those slots: slot x 3
	/// with start -1 and end 2 checks columns 2, 3 and 4 and yields slot (2, y). On failure slot is
	/// left unchanged.
	/// </summary>
	public bool IsSlotHasEnoughSpace(ref RumiSlotEntity slot, int start, int end) {
		MyLogger.Yellow ("IsSlotHasEnoughSpace", "------SELECTED SLOT : ("+slot.x+","+slot.y+") "+start +","+end);
		if (slot.x+ end > this.COLUMN) {
			return false;
		}
		if (slot.x+start < 0) {
			return false;
		}
		
		for (int i=start;i<end;i++) {
			if (IsSlotUsed(slot.x+i, slot.y)) return false;
		}
		
		slot = slotArray[slot.x+start, slot.y];
		return true;
	}
	#endregion
	#region Attached with Slot interaction
	// search and check set. if possible, validate the set by marking green star, and deactive green star otherwise
	public bool UpdateSetStatus(RumiSlotEntity slot) {
		// For an empty slot, the batches on both sides are re-evaluated, and the right side's
		// result overwrites the left's. For an occupied slot, its own batch is evaluated. The
		// result is false when no batch was evaluated.
		bool answer = false;
		RumiBlockEntity block = slot.mBlock;
		int start, end;

		if(block == null) {
			if(IsSlotUsed(slot.x-1, slot.y)) {
				if(FindBatch(slot.y, out start, out end, slot.x-1))
					answer = UpdateIfBatchIsSet(slot.y, start, end);
			}
			if(IsSlotUsed(slot.x+1, slot.y)) {
				if(FindBatch(slot.y, out start, out end, slot.x+1))
					answer = UpdateIfBatchIsSet(slot.y, start, end);
			}
		} else {
			if(FindBatch(slot.y, out start, out end, slot.x))
				answer = UpdateIfBatchIsSet(slot.y, start, end);
		}

		return answer;
	}
	/// <summary>
	/// Gives the inclusive column range of the batch around slot.x; FindBatch fails only for a
	/// column outside the grid.
	/// </summary>
	public bool GetSetConsistOfSlot(RumiSlotEntity slot, out int start, out int end) {
		start = end = 0;

		if(FindBatch(slot.y, out start, out end, slot.x)) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Decrements jokerCountsInSet only for a joker that was counted, mirroring ValidateSet, which
	/// counts a joker only when it was not yet part of a set. Removing from a list the block is not
	/// in does nothing.
	/// </summary>
	public void UnCheckSet(RumiBlockEntity block) {
		if (!block.IsBlockNotPartofSet()) {
			if(block.IsJokerBlock()) {
				GameController.instance.jokerCountsInSet--;
			}
		}
		block.UpdateSetSize(0);
		runMadeList.Remove (block);
		groupMadeList.Remove (block);
	}
	#endregion
	#region private method
	#region Attached with make
	// create prefab blocks, place individually in the block parent
	private RumiBlockEntity CreateBlockFromPrefab(RumiBlockEntityInfo block) {
		// A joker takes the joker prefab whatever its color; other blocks map their color modulo
		// COLORSIZE to one of four prefabs. The clone goes under mParentPanel, so Initialize must
		// have set it first.
		GameObject prefab = null;
		int color = block.color % Defines.COLORSIZE;
		// Prefab call for each block
		if(block.isJoker) {
			prefab = Loader.LoadPrefab(Defines.JOKER_LOAD_PATH);
		} else if(color == 0) {
			prefab = Loader.LoadPrefab(Defines.RED_LOAD_PATH);
		} else if(color == 1) {
			prefab = Loader.LoadPrefab(Defines.GREEN_LOAD_PATH);
		} else if(color == 2) {
			prefab = Loader.LoadPrefab(Defines.BLUE_LOAD_PATH);
		} else if(color == 3) {
			prefab = Loader.LoadPrefab(Defines.BLACK_LOAD_PATH);
		} else {
			MyLogger.Red("DEBUG", "color value corrupted, check the initiation");
		}
		
		GameObject tempObj = Creater.Clone(prefab);
		tempObj.transform.parent = mParentPanel;
		
		RumiBlockEntity tempBlockEntity = tempObj.GetComponent<RumiBlockEntity>();
		tempBlockEntity.SetAnimationEntity();
		if(block.isJoker) { 
			tempBlockEntity.SetJoker(true);
		}
		return tempBlockEntity;
	}
	// get random number in some range, number means coordinate. i.e if COLUMN 10, ROW 5, generate 50 random number.
	private List<int> GetRandomPositionList(int size) {
		// Builds a random permutation of 0 to size-1 by drawing from the shrinking pool;
		// Random.Range's integer upper bound is exclusive. Each index appears exactly once; size 3
		// might give [2, 0, 1].
		List<int> answerList = new List<int>();
		List<int> removeList = new List<int>();

		for (int i=0;i<size;i++) answerList.Add(i);

		for (int i=0;i<size;i++) {
			int random = Random.Range(0, answerList.Count);
			removeList.Add(answerList[random]);
			answerList.RemoveAt(random);
		}

		return removeList;
	}
	private void PlaceBlockRandomly(List<RumiBlockEntityInfo> blockEntityInfoList) {
		// Needs at most COLUMN*ROW blocks, and blockEntityInfoList in the same order as
		// rumiBlockEntityList.
		List<int> removeList = GetRandomPositionList(COLUMN*ROW);
		// A reshuffle first takes every block off its slot and out of the sets of the last try.
		for(int i=0;i<rumiBlockEntityList.Count;i++) {
			if(rumiBlockEntityList[i].mSlot != null) {
				rumiBlockEntityList[i].mSlot.mBlock = null;
				RumiCursorEntity.instance.OnSlotSettingFree(rumiBlockEntityList[i].mSlot);
			}
			UnCheckSet(rumiBlockEntityList[i]);
		}
		for(int i=0;i<rumiBlockEntityList.Count;i++) {
			// Cell indices are row-major: with COLUMN 17, index 40 gives x 6, y 2.
			int x = removeList[i] % COLUMN;
			int y = removeList[i] / COLUMN;

			RumiBlockEntityInfo block = blockEntityInfoList[i];
			RumiBlockEntity blockEntity = rumiBlockEntityList[i];
			
			blockEntity.Initialize(block.color, block.number, slotArray[x, y].transform.position);

			RumiCursorEntity.instance.PlaceInitialBlock(blockEntity, slotArray[x,y]);
		}
	}
	
	// Make Block and put it into Block parent.
	private void CreateBlocks(List<RumiBlockEntityInfo> blockEntityInfoList) {
		List<int> removeList = GetRandomPositionList (this.COLUMN*this.ROW);

		// make block prefab
		for(int i=0;i<blockEntityInfoList.Count;i++) {
			RumiBlockEntityInfo block = blockEntityInfoList[i];
			RumiBlockEntity newBlockEntity = CreateBlockFromPrefab(block);

			rumiBlockEntityList.Add(newBlockEntity);
		}
		
		// check if there is set.
		bool isSetExist = false;
		int start, end;
		// Reshuffles the whole board until no block's batch forms a run or a group, so the deal
		// starts with no ready-made set.
		while(true) {
			isSetExist = false;
			PlaceBlockRandomly(blockEntityInfoList);
			for(int i=0;i<rumiBlockEntityList.Count;i++) {
				RumiSlotEntity slot = rumiBlockEntityList[i].mSlot;
				// Only looks for a set: validating one here would sound, light and count it during the deal.
				if(FindBatch(slot.y, out start, out end, slot.x) && (FindSameColorSet(slot.y, start, end) || FindSameNumberSet(slot.y, start, end)))
					isSetExist = true;
			}
			if(!isSetExist) {
				break;
			}
		}
	}

	#endregion
	#region check status
	private bool UpdateIfBatchIsSet(int yIdx, int start, int end) {
		// The run rule is tested before the group rule, so a batch passing both is recorded as a
		// run. A batch passing neither is unmarked block by block.
		if (FindSameColorSet(yIdx, start, end)) {
			ValidateSet(yIdx, start, end, runMadeList);
			
			return true;
		}
		if (FindSameNumberSet(yIdx, start, end)) {
			ValidateSet(yIdx, start, end, groupMadeList);
			
			return true;
		}
		
		InvalidateSet(yIdx, start, end);
		return false;
	}
	/// <summary>
	/// Covers start to end inclusive. Blocks already counted keep their single list entry, so
	/// revalidating a grown batch adds only the new ones. The stored set size is end - start, one
	/// less than the length: three blocks at 4 to 6 store 2.
	/// </summary>
	private void ValidateSet(int yIdx, int start, int end, List<RumiBlockEntity> setList) {
		SoundController.instance.Play(SoundName.GAME_CONNECTEDBLOCK, true);

		for (int i=start;i<=end;i++) {
			RumiBlockEntity block = slotArray[i, yIdx].mBlock;
			block.ActiveSetSprite(true);
			block.Play("blockDropped");

			if(block.IsBlockNotPartofSet()) { 
				setList.Add (block);
				if(block.IsJokerBlock()) {
					GameController.instance.jokerCountsInSet++;
				}
			}

			block.UpdateSetSize(end-start);
		}
		// Every validation ends by testing the clear condition.
		CheckGameClearCondition();
	}
	private void InvalidateSet(int yIdx, int start, int end) {
		for (int i=start;i<=end;i++) {
			slotArray[i, yIdx].mBlock.ActiveSetSprite(false);
			UnCheckSet(slotArray[i, yIdx].mBlock);
		}
	}
	#endregion
	#region check continuous set after various interaction
	/// <summary>
	/// True if any group block stores set size 3, i.e. belongs to a group of four, and has number
	/// 6.
	/// </summary>
	private bool FindSevenPoker() {
		for (int i=0;i<groupMadeList.Count;i++) {
			if (groupMadeList[i].GetSetSize() == 3 && groupMadeList[i].GetNumber() == 6) {
				return true;
			}
		}
		
		return false;
	}
	/// <summary>
	/// A stored size of 7 or more means a run of at least eight blocks.
	/// </summary>
	private bool FindStraight() {
		for (int i=0;i<runMadeList.Count;i++) {
			if (runMadeList[i].GetSetSize() >=7) {
				return true;
			}
		}
		
		return false;
	}
	/// <summary>
	/// Each block of a run of length L adds L to runList, so one run contributes L copies of L. The
	/// loop takes the first value, removes that many copies and counts one run. Red runs of 3 and 5
	/// give [3,3,3,5,5,5,5,5]: three 3s go, then five 5s, for a result of 2. With no run of that
	/// color it returns 0.
	/// </summary>
	private int CountSpecificColorRuns(int colorToFind) {
		int runsInSpecificColor = 0;
		List<int> runList = new List<int>();
		
		// Get the length of runs with specific color
		for (int i=0;i<runMadeList.Count;i++) {
			if (runMadeList[i].GetColor() == colorToFind) {
				runList.Add (runMadeList[i].GetSetSize()+1);
			}
		}
		// if there is no color in run, return immediately
		if (runList.Count == 0) {
			return 0;
		}
		
		int lengthToFind = runList[0];

		int remainingCountInSpecificLength = lengthToFind;
		
		// main part to count runs of Specific color
		// concept : if there is five set in run,
		// e.g) red 5678 + 6789, there are two red 5 set, 3 red 6 set, so it is third row from down - finally 7th red run count
		int index = 0;
		while(runList.Count > 0) {
			// index only locates a matching value; Remove then drops the first copy in the list.
			if (runList[index] != lengthToFind) {
				index++;
				continue;
			} else {
				runList.Remove (lengthToFind);
				remainingCountInSpecificLength --;
				if (remainingCountInSpecificLength == 0) {
					runsInSpecificColor ++;
					if (runList.Count == 0) {
						return runsInSpecificColor;
					}

					lengthToFind = runList[0];
					remainingCountInSpecificLength = lengthToFind;
					index = 0;
				}
			}
		}
		return runsInSpecificColor;
	}
	#endregion
	// Find batch sequence from origin [special case in boundary]
	private bool FindBatch (int y, out int start, out int end, int origin) {
		if (origin < 0 || origin > this.COLUMN-1) {
			start = end = -1;
			return false;
		}
		start = end = origin;

		while (start > 0) {
			if (!IsSlotUsed(start-1, y)) {
				break;
			}
			start = start-1;
		}

		while (end < instance.COLUMN) {
			if (!IsSlotUsed(end+1, y)) {
				break;
			}
			end = end+1;
		}

		return true;
	}
	/// <summary>
	/// Coordinates outside the grid count as unused, which is what stops FindBatch at the edges.
	/// </summary>
	private bool IsSlotUsed(int x, int y) {
		if (x >= this.COLUMN || x < 0) {
			return false;
		}
		
		if (y >= this.ROW || y < 0) {
			return false;
		}
		
		if (slotArray[x, y].mBlock == null) {
			return false;
		}
		
		return true;
	}
	private bool HavingSameColor(RumiBlockEntity a, RumiBlockEntity b) {
		return (a.GetColor() == b.GetColor());
	}
	private bool NotHavingSameColor(RumiBlockEntity a, RumiBlockEntity b) {
		return !(HavingSameColor(a, b));
	}
	/// <summary>
	/// True unless the number gap equals the column gap; columns 2 and 5 holding 4 and 7 are in
	/// order.
	/// </summary>
	private bool NotInNumericalOrder(int i, int j, int yIdx) {
		int carry = j - i;
		int num1 = slotArray[i, yIdx].mBlock.GetNumber();
		int num2 = slotArray[j, yIdx].mBlock.GetNumber();
		
		return !((num2 - num1) == carry);
	}
	// validate joker set is acceptable, joker blocks stands upon boundary
	private bool CheckIfBoundaryInvalidJoker(int yIdx, int start, int last) {
		int setLen = last - start - 1;
		if(slotArray[start, yIdx].mBlock.IsJokerBlock()) {
			int jokerCount = 1;
			while(jokerCount < setLen+1) {
				if(!slotArray[start+jokerCount, yIdx].mBlock.IsJokerBlock()) {
					break;
				}
				jokerCount++;
			}
			if(slotArray[start+jokerCount, yIdx].mBlock.GetNumber() < jokerCount) {
				return true;
			}
		}
		if(slotArray[last, yIdx].mBlock.IsJokerBlock()) {
			int jokerCount = 1;
			while(jokerCount < setLen+1) {
				if(!slotArray[last-jokerCount, yIdx].mBlock.IsJokerBlock()) {
					break;
				}
				jokerCount++;
			}
			if(slotArray[last-jokerCount, yIdx].mBlock.GetNumber() >= Defines.NUMBERSIZE-jokerCount) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Returns -1 when every block in the range is a joker.
	/// </summary>
	private int GetColorNotFromJoker(int yIdx, int start, int last) {
		// when every block is joker (joker + joker)
		// do nothing in this check : it will be checked in every rule (in this case there is no joker)
		for (int i=start;i<=last;i++) {
			if(!slotArray[i, yIdx].mBlock.IsJokerBlock()) {
				return slotArray[i, yIdx].mBlock.GetColor();
			}
		}
		return -1;
	}
	/// <summary>
	/// Compares every pair in the range, not just neighbours. Each non-joker pair must share a
	/// color and have a number gap equal to its column gap, so jokers can fill gaps, as in red 3,
	/// joker, red 5. A joker in any pair is recolored to the run's color, even if the run is then
	/// rejected.
	/// </summary>
	private bool FindSameColorSet(int yIdx, int start, int last) {
		int temp = last+1-start;
		if (temp < Defines.MINRUNSIZE) {
			return false;
		}
		if(CheckIfBoundaryInvalidJoker(yIdx, start, last)) {
			return false;
		}
		int color = GetColorNotFromJoker(yIdx, start, last);
		for (int i=start;i<last;i++) {
			for (int j=1;j<=last-i;j++) {
				if(slotArray[i, yIdx].mBlock.IsJokerBlock()) {
					slotArray[i, yIdx].mBlock.SetColor(color);
				} else if (slotArray[i+j, yIdx].mBlock.IsJokerBlock()) {
					slotArray[i+j, yIdx].mBlock.SetColor(color);			
				} else {
					bool differentColor = NotHavingSameColor (slotArray[i, yIdx].mBlock, slotArray[i+j, yIdx].mBlock);
					bool innumericalOrder = NotInNumericalOrder(i,i+j, yIdx);
					if (differentColor || innumericalOrder) {
						return false;
					}
				}
			}
		}

		return true;
	}
	/// <summary>
	/// The length must lie between MINGROUPSIZE and MAXGROUPSIZE. Every non-joker pair must share a
	/// number and differ in color; pairs that include a joker are skipped.
	/// </summary>
	private bool FindSameNumberSet(int yIdx, int start, int last) {
		int temp = last+1-start;
		if (temp < Defines.MINGROUPSIZE || temp > Defines.MAXGROUPSIZE) {
			return false;
		}
		
		for (int i=start;i<last;i++) {
			for (int j=1;j<=last-i;j++) {
				if(slotArray[i, yIdx].mBlock.IsJokerBlock() || slotArray[i+j, yIdx].mBlock.IsJokerBlock()) {
					continue;
				}
				bool b = HavingSameColor(slotArray[i, yIdx].mBlock, slotArray[i+j, yIdx].mBlock);
				bool c = !(slotArray[i, yIdx].mBlock.GetNumber() == slotArray[i+j, yIdx].mBlock.GetNumber());
				if (b || c) {
					return false;
				}
			}
		}
		
		return true;
	}
	#region GameStatus
	/// <summary>
	/// Grants PERFECT_DEFENCE when no joker is counted inside a set.
	/// </summary>
	private void ApplyAchievementAcomplishedInGame() {
		if (GameController.instance.jokerCountsInSet == 0) {
			Me.instance.SetCompeletedAchievement(Defines.AchievementCode.PERFECT_DEFENCE, true);
		}
	}
	/// <summary>
	/// The board is cleared when the non-joker blocks in the made lists reach the non-joker blocks
	/// made: with 40 made, 2 of them jokers, 38 are needed. It then disables the controller and
	/// opens the result UI.
	/// </summary>
	private bool CheckGameClearCondition() {
		int validBlockCount = groupMadeList.Count+runMadeList.Count;
		if((validBlockCount - GameController.instance.jokerCountsInSet) >= (GameController.instance.TotalBlockMadeCount - GameController.instance.JokerMade)) {
			ApplyAchievementAcomplishedInGame();
			GameController.instance.SetControllerEnable(false);
			GameUIEntityManager.instance.ShowResultUI();
			return true;
		}
		return false;
	}
	#endregion
	/// <summary>
	/// Returns the local position of the anchor the slot was parented to in Initialize; bounds
	/// problems are logged.
	/// </summary>
	public Vector3 GetSlotLocalPosition(int x, int y) {
		if (x >= this.COLUMN || x < 0) {
			MyLogger.Red("In GameEntityManager-GetSlotPosition", "---X--- Index out of bound");
		}
		
		if (y >= this.ROW || y < 0) {
			MyLogger.Red("In GameEntityManager-GetSlotPosition", "---Y--- Index out of bound");
		}

		return (slotArray[x, y].transform.parent.localPosition);
	}
	#endregion
}
