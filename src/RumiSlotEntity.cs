/*
 * One cell of the board grid. Initialize stores its column and row, its four input callbacks and
 * its position, then hides its children and clears its tile. NGUI press, click, drag and drop
 * events are forwarded to those callbacks, with drag passed on only while the cell holds a tile.
 */
using UnityEngine;

public class RumiSlotEntity : MonoBehaviour {
	public delegate void OnPressDelegate(RumiSlotEntity rumiSlotEntity, bool isPressed);
	public delegate void OnClickDelegate(RumiSlotEntity rumiSlotEntity);
	public delegate void OnDropDelegate(RumiSlotEntity rumiSlotEntity);
	public delegate void OnDragDelegate(RumiSlotEntity rumiSlotEntity);

	private OnPressDelegate	OnPressCallback;
	private OnClickDelegate	OnClickCallback;
	private OnDropDelegate	OnDropCallback;
	private OnDragDelegate	OnDragCallback;


	/// <summary>
	/// The tile currently held here; null when the cell is empty.
	/// </summary>
	public RumiBlockEntity	mBlock;

	// My absolute position in NGUI
	public int				x;
	public int				y;

	public Vector3			pos;

	public void Initialize(
		int x, int y, Vector3 pos, 
		OnPressDelegate OnPressCallback,
		OnClickDelegate OnClickCallback,
		OnDropDelegate OnDropCallback,
		OnDragDelegate OnDragCallback) {

		this.OnPressCallback = OnPressCallback;
		this.OnClickCallback = OnClickCallback;
		this.OnDropCallback = OnDropCallback;
		this.OnDragCallback = OnDragCallback;

		this.x = x;
		this.y = y;

		this.pos = pos;
		// z is forced to 0, while the pos field keeps the value as given.
		transform.position = new Vector3(pos.x, pos.y, 0);

		// Hides every child object of the cell until a tile is placed.
		ClearSlot();
		mBlock = null;
	}

	private void OnPress(bool isDown) {
		// Invokes the callback without a null check, so a callback not set through Initialize
		// throws here.
		OnPressCallback(this, isDown);
	}
	private void OnClick() {
		OnClickCallback(this);
	}

	private void OnDrag(Vector2 delta) {
		// Dragging an empty cell sends nothing.
		if(mBlock != null) {
			OnDragCallback(this);
		}
	}

	private void OnDrop(GameObject gameObject) {
		// The dropped GameObject argument is not passed on; only this cell is reported.
		OnDropCallback(this);
	}

	private void ClearSlot() {
		NGUITools.SetActiveChildren(gameObject, false);
	}
}
