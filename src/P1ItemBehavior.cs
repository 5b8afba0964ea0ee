using UnityEngine;

/// <summary>
/// A piece of the sliding puzzle (Puzzle1): its type and variation, where it started and where it
/// is on the grid (positions 1..24), which way it faces and which way it last moved. Pressing a
/// piece selects it, so that a swipe then moves it.
/// </summary>
public class P1ItemBehavior : MonoBehaviour {

	public int facingDirection;
	public int lastMovementDirection;

	private int type;
	private int variation;
	private int position;
	private Vector3 startLocalPosition;
	private int startFacing;
	private bool _startKept;

	public int OriginalPosition { get; set; }

	public void SetItemType(int type) {
		this.type = type;
	}

	public int GetItemType() {
		return type;
	}

	public void SetVariation(int variation) {
		this.variation = variation;
	}

	public int GetVariation() {
		return variation;
	}

	public void SetPosition(int position) {
		this.position = position;
	}

	public int GetPosition() {
		return position;
	}

	void Start() {
		// Puzzle1 places the piece under the puzzle before its first frame; that is where it goes back to.
		startLocalPosition = transform.localPosition;
		startFacing = facingDirection;
		_startKept = true;
	}

	private void OnMouseDown() {
		FindObjectOfType<Puzzle1>().Select(gameObject);
	}

	/// <summary>
	/// Puts the piece back where and how it started; Puzzle1 marks the grid again.
	/// </summary>
	public void Reset() {
		if (_startKept) {
			transform.localPosition = startLocalPosition;
			facingDirection = startFacing;
		}
		position = OriginalPosition;
		lastMovementDirection = 0;
	}
}
