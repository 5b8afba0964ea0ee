using UnityEngine;

/// <summary>
/// Melody puzzle: the player must sing all 13 tones in order, with no gap of 5 s or more between
/// tones.
/// </summary>
public class SingingBird : MonoBehaviour {

	public int _currentTone = 0;
	public bool _inPlayingPhase = false;
	public float _expiryTime = 5.0f;

	private int[] melody = new int[] {3, 2, 1, 2, 3, 3, 3, 2, 2, 2, 3, 3, 3};

	void Start () {
	}
	
	/*
	 * When player sings a tone
	 */
	public void Sing(int tone)
	{
		// Every tone restarts the expiry timer, so the time limit applies to each gap and not to
		// the whole melody.
		StartTimer();
		
		// The first tone after a timeout starts from the beginning.
		if (!_inPlayingPhase)
		{
			RefreshPlayedMelody();
		}

		// if tone is correct, add count
		if (tone == melody[_currentTone])
		{
			_currentTone++;
			
			CheckMelody();
		}
		// if tone is wrong, restart phase
		else
		{
			// A wrong tone 3 counts as the first tone, because the melody starts with 3.
			RefreshPlayedMelody(tone);
		}
	}
	
	/*
	 * start time limit, the phase resets when it expires
	 */
	private void StartTimer()
	{
		_inPlayingPhase = true;
		
		// Only one delayed reset may be pending, so the earlier one is cancelled.
		if (LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
		
		LeanTween.delayedCall(gameObject, _expiryTime, delegate(){
			Reset();
		});
	}
	
	/*
	 * time out function
	 */
	private void Reset()
	{
		EndTimer();
		RefreshPlayedMelody();
	}
	
	/*
	 * end timer
	 */
	private void EndTimer()
	{
		_inPlayingPhase = false;
	}
	
	/*
	 * refresh the tone counter = start from the beginning
	 */
	private void RefreshPlayedMelody()
	{
		_currentTone = 0;
	}
	
	/*
	 * restart the tone counter, keeping one tone when the wrong tone is the melody's first
	 */
	private void RefreshPlayedMelody(int previousTone)
	{
		if (previousTone == melody[0])
		{
			_currentTone = 1;
		}
		else
		{
			_currentTone = 0;
		}
	}

	/*
	 * compare the currentTone with the melody length
	 */
	private void CheckMelody()
	{
		// melody ends
		if (_currentTone == melody.Length)
		{
			Settings settings = FindObjectOfType(typeof(Settings)) as Settings;
			settings.RewardAchievement("ACH3_02");
			
			// Resetting after a win lets the melody be played again, and each full play calls
			// RewardAchievement again.
			RefreshPlayedMelody();
		}
	}
}
