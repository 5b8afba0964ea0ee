/*
 * Runs a shell-choosing puzzle in which the player places shells into five numbered slots. The
 * colours of the placed shells decide an outcome code sent to Scene3. SetOccupancy records each
 * placement in two arrays indexed by slot, hides the placed shell and shows the solve button once
 * all five slots are filled. Solve counts the colours, and GetAppropriateColor picks the majority,
 * choosing at random on ties. The main object is moved to (0, 4000, -10) on start, close, solve
 * and skip, and Reset restores every slot and shell.
 */
using UnityEngine;

public class Puzzle3 : MonoBehaviour
{
	/// <summary>
	/// Number of filled slots needed before the solve button appears.
	/// </summary>
	private int MAX_COUNT = 5;

	/// <summary>
	/// makeup holds the slot object and chosenShells the shell placed there, both at index position
	/// - 1.
	/// </summary>
	private GameObject[] makeup;
	private GameObject[] chosenShells;

	public GameObject main;
	public GameObject solveButton;
	public Transform makeupShells;
	public Transform blackStickShells;
	public Transform greyStickShells;
	public Transform yellowStickShells;
	private Transform[] blackShells;
	private Transform[] greyShells;
	private Transform[] yellowShells;
	private int _currentCount;

	public delegate void ClearStickShellHintsEvent();
	public event ClearStickShellHintsEvent ClearStickShellHints;

	private GameObject stageMaster;
	private Scene3 scene;
	
	public GameObject skipButton;

	// Use this for initialization
	void Start ()
	{
		stageMaster = GameObject.FindGameObjectWithTag ("StageMaster");
		scene = stageMaster.GetComponent<InteractionBase> () as Scene3;

		main.transform.position = new Vector3 (0, 4000, -10);

		// Later loops over these groups act only on entries that carry a P3StickShellBehavior.
		blackShells = blackStickShells.GetComponentsInChildren<Transform> ();
		greyShells = greyStickShells.GetComponentsInChildren<Transform> ();
		yellowShells = yellowStickShells.GetComponentsInChildren<Transform> ();

		makeup = new GameObject[5];
		chosenShells = new GameObject[MAX_COUNT];

		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		// Reset must run after both arrays exist because it walks them.
		Reset();
	}

	public void Begin ()
	{
		PuzzleSkipMaskRemover maskRemover = main.GetComponentInChildren<PuzzleSkipMaskRemover>();

		// Without a mask remover, the skip button's collider is enabled directly instead.
		if (maskRemover != null)
		{
			maskRemover.ResetMask();
			maskRemover.LiftMask();
		}
		else
			{
				skipButton.GetComponent<BoxCollider2D>().enabled = true;
			}

		// The guide message is delayed one second and skipped if main has been destroyed in the
		// meantime.
		LeanTween.delayedCall (1.0f, () => {
			if(main != null)
			{
				main.GetComponentInChildren<PuzzleGuideBehavior>().SendMessageToGuide();

			}
		});
	}

	public void ClosePuzzle()
	{
		// Closing reports outcome 4, a value GetAppropriateColor never returns.
		scene.SetMakeupPuzzleOutcome (4);

		main.GetComponentInChildren<PuzzleGuideBehavior>().DeactivateGuide();

		main.transform.position = new Vector3 (0, 4000, -10);
	}

	public void Reset ()
	{

		for (int i = 0; i < makeup.Length; ++i)
		{
			if (makeup[i] != null)
			{
				makeup[i].GetComponent<P3StickShellBehavior>().SetTo(false);
				makeup[i] = null;
			}
		}

		for (int j = 0; j < chosenShells.Length; ++j)
		{
			chosenShells[j] = null;
		}

		// Makes every shell visible and clickable again, undoing what SetOccupancy did to placed
		// shells.
		for (int i = 0; i < makeupShells.childCount; ++i)
		{
			makeupShells.GetChild(i).renderer.enabled = true;
			makeupShells.GetChild(i).GetComponent<CircleCollider2D>().enabled = true;
		}

		SetStickShellGroup("Black", false);
		SetStickShellGroup("Grey", false);
		SetStickShellGroup("Yellow", false);

		solveButton.SetActive(false);

		_currentCount = 0;
	}

	public void Solve ()
	{
		int blackCount = 0;
		int greyCount = 0;
		int yellowCount = 0;

		// Only the three colour names are counted, so empty slots and other colours do not affect
		// the outcome.
		for (int m = 0; m < chosenShells.Length; ++m)
		{
			if (chosenShells[m] != null)
			{
				if (chosenShells [m].GetComponent<P3ItemBehavior> ().GetShellColor ().Equals ("Black"))
				{
					blackCount++;
				}
				else if (chosenShells[m].GetComponent<P3ItemBehavior>().GetShellColor().Equals("Grey"))
				{
					greyCount++;
				}
				else if (chosenShells[m].GetComponent<P3ItemBehavior>().GetShellColor().Equals("Yellow"))
				{
					yellowCount++;
				}
			}
		}

		scene.SetMakeupPuzzleOutcome (GetAppropriateColor (blackCount, greyCount, yellowCount));
		main.transform.position = new Vector3 (0, 4000, -10);
	}

