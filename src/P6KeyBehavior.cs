/*
 * Moves a key through physics while it is dragged and flips its sprite vertically on request.
 * P6TouchController calls StartDrag, AddForce and EndDrag. FixedUpdate tracks the pointer's world
 * position during a drag and zeroes velocity otherwise. AttemptToFlip flips the sprite and opens a
 * 0.3 s window in which hitting an object whose name contains "Collider" flips it back with a
 * refusal sound. Touching the object named SuccessPoint hides it and solves Puzzle6.
 */
using UnityEngine;

public class P6KeyBehavior : MonoBehaviour 
{
	public Camera cam;
	public GameObject successPoint;
	public BoxCollider2D keyCollider;

	private Puzzle6 puzzleScript;
	private bool _isDragging 		= false;
	private bool _detectionEnabled 	= false;
	private const float SPEED 		= 1000;
	private tk2dSprite sprite;

	private Vector2 prevFingerPos = Vector2.zero;
	private Vector2 currFingerPos = Vector2.zero;

	#region RUNTIME FUNCTIONS
	private void Start()
	{
		sprite = GetComponent<tk2dSprite>();
		puzzleScript = FindObjectOfType<Puzzle6>();
	}

	private void FixedUpdate()
	{
		if (_isDragging)
		{
			if (Input.GetMouseButton(0)) // is being touched
			{
				prevFingerPos = currFingerPos;
				currFingerPos = cam.ScreenToWorldPoint(Input.mousePosition);
			}
		}
		else 
		{
			rigidbody2D.velocity = Vector2.zero;
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.name.Contains("Collider") && _detectionEnabled)
		{
			FlipKey();
			_detectionEnabled = false;
			AudioController.Stop("S8P_FlipKey", 0.3f);
			AudioController.Play("S8P_CannotFlipKey");
		}
		else if (collision.gameObject.name.Equals("SuccessPoint"))
		{
			successPoint.SetActive(false);
			puzzleScript.Solve();
			CustomLogger.Log("Puzzle solved!");
		}
	}
	#endregion

	#region DEVELOPER FUNCTIONS
	public void AttemptToFlip()
	{
		FlipKey();
		CheckIfColliding();
	}

	public void FlipKey()
	{
		if (!sprite.FlipY)
		{
			sprite.FlipY = true;
		}
		else 
		{
			sprite.FlipY = false;
		}
		AudioController.Play("S8P_FlipKey");
	}

	private void CheckIfColliding()
	{
		_detectionEnabled = true;
		LeanTween.delayedCall(0.3f, () =>
			{
				_detectionEnabled = false;
			});
	}

	public void AddForce(Vector2 force)
	{
		// Identical finger positions across the last physics step mean the finger is held still,
		// so the key is stopped instead of pushed.
		if (currFingerPos == prevFingerPos)
		{
			rigidbody2D.velocity = Vector2.zero;
		}
		else 
		{
			rigidbody2D.AddForce(force);
		}
	}

	private Vector2 ForceMultiplier(Vector2 source)
	{
		return (source * SPEED);
	}
	#endregion

	#region USER FUNCTIONS
	public void StartDrag()
	{
		_isDragging = true;
		prevFingerPos = cam.ScreenToWorldPoint(Input.mousePosition);
	}

	public void EndDrag()
	{
		_isDragging = false;
	}
	#endregion
}
