/*
 * Pans this object after the pointer in puzzleCam's world space between StartDrag and EndDrag,
 * keeping its local x and y within -150 to 150. LateUpdate moves it only on frames where the
 * button is held and the pointer has moved.
 */
using UnityEngine;

public class P5MoveArea : MonoBehaviour 
{
	public Camera puzzleCam;

	private bool _isTouching 	= false;
	private float speed 		= 5000f;
	private Vector3 prevPos;
	private Vector3 dist;
	private Vector3 currPos;

	private void LateUpdate()
	{
		if (_isTouching)
		{
			currPos = puzzleCam.ScreenToWorldPoint(Input.mousePosition);
			if (Input.GetMouseButton(0) && currPos != prevPos)
			{
				// dist is an absolute target, not a delta: the local position plus the pointer's
				// world movement, clamped. For example, (140, 0) moved by (20, 5) targets (150,
				// 5).
				dist = ClampPosition(currPos - prevPos);
				transform.localPosition = Vector2.MoveTowards(transform.localPosition, dist, Time.deltaTime * speed);
				prevPos = currPos;
			}
		}
	}

	//=====[ USER FUNCTIONS ]====================================
	public void StartDrag()
	{
		_isTouching = true;
		prevPos = puzzleCam.ScreenToWorldPoint(Input.mousePosition);
		dist = Vector3.zero;
	}

	public void EndDrag()
	{
		_isTouching = false;
	}

	//=====[ DEVELOPER FUNCTIONS ]===============================
	private Vector3 ClampPosition(Vector3 distance)
	{
		Vector3 cur = transform.localPosition;
		Vector3 final = cur + distance;
		
		if (final.x > 150)
		{
			final.x = 150;
		}
		else if (final.x < -150)
		{
			final.x = -150;
		}
		if (final.y > 150)
		{
			final.y = 150;
		}
		else if (final.y < -150)
		{
			final.y = -150;
		}
		
		return final;
	}
}
