using UnityEngine;

/// <summary>
/// This script is attached on Puzzle_6 which is a parent gameobject in Scene8_Interactions.
/// This script holds the main functionalities of puzzle 6.
/// </summary>
public class Puzzle6 : MonoBehaviour {
	
	/// <summary>
	/// Called when the puzzle is loaded; here, the script finds Scene8 and its warning bubble.
	/// </summary>
	void Awake() {
		// The "as" cast gives null when the tagged object's InteractionBase is not a Scene8, and
		// every later use of scene would then fail.
		scene = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene8;
		// The puzzle starts parked at y 3000; ClosePuzzle sends it back to the same height.
		main.transform.position = new Vector3(0f, 3000f, -10f);
		warningBubble = creamWarning.GetComponent<GAFMovieClip>();
		bubbleOutline.SetActive(false);
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
	}

	/// <summary>
	/// Begins the puzzle.
	/// </summary>
	public void Begin() {
		PuzzleSkipMaskRemover mask = main.GetComponentInChildren<PuzzleSkipMaskRemover>();
		if(mask != null) {
			mask.ResetMask();
			mask.LiftMask();
		}
		// Removing before adding keeps exactly one subscription even if Begin runs again, so each
		// finished bubble schedules only one next timer.
		warningBubble.on_stop_play -= this.ActivateNextInterval; // sanity check
		warningBubble.on_stop_play += this.ActivateNextInterval;
		LeanTween.delayedCall(1f, () => {
			if(main != null) {
				main.GetComponentInChildren<PuzzleGuideBehavior>().SendMessageToGuide();
			}
		});
		
		// make sure the timer starts immediately after the puzzle activates
		this.InitiateTimer();
		
		// allow touch to affect the puzzle
		GameObject.FindObjectOfType<P6TouchController>().SetPuzzleState(true);
	}
	
	/// <summary>
	/// Resets the key object in the puzzle.
	/// </summary>
	public void Reset() {
		key.transform.localPosition = new Vector3(-106f, -2f, -1f);
		key.GetComponent<tk2dSprite>().FlipY = false;
	}
	
	/// <summary>
	/// Closes the puzzle.
	/// </summary>
	public void ClosePuzzle() {
		warningBubble.on_stop_play -= this.ActivateNextInterval; // sanity check
		warningBubble.stop(); // finish the warning bubble animation seemlessly, in case that ClosePuzzle is called when the animation is playing
		// lt only holds the most recent delayed call, so only that pending warning is cancelled.
		lt.cancel(); // cancel existing interval
		// stop doing invokes relevant to the warning bubble
		this.CancelInvoke("TimerIntervalHit");
		
		// Only y changes, so x and z stay wherever the puzzle was shown.
		main.transform.position = new Vector3(main.transform.position.x, 3000f, main.transform.position.z);
		// Quitting reports a false outcome; skipping and solving report true.
		scene.SetUnlatchPuzzleOutcome(false);
		main.GetComponentInChildren<PuzzleGuideBehavior>().DeactivateGuide();
	}
	
	/// <summary>
	/// Skips the puzzle.
	/// </summary>
	public void SkipPuzzle() {
		scene.SetUnlatchPuzzleOutcome(true);
	}
	
	/// <summary>
	/// Solves the puzzle.
	/// </summary>
	public void Solve() {
		LeanTween.scale(main, Vector2.zero, 0.5f);
		scene.SetUnlatchPuzzleOutcome(true);
		
		// disable touch; puzzle is done.
		GameObject.FindObjectOfType<P6TouchController>().SetPuzzleState(false);
	}
	
	/// <summary>
	/// Reads or sets whether the key's polygon collider is enabled; the key must have a
	/// PolygonCollider2D.
	/// </summary>
	public bool KeyCollider {
		get {
			return key.GetComponent<PolygonCollider2D>().enabled;
		}
		set {
			key.GetComponent<PolygonCollider2D>().enabled = value;
		}
	}
	
	/// <summary>
	/// Creates the timer using LeanTween that activates after 5 seconds; at the end of its cycle, this will display warning bubble with various string.
	/// </summary>
	public void InitiateTimer() {
		// The first warning plays 5 seconds after Begin; each later one is scheduled by
		// ActivateNextInterval.
		lt = LeanTween.delayedCall(5f, () => {
			TimerIntervalHit();
		});
	}
	