	public void SkipPuzzle()
	{
		// Skipping counts as five black shells, which yields outcome 1.
		scene.SetMakeupPuzzleOutcome (GetAppropriateColor (5, 0, 0));
		main.transform.position = new Vector3 (0, 4000, -10);
	}

	/// <summary>
	/// Returns 1, 2 or 3 for a strict majority of black, grey or yellow. A tie branch is reached
	/// only when the two tied colours are on top or all three are equal. Random.Range(1, 3) then
	/// yields 1 or 2, choosing between the tied pair. Example: 2 black, 2 grey, 1 yellow returns 1
	/// or 2; all zero also returns 1 or 2.
	/// </summary>
	int GetAppropriateColor(int black, int grey, int yellow)
	{
		if (black > grey && black > yellow)
		{
			return 1;
		}
		else if (grey > black && grey > yellow)
		{
			return 2;
		}
		else if (yellow > black && yellow > grey)
		{
			return 3;
		}
		else if (black == grey)
		{
			switch (Random.Range(1, 3))
			{
			case 1: return 1;
			case 2: return 2;
			default: return 0;
			}
		}
		else if (grey == yellow)
		{
			switch (Random.Range(1, 3))
			{
			case 1: return 2;
			case 2: return 3;
			default: return 0;
			}
		}
		else if (black == yellow)
		{
			switch (Random.Range(1, 3))
			{
			case 1: return 1;
			case 2: return 3;
			default: return 0;
			}
		}
		else
		{
			return 0;
		}
	}

	public void EnableStickShells (string _color)
	{
		SetStickShellGroup(_color, true);
	}

	public void DisableStickShells (string _color)
	{
		SetStickShellGroup(_color, false);
	}

	public void SetOccupancy (GameObject house, GameObject occupant, int position)
	{
		// position must be 1 to 5. Refilling a slot returns its old shell to view and releases the
		// old slot without changing the count, so only filling an empty slot moves toward
		// MAX_COUNT.
		if (makeup [position - 1] != null)
		{
			chosenShells [position - 1].renderer.enabled = true;
			chosenShells [position - 1].GetComponent<CircleCollider2D>().enabled = true;
			
			makeup [position - 1].GetComponent<P3StickShellBehavior>().SetTo(false);
		}
		else
		{
			_currentCount++;
			CheckCount ();
		}

		// The placed shell is hidden and made unclickable until it is replaced or Reset runs.
		occupant.renderer.enabled = false;
		occupant.GetComponent<CircleCollider2D>().enabled = false;

		chosenShells [position - 1] = occupant;
		makeup [position - 1] = house;
		makeup [position - 1].GetComponent<P3StickShellBehavior>().SetTo(true);

		// Each group is refreshed so only shells whose IsStuckOnEgg is true stay active.
		UpdateMakeup ("Black");
		UpdateMakeup ("Grey");
		UpdateMakeup ("Yellow");
	}

	public void UpdateMakeup (string _color)
	{
		Transform[] shellGroup = null;

		// _color must be one of the three names, capitalised or in lower case.
		if (_color.Equals ("Black") || _color.Equals ("black"))
		{
			shellGroup = blackShells;
		}
		else if (_color.Equals ("Grey") || _color.Equals ("grey"))
		{
			shellGroup = greyShells;
		}
		else if (_color.Equals ("Yellow") || _color.Equals ("yellow"))
		{
			shellGroup = yellowShells;
		}

		foreach (Transform shell in shellGroup)
		{
			if (shell.GetComponent<P3StickShellBehavior> () != null
			    && !shell.GetComponent<P3StickShellBehavior> ().IsStuckOnEgg ())
			{
				shell.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Toggles each object in a colour group that carries P3StickShellBehavior; Reset uses this to
	/// hide all three groups.
	/// </summary>
	private void SetStickShellGroup (string _color, bool status)
	{
		Transform[] shellGroup = null;

		if (_color.Equals ("Black") || _color.Equals ("black"))
		{
			shellGroup = blackShells;
		}
		else if (_color.Equals ("Grey") || _color.Equals ("grey"))
		{
			shellGroup = greyShells;
		}
		else if (_color.Equals ("Yellow") || _color.Equals ("yellow"))
		{
			shellGroup = yellowShells;
		}

		foreach (Transform shell in shellGroup)
		{
			if (shell.GetComponent<P3StickShellBehavior> () != null)
			{
				shell.gameObject.SetActive (status);
			}
		}
	}

	private void CheckCount ()
	{
		if (_currentCount == MAX_COUNT)
		{
			solveButton.SetActive (true);
		}
	}

	public void UpdateStickShellHints ()
	{
		// Invokes every subscriber of ClearStickShellHints.
		ClearStickShellHints ();
	}
}
