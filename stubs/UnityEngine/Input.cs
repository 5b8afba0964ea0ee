// Stand-in for the Unity engine (UnityEngine): cameras, the screen, the pointer and 2D colliders.
// Not Unity's code: written from the game's calls. The host presses and releases the pointer at
// world points (EngineHost); the press goes to the front-most enabled collider (smallest z).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
		public bool Contains(Vector3 point) { return Contains((Vector2)point); }
		public bool Overlaps(Rect other) { return other.x < x + width && x < other.x + other.width && other.y < y + height && y < other.y + other.height; }
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	/// <summary>An orthographic camera covering the whole screen.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;
		public bool isOrthoGraphic { get { return orthographic; } }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				return Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
					.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
			}
		}
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
	}

	public enum KeyCode { RightArrow }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		/// <summary>Keys pressed (or released) in this frame: the host sets them for the next frame.</summary>
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		public static Vector3 mousePosition { get; internal set; }
		internal static bool held, pressedThisFrame, releasedThisFrame;
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && pressedThisFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && releasedThisFrame; }
	}

	public class Collider2D : Behaviour
	{
		internal virtual bool Contains(Vector2 local) { return false; }
		/// <summary>The local corners (or points) that bound the shape.</summary>
		internal virtual Vector2[] Outline() { return new Vector2[0]; }
		internal Rect Bounds()
		{
			Vector2[] world = Outline().Select(p => (Vector2)transform.TransformPoint(p)).ToArray();
			if (world.Length == 0) return new Rect(transform.position.x, transform.position.y, 0, 0);
			float xMin = world.Min(p => p.x), yMin = world.Min(p => p.y);
			return new Rect(xMin, yMin, world.Max(p => p.x) - xMin, world.Max(p => p.y) - yMin);
		}
		public bool OverlapPoint(Vector2 point)
		{
			return enabled && gameObject.activeInHierarchy && Contains(transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		public Vector2 center;
		internal override bool Contains(Vector2 p)
		{
			return Mathf.Abs(p.x - center.x) <= size.x / 2f && Mathf.Abs(p.y - center.y) <= size.y / 2f;
		}
		internal override Vector2[] Outline() { return new[] { center - size / 2f, center + size / 2f }; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		public Vector2 center;
		internal override bool Contains(Vector2 p) { return (p - center).magnitude <= radius; }
		internal override Vector2[] Outline() { return new[] { center - Vector2.one * radius, center + Vector2.one * radius }; }
	}

	/// <summary>A polygon of local points; a point inside (even-odd rule) is hit.</summary>
	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		internal override Vector2[] Outline() { return points; }
		internal override bool Contains(Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
				if ((points[i].y > p.y) != (points[j].y > p.y) &&
					p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
					inside = !inside;
			return inside;
		}
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	/// <summary>
	/// A 2D body: its velocity moves it each frame; a force changes the velocity by force / mass per
	/// second. It meets the colliders under its own root object (standing in for physics layers): a
	/// move that brings it into one (their bounds overlapping) is taken back and stops the body, and
	/// each collider newly touched is sent as OnCollisionEnter2D.
	/// </summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1f;
		List<Collider2D> contacts = new List<Collider2D>();
		public void AddForce(Vector2 force) { velocity = velocity + force * (Time.deltaTime / mass); }
		internal void Move()
		{
			Vector3 before = transform.position;
			transform.position = before + (Vector3)(velocity * Time.deltaTime);
			List<Collider2D> touching = Touching();
			List<Collider2D> fresh = touching.Where(c => !contacts.Contains(c)).ToList();
			if (fresh.Count > 0 && transform.position != before)
			{
				transform.position = before;
				velocity = Vector2.zero;
				touching = Touching();
			}
			contacts = touching;
			foreach (Collider2D c in fresh)
				if (!destroyed) gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = c.gameObject });
		}

		List<Collider2D> Touching()
		{
			List<Collider2D> own = gameObject.components.OfType<Collider2D>().Where(c => c.enabled).ToList();
			return Engine.objects.Where(g => g.activeInHierarchy && g != gameObject && g.transform.root == transform.root
					&& !g.transform.IsChildOf(transform) && !transform.IsChildOf(g.transform))
				.SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled)
				.Where(c => own.Any(o => o.Bounds().Overlaps(c.Bounds()))).ToList();
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>With a zero direction: the front-most enabled collider lying under the origin.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Collider2D hit = Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>())
				.Where(c => c.OverlapPoint(origin)).OrderBy(c => c.transform.position.z).FirstOrDefault();
			return new RaycastHit2D { collider = hit, point = origin };
		}
	}

	/// <summary>The pointer as the player reads it: events queued by the host, applied at the frame's start.</summary>
	internal static class Pointer
	{
		internal static readonly Queue<KeyValuePair<bool?, Vector3>> queued = new Queue<KeyValuePair<bool?, Vector3>>();
		static GameObject pressed, over;

		internal static void Reset() { queued.Clear(); pressed = over = null; Input.held = Input.pressedThisFrame = Input.releasedThisFrame = false; Input.mousePosition = Vector3.zero; }

		static GameObject Under(Vector3 screen)
		{
			Camera cam = Camera.main;
			if (cam == null) return null;
			Collider2D c = Physics2D.Raycast(cam.ScreenToWorldPoint(screen), Vector2.zero).collider;
			return c == null ? null : c.gameObject;
		}

		static void Send(GameObject g, string message)
		{
			if (g != null) g.SendMessage(message);
		}

		internal static void Apply()
		{
			Input.pressedThisFrame = Input.releasedThisFrame = false;
			if (queued.Count == 0) return;
			var e = queued.Dequeue();
			Input.mousePosition = e.Value;
			GameObject now = Under(e.Value);
			if (e.Key == true)
			{
				Input.held = Input.pressedThisFrame = true;
				pressed = over = now;
				Send(now, "OnMouseDown");
				EngineHost.RaisePointer(true, e.Value);
			}
			else if (e.Key == false)
			{
				Input.held = false;
				Input.releasedThisFrame = true;
				Send(pressed, "OnMouseUp");
				pressed = over = null;
				EngineHost.RaisePointer(false, e.Value);
			}
			else if (Input.held && now != over)
			{
				Send(over, "OnMouseExit");
				over = now;
			}
		}
	}
}
