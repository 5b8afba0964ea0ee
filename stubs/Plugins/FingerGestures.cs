// Stand-in for FingerGestures (tap, swipe, drag and pinch recognition). Not the plugin's code:
// written from the game's calls. A scene holds it as a component, as it holds the plugin's prefab;
// while enabled it watches the engine stand-in's pointer: a release near its press is a tap, a longer
// one a swipe, and a held finger that moves away from its press drags until it is lifted. Each
// gesture is sent as OnTap/OnSwipe/OnDrag to the active scripts that handle it, with StartSelection
// and Selection the objects under the finger at the press and at the release; the finger itself is
// sent as OnFingerDown/OnFingerUp, and each frame it is held as OnFingerMove or OnFingerStationary.
// The pointer has one finger, so the host pinches with Pinch.
using System;
using UnityEngine;

public class Gesture
{
	public GameObject StartSelection;
	public GameObject Selection;
	public Vector2 StartPosition;
	public Vector2 Position;
}

public class TapGesture : Gesture { }

public class SwipeGesture : Gesture
{
	public FingerGestures.SwipeDirection Direction;
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

/// <summary>A gesture that lasts: it starts, is updated while the finger moves, and ends.</summary>
public class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase;
}

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove;
}

public class FingerDownEvent : Gesture { }

public class FingerUpEvent : Gesture { }

public class FingerMotionEvent : Gesture { }

public class PinchGesture : ContinuousGesture
{
	public float Delta;
	public float Gap;
}

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { Right, Left, Up, Down, UpRight, DownRight, UpLeft, DownLeft }

	/// <summary>Screen pixels a finger may move and still tap.</summary>
	public const float TapTolerance = 20f;
	Vector3 pressedAt;
	GameObject pressedOn;
	bool pressed, dragging;
	Vector3 lastAt;

	void OnEnable() { EngineHost.PointerEvent += OnPointer; }
	void OnDisable() { EngineHost.PointerEvent -= OnPointer; }
	void OnDestroy() { EngineHost.PointerEvent -= OnPointer; }

	static GameObject Under(Vector3 screen)
	{
		Collider2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(screen), Vector2.zero).collider;
		return hit == null ? null : hit.gameObject;
	}

	void OnPointer(bool down, Vector3 screen)
	{
		pressed = down;
		if (down)
		{
			pressedAt = lastAt = screen;
			pressedOn = Under(screen);
			Send("OnFingerDown", new FingerDownEvent(), screen);
			return;
		}
		Send("OnFingerUp", new FingerUpEvent(), screen);
		if (dragging)
		{
			dragging = false;
			Send("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended }, screen);
		}
		Vector2 move = screen - pressedAt;
		Gesture gesture;
		string message;
		if (move.magnitude <= TapTolerance)
		{
			gesture = new TapGesture();
			message = "OnTap";
		}
		else
		{
			// Eight directions, 45 degrees each, starting from Right and turning anticlockwise.
			SwipeDirection[] around = { SwipeDirection.Right, SwipeDirection.UpRight, SwipeDirection.Up, SwipeDirection.UpLeft,
				SwipeDirection.Left, SwipeDirection.DownLeft, SwipeDirection.Down, SwipeDirection.DownRight };
			float angle = Mathf.Atan2(move.y, move.x) * Mathf.Rad2Deg;
			var swipe = new SwipeGesture { Direction = around[((int)Math.Round(angle / 45f) + 8) % 8] };
			gesture = swipe;
			message = "OnSwipe";
		}
		Send(message, gesture, screen);
	}

	void Update()
	{
		if (!pressed) return;
		Vector3 at = Input.mousePosition;
		Vector2 move = at - lastAt;
		lastAt = at;
		Send(move == Vector2.zero ? "OnFingerStationary" : "OnFingerMove", new FingerMotionEvent(), at);
		if (!dragging && (at - pressedAt).magnitude > TapTolerance)
		{
			dragging = true;
			Send("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started, DeltaMove = move }, at);
		}
		else if (dragging && move != Vector2.zero)
			Send("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Updated, DeltaMove = move }, at);
	}

	void Send(string message, Gesture gesture, Vector3 screen)
	{
		gesture.StartSelection = pressedOn;
		gesture.Selection = Under(screen);
		gesture.StartPosition = pressedAt;
		gesture.Position = screen;
		foreach (GameObject g in FindObjectsOfType<GameObject>())
			g.SendMessage(message, gesture);
	}

	/// <summary>Host: two fingers start a pinch, opening by delta (closing when negative).</summary>
	public static void Pinch(float delta)
	{
		var pinch = new PinchGesture { Phase = ContinuousGesturePhase.Started, Gap = 100f, Delta = delta };
		foreach (GameObject g in FindObjectsOfType<GameObject>())
			g.SendMessage("OnPinch", pinch);
	}
}
