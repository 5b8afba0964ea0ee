using UnityEngine;

public class OpeningStory : MonoBehaviour
{	
	private const int TOTAL_PAGES = 7;
	
	public GameObject leftArrow; // for going backward
	public GameObject rightArrow; // for going forward
	public GameObject storyboard;
	public GameObject skip; // to skip button
	
	public int _current = 1;
	
	// Use this for initialization
	void Start () 
	{
		RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
		
		PlayCurrentSFX();
	}
	
	private void OnSwipe(SwipeGesture gesture)
	{
		if (gesture.Direction == FingerGestures.SwipeDirection.Right)
		{
			if (_current > 1) SelectLeft();	
		}
		else if (gesture.Direction == FingerGestures.SwipeDirection.Left)
		{
			if (_current < TOTAL_PAGES) SelectRight();
		}
	}
	
	public void Execute(GameObject source)
	{
		if (source == leftArrow)
		{
			if (_current > 1) SelectLeft();	
		}
		else if (source == rightArrow)
		{
			if (_current < TOTAL_PAGES) SelectRight();
		}
		else if (source == skip)
		{
			LoadScreenInitializer fade = gameObject.AddComponent<LoadScreenInitializer>();
			fade.LoadLevel("Scene1");
		}
	}
	
	// = = = = = = = = = = = = = = = DO NOT EDIT BELOW THIS LINE = = = = = = = = = = = = = = = 
	
	private void BounceRightFirst()
	{
		if (LeanTween.isTweening(rightArrow)) return;
		
		if (_current == 1)
		{
			LeanTween.scale(leftArrow, Vector2.one, 0.1f);
			leftArrow.GetComponent<BoxCollider2D>().enabled = true;
		}
		
		LeanTween.moveX(rightArrow, rightArrow.transform.position.x + 10, 0.1f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate()
		{
			LeanTween.moveX(rightArrow, rightArrow.transform.position.x - 10, 0.1f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate()
			{
				if (_current == TOTAL_PAGES)
				{
					LeanTween.scale(rightArrow, Vector2.zero, 0.1f);
					rightArrow.GetComponent<BoxCollider2D>().enabled = false;
				}
			};
		};
	}
	
	private void BounceLeftFirst()
	{
		if (LeanTween.isTweening(leftArrow)) return;
		
		if (_current == TOTAL_PAGES)
		{
			LeanTween.scale(rightArrow, Vector2.one, 0.1f);
			rightArrow.GetComponent<BoxCollider2D>().enabled = true;
		}
			
		LeanTween.moveX(leftArrow, leftArrow.transform.position.x - 10, 0.1f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate()
		{
			LeanTween.moveX(leftArrow, leftArrow.transform.position.x + 10, 0.1f).setEase(LeanTweenType.easeOutQuad).onComplete = delegate()
			{
				if (_current == 1)
				{
					LeanTween.scale(leftArrow, Vector2.zero, 0.1f);
					leftArrow.GetComponent<BoxCollider2D>().enabled = false;
				}
			};
		};
	}
	
	private void SelectLeft()
	{
		if (!AudioController.IsPlaying("UI_Transition"))
			AudioController.Play("UI_Transition");
		
		BounceLeftFirst();
		
		_current--;
		LeanTween.moveZ(storyboard, storyboard.transform.position.z + 10, 0.1f);
		PlayCurrentSFX();
	}
	
	private void SelectRight()
	{
		if (!AudioController.IsPlaying("UI_Transition"))
			AudioController.Play("UI_Transition");
		
		BounceRightFirst();
		_current++;
		
		if (_current == TOTAL_PAGES)
		{
			LoadScreenInitializer fade = gameObject.AddComponent<LoadScreenInitializer>();
			fade.LoadLevel("Scene1");
		}
		else
		{
			LeanTween.moveZ(storyboard, storyboard.transform.position.z - 10, 0.1f);
		}
		PlayCurrentSFX();
	}
	
	private void PlayCurrentSFX()
	{
		AudioController.StopAll(0.3f);
		switch (_current)
		{
		case 1:
			AudioController.Play("Layer1Loop");
			break;
		case 2:
			AudioController.Play("Layer2");
			AudioController.Play("Layer2Loop");
			break;
		case 3:
			AudioController.Play("Layer3");
			break;
		case 4:
			AudioController.Play("Layer4");
			break;
		case 5:
			AudioController.Play("Layer5");
			break;
		case 6:
			AudioController.Play("Layer6");
			break;
		}
	}
}