	/// <summary>
	/// Animates the appropriate warning dialouge once the timer interval has passed; also, increments the value 'currentWarning'.
	/// </summary>
	void TimerIntervalHit() {		
		// make sure we can animate
		if(!acceptInterval)
			return;
		
		// currentWarning runs from 1 to 5. Warnings 1 to 4 each play one bubble sequence, and hit
		// 5 closes the puzzle. When acceptInterval is false the method returns before this point,
		// so the count does not advance.
		switch (currentWarning) {
			case 1:
				this.AdjustWarningToLevel(1);
				warningBubble.setSequence("pumping", false);
				warningBubble.gotoAndPlay(warningBubble.currentSequence.startFrame);
				AudioController.Play("S8P_Warning1");
				break;
			case 2:
				this.AdjustWarningToLevel(2);
				warningBubble.setSequence("finish pump", false);
				warningBubble.gotoAndPlay(warningBubble.currentSequence.startFrame);
				AudioController.Play("S8P_Warning2");
				break;
			case 3:
				this.AdjustWarningToLevel(3);
				warningBubble.setSequence("walking", false);
				warningBubble.gotoAndPlay(warningBubble.currentSequence.startFrame);
				AudioController.Play("S8P_Warning3");
				break;
			case 4:
				this.AdjustWarningToLevel(4);
				warningBubble.setSequence("must leave", false);
				warningBubble.gotoAndPlay(warningBubble.currentSequence.startFrame);
				AudioController.Play("S8P_Warning4");
				break;
			case 5:
				ClosePuzzle();
				// remove this function cause we don't want further timers
				warningBubble.on_stop_play -= this.ActivateNextInterval;
				// Set to 0 because the increment below still runs, which leaves it at 1 so a later
				// Begin starts from the first warning.
				currentWarning = 0;
				break;
			default:
				break;
		}
		
		currentWarning++;

	}
	
	/// <summary>
	/// Occurs after a warning bubble finishes it's cycle; once the warning bubble finishes its animation, this function creates a new interval.
	/// </summary>
	/// <param name='_Clip'>
	/// GAF animation class that is currently being played.
	/// </param>
	void ActivateNextInterval(GAFMovieClip _Clip) {
		// The gap is 5 seconds from the end of the previous bubble animation, not from its start.
		lt = LeanTween.delayedCall(5f, () => {
			TimerIntervalHit();
		});
	}
	
	/// <summary>
	/// Adjusts the sequences of the warning bubbles to trigger events at a certain time.
	/// </summary>
	/// <param name='level'>
	/// Determines what type of warning bubble will be adjusted.
	/// </param>
	void AdjustWarningToLevel(int level) {
		// Triggers are cleared before the acceptInterval check, so once intervals stop, no outline
		// trigger from an earlier level remains.
		warningBubble.removeAllTriggers();
		
		// make sure we can add triggers
		if(!acceptInterval)
			return;
		
		// The frame pairs must fall inside the sequence chosen for that level in TimerIntervalHit.
		// For example, level 1 shows the outline from frame 17 to frame 197.
		switch(level) {
			case 1:
				warningBubble.addTrigger(this.OutlineBubbleToVisible, 17);
				warningBubble.addTrigger(this.OutlineBubbleToInvisible, 197);
				break;
			case 2:
				warningBubble.addTrigger(this.OutlineBubbleToVisible, 232);
				warningBubble.addTrigger(this.OutlineBubbleToInvisible, 411);
				break;
			case 3:
				warningBubble.addTrigger(this.OutlineBubbleToVisible, 446);
				warningBubble.addTrigger(this.OutlineBubbleToInvisible, 625);
				break;
			case 4:
				warningBubble.addTrigger(this.OutlineBubbleToVisible, 660);
				warningBubble.addTrigger(this.OutlineBubbleToInvisible, 839);
				break;
		}
	}
	
	/// <summary>
	/// Outlines the normal bubble to gold on certain frames.
	/// </summary>
	/// <param name='_Clip'>
	/// GAF animation class that is currently being played.
	/// </param>
	void OutlineBubbleToVisible(GAFMovieClip _Clip) {
		bubbleOutline.SetActive(true);
		mask1.SetActive(true);
		mask2.SetActive(true);
	}
	
	/// <summary>
	/// Unoutlines the normal bubble to gold on certain frames.
	/// </summary>
	/// <param name='_Clip'>
	/// GAF animation class that is currently being playing.
	/// </param>
	void OutlineBubbleToInvisible(GAFMovieClip _Clip) {
		bubbleOutline.SetActive(false);
		mask1.SetActive(false);
		mask2.SetActive(false);
	}
	
	/// <summary>
	/// Stops the puzzle from returning the timer after it has been finished.
	/// </summary>
	public void StopIntervals() {
		// A delayed call that is already pending still fires, but TimerIntervalHit then returns at
		// once, so no further warning plays.
		acceptInterval = false;
	}

	public GameObject key, main, creamWarning, bubbleOutline; // the gameobject of the puzzle container which has been refered on interactionBase
	public GameObject mask1, mask2; // the gameobject of the masks which masks the warning bubble when specified frames are playing
	
	private Scene8 scene; // the scene associated with this puzzle
	private GAFMovieClip warningBubble; // the gameobject of the warning bubble which holds the animation file
	private LTDescr lt; // the lean tween object holding the current tween
	private int currentWarning = 1; // current warning being used now
	private bool acceptInterval = true; // deterimines whether the puzzle should accept timer intervals or not
}
