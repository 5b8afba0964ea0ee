using UnityEngine;

/// <summary>
/// This script is attached in various buttons within the puzzle; this script sends a message to it's parent puzzle with a certain message (e.g. UI Close Button, Undo Button, etc.)
/// </summary>
public class PuzzleButtonBehavior : MonoBehaviour {
	void Start() {
		sprite = GetComponent<tk2dSprite>();
	}
	
	void OnMouseDown() {
		ToggleSprite(true);
    }
	
	/// <summary>
	/// Touches the end.
	/// </summary>
	void OnMouseUp() {
		// The zero-length raycast tests only the collider under the cursor. Releasing anywhere
		// else cancels the action and leaves the sprite to OnMouseExit.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		
		// make sure we mouse-up in the same gameobject
		if(hit.collider != null) {
			if(hit.transform.gameObject == this.gameObject) {
				ToggleSprite(false);
				
				// the whole touch was successfully handled; play the confirm sound
				AudioController.Play("OnTap");
				
				// puzzleID picks the puzzle type and the GameObject's name picks the action. Names
				// must match exactly. An unmatched name still plays the tap sound and does nothing
				// else.
				switch(puzzleID) {
					case 1:
						// FindObjectOfType returns the first active instance it finds, so only one
						// instance of each puzzle should be active at a time.
						if(name.Equals("Reset"))
							GameObject.FindObjectOfType<Puzzle1>().Reset();
						else if(name.Equals("Quit"))
							GameObject.FindObjectOfType<Puzzle1>().ClosePuzzle();
						else if(name.Equals("Skip"))
							GameObject.FindObjectOfType<Puzzle1>().SkipPuzzle();
						else if(name.Equals("Info"))
							GameObject.FindObjectOfType<PuzzleGuideBehavior>().SendMessageToGuide();
						break;
					case 2:
						if(name.Equals("Solve"))
							GameObject.FindObjectOfType<Puzzle2>().Solve();
						else if(name.Equals("Reset"))
							GameObject.FindObjectOfType<Puzzle2>().Reset();
						else if(name.Equals("Quit"))
							GameObject.FindObjectOfType<Puzzle2>().ClosePuzzle();
						else if(name.Equals("Skip"))
							GameObject.FindObjectOfType<Puzzle2>().SkipPuzzle();
						else if(name.Equals("Info"))
							GameObject.FindObjectOfType<PuzzleGuideBehavior>().SendMessageToGuide();
						break;
					case 3:
						if(name.Equals("Solve"))
							GameObject.FindObjectOfType<Puzzle3>().Solve();
						else if(name.Equals("Reset"))
							GameObject.FindObjectOfType<Puzzle3>().Reset();
						else if(name.Equals("Quit"))
							GameObject.FindObjectOfType<Puzzle3>().ClosePuzzle();
						else if(name.Equals("Skip"))
							GameObject.FindObjectOfType<Puzzle3>().SkipPuzzle();
						else if(name.Equals("Info"))
							GameObject.FindObjectOfType<PuzzleGuideBehavior>().SendMessageToGuide();
						break;
					case 4:
						if(name.Equals("Solve"))
							GameObject.FindObjectOfType<Puzzle4>().Solve();
						else if(name.Equals("Reset"))
							GameObject.FindObjectOfType<Puzzle4>().Reset();
						else if(name.Equals("Quit"))
							GameObject.FindObjectOfType<Puzzle4>().ClosePuzzle();
						else if(name.Equals("Skip"))
							GameObject.FindObjectOfType<Puzzle4>().SkipPuzzle();
						else if(name.Equals("Info"))
							GameObject.FindObjectOfType<PuzzleGuideBehavior>().SendMessageToGuide();
						break;
					case 5:
						if(name.Equals("Solve"))
							GameObject.FindObjectOfType<Puzzle5>().Solve();
						else if(name.Equals("Reset"))
							GameObject.FindObjectOfType<Puzzle5>().Reset();
						else if(name.Equals("Quit"))
							GameObject.FindObjectOfType<Puzzle5>().ClosePuzzle();
						else if(name.Equals("Zoom"))
							GameObject.FindObjectOfType<Puzzle5>().Zoom();
						else if(name.Equals("Skip"))
							GameObject.FindObjectOfType<Puzzle5>().SkipPuzzle();
						else if(name.Equals("Info"))
							GameObject.FindObjectOfType<PuzzleGuideBehavior>().SendMessageToGuide();
						break;
					// Puzzle 6 also has a "Flip" button, which is passed to the key rather than
					// the puzzle.
					case 6:
						if(name.Equals("Solve"))
							GameObject.FindObjectOfType<Puzzle6>().Solve();
						else if(name.Equals("Reset"))
							GameObject.FindObjectOfType<Puzzle6>().Reset();
						else if(name.Equals("Quit"))
							GameObject.FindObjectOfType<Puzzle6>().ClosePuzzle();
						else if(name.Equals("Skip"))
							GameObject.FindObjectOfType<Puzzle6>().SkipPuzzle();
						else if(name.Equals("Info"))
							GameObject.FindObjectOfType<PuzzleGuideBehavior>().SendMessageToGuide();
						else if(name.Equals("Flip"))
							GameObject.FindObjectOfType<P6KeyBehavior>().AttemptToFlip();
						break;
					// An unknown id only logs a message; the sprite reset and the tap sound have
					// already happened.
					default:
						CustomLogger.Log("[PuzzleBehaviorButton.cs] Warning: puzzleID not identified.");
						break;
				}
				
				// disable collider so we won't have multiple reset collisions
				if(name.Equals("Skip"))
					this.GetComponent<BoxCollider2D>().enabled = false;
			}
		}
    }
	
	/// <summary>
	/// Restores the normal sprite when the pointer drags off, so the button does not stay in its
	/// pressed look.
	/// </summary>
	void OnMouseExit() {
		ToggleSprite(false);
	}
	
	/// <summary>
	/// Only the reset and close sprites have pressed variants, matched by exact sprite name; any
	/// other sprite is left unchanged.
	/// </summary>
	private void ToggleSprite(bool active) {
		if(active) {
			if(sprite.CurrentSprite.name.Equals("ResetBtn")) {
				sprite.SetSprite("ResetBtn_Over");
			} else if(sprite.CurrentSprite.name.Equals("Menu_Board_CloseBtn")) {
				sprite.SetSprite("Menu_Board_CloseBtn_over");
			}
		} else {
			if(sprite.CurrentSprite.name.Equals("ResetBtn_Over")) {
				sprite.SetSprite("ResetBtn");
			} else if(sprite.CurrentSprite.name.Equals("Menu_Board_CloseBtn_over")) {
				sprite.SetSprite("Menu_Board_CloseBtn");
			}
		}
	}
	
	/// <summary>
	/// Sets the collider of the button.
	/// </summary>
	/// <param name='active'>
	/// Determines the status of the collider.
	/// </param>
	public void SetCollider(bool active) {
		if(active) 
			GetComponent<BoxCollider2D>().enabled = true;
		else
			GetComponent<BoxCollider2D>().enabled = false;
	}
	
	public int puzzleID; // holds the id of the puzzle in order to verify which puzzle the button is part
	
	private tk2dSprite sprite;
}
