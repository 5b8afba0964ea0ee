/*
 * Coordinates a ring of four worms that appear one at a time. When a worm burrows, NotifyAllWorms
 * picks the next queue number and broadcasts it through OnBurrow, and each WormIndividual compares
 * it with its own queueNo. Exit flags can skip worm 1 or step past worm 3, and _creamTries decides
 * whether worm 4 takes part. The first time worm 4 is reached, a cutscene plays in which the
 * inactive player catches it, and then the ring continues. A static Instance gives every worm
 * access to this single coordinator.
 */
using UnityEngine;

public class EventWorm : CachedObject
{
	/// <summary>
	/// The fifth notification from worm 1 awards the achievement; later ones do not, because the
	/// check is for equality.
	/// </summary>
	private const int ROUNDS_REQUIRED = 5;
	
	public delegate void OnBurrowEvent(int lineup);
	public event OnBurrowEvent OnBurrow;
	
	public GameObject worm1;
	public GameObject worm2;
	public GameObject worm3;
	public GameObject worm4;
	
	public GameObject wormCreamTries;
	
	public GameObject worm4Button;
	
	public bool _creamTries = true;
	public bool _side1 = false;
	public bool _side2 = false;
	public bool _side3 = false;
	
	private int _totalWorms = 4;
	private int _nextNo;
	private int _roundsChased;
	
	private static EventWorm instance;
	
	void Start()
	{
		// Worm 4's button is looked up by tag and name at start, replacing any value set in the
		// inspector.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("FirstFloorButton");
		foreach (GameObject button in buttons)
		{
			if (button.name.Equals("1F_EM4"))
			{
				worm4Button = button;
				break;
			}
		}
	}
	
	public static EventWorm Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType(typeof(EventWorm)) as EventWorm;
			return instance;
		}
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	public void NotifyAllWorms(int lineup)
	{
		if (lineup == 1)
		{
			_roundsChased++;
			
			if (_roundsChased == ROUNDS_REQUIRED)
			{
				FindObjectOfType<Settings>().RewardAchievement("ACH2_01");
			}
		}
		
		// Reaching worm 4 disarms its button. The first time, the code falls through; after that
		// it restarts the ring at worm 2 and returns.
		if (lineup == 4)
		{
			worm4Button.GetComponent<HitButton>().SetCondition(false);
			
			if (_creamTries)
			{
				_creamTries = false;
				_nextNo = 1;
			}
			else
			{
				OnBurrow(2);
				return; // break from Loop
			}
		}
		
		// Trace with no exits blocked and _creamTries true: lineup 3 gives 4, the button is armed,
		// 4 is broadcast and the cutscene starts. Once _creamTries is false, lineup 3 gives 4,
		// which is folded back to 1. The _side3 check runs after that fold, so with _side3 set,
		// lineup 2 gives 3, which still becomes 4.
		_nextNo = lineup + 1;
		
		if (_nextNo == _totalWorms+1)
			_nextNo = 1;
		
		if (_nextNo == 4 && !_creamTries)
			_nextNo = 1;
		
		if (_nextNo == 1 && _side1)
			_nextNo = 2;
		
		if (_nextNo == 3 && _side3)
			_nextNo = 4;
		
		if (_nextNo == 4)
		{
			worm4Button.GetComponent<HitButton>().SetCondition(true);
		}
		
		CustomLogger.Log("Broadcasting from worm " + lineup + " to worm " + _nextNo);
		if (OnBurrow != null)
			OnBurrow(_nextNo);
		
		// The catch cutscene starts only while _creamTries is still true.
		if (_nextNo == 4 && _creamTries)
		{
			CreamTriesToCatchWorm();
		}
	}
	
	/// <summary>
	/// Freezes the active player, hides the UI and plays CatchWorm on the inactive player. A shock
	/// emoticon grows, plays its clip and shrinks after 0.5 s.
	/// </summary>
	private void CreamTriesToCatchWorm()
	{
		InputBlocker blocker = new InputBlocker();
		blocker.BlockAllInput();
		
		GameObject masterScript = GameObject.FindGameObjectWithTag("StageMaster");
		GameObject player1 = GameObject.FindGameObjectWithTag("Player");
		player1.GetComponent<Movement>().StopInPlace();
		Transform cream = GameObject.FindGameObjectWithTag("InactivePlayer").transform;
		GameObject emoticonBubble = cream.FindChild("EmoticonBubble").gameObject;
		
		UIHandler handler = masterScript.GetComponent<UIHandler>();
		handler.SetVisible(false);
		
		emoticonBubble.transform.FindChild("Emoticon").GetComponent<tk2dSprite>().SetSprite("smallBubble_shock_0");
		cream.GetComponent<tk2dSpriteAnimator>().Play("CatchWorm");
		
		LeanTween.scale(emoticonBubble, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate()
		{
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().Play("E_Shock");
			emoticonBubble.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip){
				LeanTween.scale(emoticonBubble, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(0.5f);
			};
		};
		
		// At the clip's event, the worm from the catch cutscene burrows and the ring is notified
		// with the current _nextNo (4 here). That call clears _creamTries and moves on to worm 1.
		cream.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b, int c){
			wormCreamTries.GetComponent<WormIndividual>().Burrow();
			NotifyAllWorms(_nextNo);
			cream.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = null;
		};
		
		// When the clip ends, the UI and input come back and the buttons 1F_EM2 and 1F_EM3 are
		// armed.
		cream.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator a, tk2dSpriteAnimationClip b){
			handler.SetVisible(true);
			blocker.Unblock();
			GameObject[] buttons = GameObject.FindGameObjectsWithTag("FirstFloorButton");
			foreach (GameObject button in buttons)
			{
				if (button.name.Equals("1F_EM2") || button.name.Equals("1F_EM3"))
				{ 
					button.GetComponent<HitButton>().SetCondition(true);
				}
			}
			cream.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		};
	}
	
	public void EnableAllWorms()
	{
		worm1.SetActive(true);
		worm2.SetActive(true);
		worm3.SetActive(true);
		worm4.SetActive(true);
		
		// After reactivating all four worm objects, the ring starts at worm 2.
		OnBurrow(2);
	}
	
	public void DisableAllWorms()
	{
		// Only the WormIndividual components are disabled; the worm objects stay active.
		worm1.GetComponent<WormIndividual>().enabled = false;
		worm2.GetComponent<WormIndividual>().enabled = false;
		worm3.GetComponent<WormIndividual>().enabled = false;
		worm4.GetComponent<WormIndividual>().enabled = false;
	}
	
	public void BlockExitNo(int exitNo)
	{
		// Only exits 1 to 3 are recognised; any other number logs a warning and changes nothing.
		switch (exitNo)
		{
		case 1:
			_side1 = true;
			break;
		case 2:
			_side2 = true;
			break;
		case 3:
			_side3 = true;
			break;
		default:
			CustomLogger.Log ("[EventWorm.cs] Warning: BlockExitNo(): int exitNo not recognized.");
			break;
		}
	}
	
	public void UnblockExitNo(int exitNo)
	{
		switch (exitNo)
		{
		case 1:
			_side1 = false;
			break;
		case 2:
			_side2 = false;
			break;
		case 3:
			_side3 = false;
			break;
		default:
			CustomLogger.Log ("[EventWorm.cs] Warning: BlockExitNo(): int exitNo not recognized.");
			break;
		}
	}
}
