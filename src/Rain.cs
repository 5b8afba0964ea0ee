/*
 * Starts raindrop animations batch by batch. After a 2 s wait, every animator under rainBatch1
 * starts one at a time, then those under rainBatch2, then those under rainBatch3. Setting
 * startRain triggers this once through Update.
 */
using UnityEngine;
using System.Collections;

public class Rain : MonoBehaviour
{
	public bool startRain;
	public GameObject rainBatch1;
	public GameObject rainBatch2;
	public GameObject rainBatch3;
	public float delay = 0.1f;
		
	IEnumerator StartRainfall()
	{
		yield return new WaitForSeconds(2.0f);
		tk2dSpriteAnimator[] raindrops = rainBatch1.GetComponentsInChildren<tk2dSpriteAnimator>();
		
		foreach (tk2dSpriteAnimator raindrop in raindrops)
		{
			// Each drop waits delay seconds before it starts, so a batch of 10 drops at 0.1 s
			// takes 1 s.
			yield return new WaitForSeconds(delay);
			raindrop.Play();
		}
		
		tk2dSpriteAnimator[] raindrops2 = rainBatch2.GetComponentsInChildren<tk2dSpriteAnimator>();
		foreach (tk2dSpriteAnimator raindrop in raindrops2)
		{
			yield return new WaitForSeconds(delay);
			raindrop.Play();
		}
		
		tk2dSpriteAnimator[] raindrops3 = rainBatch3.GetComponentsInChildren<tk2dSpriteAnimator>();
		foreach (tk2dSpriteAnimator raindrop in raindrops3)
		{
			yield return new WaitForSeconds(delay);
			raindrop.Play();
		}
	}
	
	public void CallRain()
	{
		// Each call starts a new coroutine, so repeated calls run overlapping sequences.
		StartCoroutine("StartRainfall");
	}
	
	void Update()
	{
		if (startRain)
		{
			startRain = false;
			CallRain();
		}
	}
	
	void OnDestroy()
	{
		rainBatch1 = null;
		rainBatch2 = null;
		rainBatch3 = null;
	}
}
