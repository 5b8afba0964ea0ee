/*
 * Shows an on-screen frame rate, averaged over each updateInterval seconds.
 */
using UnityEngine;


public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;

	private float accum = 0f;
	private int frames = 0;
	private float timeleft;
	private float customfps;

	void Start( ) 
	{
		timeleft = updateInterval;
	}

	void Update( )
	{
		timeleft-= Time.deltaTime;

		// Adds each frame's rate, scaled by timeScale; for example, 30 frames of 1/60 s each
		// average to 60.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0.0)
		{
			float fps = accum/frames;
			customfps = fps;
			timeleft = updateInterval;
			accum = 0f;
			frames = 0; 
		}
	}

	void OnGUI ()
	{
		GUILayout.Label ( customfps.ToString());
	}
}
