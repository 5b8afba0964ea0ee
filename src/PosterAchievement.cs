/*
 * Awards an achievement once all three posters have started playing.
 */
using UnityEngine;

public class PosterAchievement : MonoBehaviour {
	
	private const int TOTAL_POSTERS = 3;
	public GAFMovieClip poster1;
	public GAFMovieClip poster2;
	public GAFMovieClip poster3;
	
	private int _postersRemoved;
	
	// Use this for initialization
	void Start () 
	{
		poster1.on_start_play += RemoveThisPoster;
		poster2.on_start_play += RemoveThisPoster;
		poster3.on_start_play += RemoveThisPoster;
	}
	
	void RemoveThisPoster(GAFMovieClip _Clip)
	{
		// Unsubscribing on the first start counts each poster once, so a replaying poster cannot
		// reach the total of three by itself.
		_Clip.on_start_play -= RemoveThisPoster;
		_postersRemoved++;
		
		if (_postersRemoved == TOTAL_POSTERS)
		{
			FindObjectOfType<Settings>().RewardAchievement("ACH3_01");
		}
	}
}
