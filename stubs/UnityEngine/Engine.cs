// Stand-in for the Unity player (UnityEngine): frames, messages by name, coroutines, Invoke, levels,
// Time, Application, PlayerPrefs, Debug, Resources and WWW. Not Unity's code: written from the game's
// calls. Scenes are not files here: the host registers a builder for each level name (EngineHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host's side of the player: used by tests and the example, never by the game.</summary>
	public static class EngineHost
	{
		public const float DefaultStep = 1f / 60f;
		/// <summary>Exceptions thrown by the game's messages: logged and kept, as the player goes on.</summary>
		public static readonly List<Exception> Errors = new List<Exception>();
		public static event Action<string> LevelLoaded;
		/// <summary>Plugin stand-ins run here each frame, after coroutines and Invoke, before LateUpdate.</summary>
		public static event Action PluginUpdate;
		/// <summary>
		/// A plugin's own screen stands in front of the player (an Android activity): frames pass in real
		/// time only, the game and its plugins wait, and only <see cref="OutsideUpdate"/> runs.
		/// </summary>
		public static bool OutsideScreenInFront;
		public static event Action OutsideUpdate;
		/// <summary>Plugin stand-ins drop their state here when the world is reset.</summary>
		public static event Action WorldReset;
		/// <summary>The pointer going down (true) or up (false) at a screen point, for the gesture stand-in.</summary>
		public static event Action<bool, Vector3> PointerEvent;
		/// <summary>Addresses the game asked the device to open.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		public static RuntimePlatform Platform { get { return Application.platform; } set { Application.platform = value; } }
		public static bool IsDebugBuild { get { return Debug.isDebugBuild; } set { Debug.isDebugBuild = value; } }
		public static NetworkReachability Reachability { get { return Application.internetReachability; } set { Application.internetReachability = value; } }

		/// <summary>An empty world in the editor, at time 0. PlayerPrefs are kept, as on a device.</summary>
		public static void Reset()
		{
			foreach (GameObject g in Engine.objects.ToList()) g.destroyed = true;
			foreach (Component c in Engine.objects.SelectMany(g => g.components)) c.destroyed = true;
			Engine.objects.Clear(); Engine.coroutines.Clear(); Engine.pendingAdditive.Clear(); Engine.invokes.Clear(); Engine.pendingAwake.Clear();
			Engine.destroyQueue.Clear(); Engine.scenes.Clear(); Engine.resources.Clear(); Errors.Clear();
			Engine.pendingLevel = null; Engine.building = Engine.templating = false;
			OpenedUrls.Clear();
			OutsideScreenInFront = false;
			GUILayout.drawn.Clear();
			PointerEvent = null;
			Pointer.Reset();
			SetScreen(1024, 768);
			Random.InitState(0);
			SystemInfo.operatingSystem = "iPhone OS 8.1";
			Time.Reset();
			Application.platform = RuntimePlatform.WindowsEditor;
			Application.loadedLevelName = "";
			Application.loadedLevel = -1;
			Debug.isDebugBuild = true;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			if (WorldReset != null) WorldReset();
		}

		public static void RegisterScene(string levelName, Action build) { Engine.scenes[levelName] = build; }
		public static void RegisterResource(string path, Object resource) { Engine.resources[path] = resource; }

		/// <summary>Builds a prefab: objects kept out of the world, whose scripts wake only in their copies.</summary>
		public static GameObject MakePrefab(Func<GameObject> build)
		{
			int before = Engine.objects.Count;
			Engine.templating = true;
			try
			{
				GameObject root = build();
				Engine.objects.RemoveRange(before, Engine.objects.Count - before);
				return root;
			}
			finally { Engine.templating = false; }
		}

		/// <summary>A normal quit: OnApplicationQuit to every running script.</summary>
		public static void Quit() { Engine.ForEachStarted("OnApplicationQuit"); }

		public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void SetOperatingSystem(string name) { SystemInfo.operatingSystem = name; }

		#region Pointer
		static Vector3 ToScreen(Vector2 world) { return Camera.main.WorldToScreenPoint(world); }
		/// <summary>Presses at a world point seen through the main camera; applied at the next frame's start.</summary>
		public static void Press(Vector2 world) { Pointer.queued.Enqueue(new KeyValuePair<bool?, Vector3>(true, ToScreen(world))); }
		public static void MoveTo(Vector2 world) { Pointer.queued.Enqueue(new KeyValuePair<bool?, Vector3>(null, ToScreen(world))); }
		public static void Release() { Pointer.queued.Enqueue(new KeyValuePair<bool?, Vector3>(false, Input.mousePosition)); }
		/// <summary>Press and release at one point, a frame each.</summary>
		public static void Tap(Vector2 world) { Press(world); Frame(); Release(); Frame(); }
		/// <summary>Press at one point, move to another, release there, a frame each.</summary>
		public static void Swipe(Vector2 from, Vector2 to)
		{
			Vector3 end = ToScreen(to);
			Press(from); Frame(); MoveTo(to); Frame();
			Pointer.queued.Enqueue(new KeyValuePair<bool?, Vector3>(false, end)); Frame();
		}
		internal static void RaisePointer(bool down, Vector3 screen) { if (PointerEvent != null) PointerEvent(down, screen); }
		#endregion

		/// <summary>Loads a level at once, as the player does with the first scene of the build.</summary>
		public static void LoadLevel(string levelName) { Application.LoadLevel(levelName); Engine.EndOfFrame(); }

		public static void Frame(float step = DefaultStep)
		{
			if (OutsideScreenInFront)
			{
				Time.AdvanceRealtime(step);
				if (OutsideUpdate != null) OutsideUpdate();
				return;
			}
			Time.Advance(step);
			Pointer.Apply();
			Engine.StartNew();
			Engine.ForEachStarted("Update");
			Engine.RunCoroutines();
			Engine.RunInvokes();
			if (PluginUpdate != null) PluginUpdate();
			Engine.ForEachStarted("FixedUpdate");
			Engine.MoveBodies();
			Engine.ForEachStarted("LateUpdate");
			Engine.UpdateVisibility();
			GUILayout.drawn.Clear();
			Engine.ForEachStarted("OnGUI");
			Engine.EndOfFrame();
			Input.keysDown.Clear();
			Input.keysUp.Clear();
		}

		/// <summary>A key pressed or released during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }
		public static void ReleaseKey(KeyCode key) { Input.keysUp.Add(key); }
		/// <summary>The labels the game drew in the last frame.</summary>
		public static IList<string> Labels { get { return GUILayout.drawn; } }
		public static void RunFrames(int count, float step = DefaultStep) { for (int i = 0; i < count; i++) Frame(step); }
		public static void RunSeconds(float seconds, float step = DefaultStep)
		{
			float end = Time.realtimeSinceStartup + seconds - step / 2f;
			while (Time.realtimeSinceStartup < end) Frame(step);
		}
		/// <summary>Runs frames until the condition holds; false if it did not within the given seconds.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds, float step = DefaultStep)
		{
			float end = Time.realtimeSinceStartup + maxSeconds;
			while (!condition())
			{
				if (Time.realtimeSinceStartup >= end) return false;
				Frame(step);
			}
			return true;
		}

		/// <summary>
		/// Runs a game callback for a plugin stand-in: an exception is logged and kept, and play goes on,
		/// as the player does.
		/// </summary>
		public static void Call(Action callback)
		{
			try { callback(); }
			catch (Exception e)
			{
				Errors.Add(e);
				Debug.LogException(e);
			}
		}

		internal static void RaiseLevelLoaded(string levelName) { if (LevelLoaded != null) LevelLoaded(levelName); }
	}

	internal static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string methodName; public float at, repeatRate; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Component> pendingAwake = new List<Component>();
		internal static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static string pendingLevel;
		internal static readonly List<string> pendingAdditive = new List<string>();
		internal static bool building, templating;

		#region Messages
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1)
					.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
			return methodCache[key] = found;
		}

		internal static bool Handles(Component c, string name) { return FindMethod(c.GetType(), name) != null; }

		/// <summary>Calls a message by name, public or private; an exception is logged and kept, and play goes on.</summary>
		internal static object Send(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null || c.destroyed) return null;
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
			}
			catch (Exception e)
			{
				Exception thrown = e is TargetInvocationException ? e.InnerException : e;
				EngineHost.Errors.Add(thrown);
				Debug.LogException(thrown);
				return null;
			}
		}
		#endregion

		#region Life cycle
		internal static void FillUnsetFields(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.FieldType == typeof(string) && f.GetValue(c) == null) f.SetValue(c, "");
				else if (f.FieldType.IsArray && f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
		}

		internal static void Added(Component c)
		{
			if (templating) return;
			if (building) pendingAwake.Add(c);
			else if (c.gameObject.activeInHierarchy) Activate(c);
		}

		/// <summary>Awake on first activation, then OnEnable; Start waits for the next frame.</summary>
		internal static void Activate(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && !b.destroyed) Send(b, "OnEnable");
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
				.Where(b => b.enabled && b.awoken).ToList();
		}

		internal static void StartNew()
		{
			foreach (MonoBehaviour b in Running().Where(b => !b.started))
			{
				if (b.destroyed || b.started) continue;
				b.started = true;
				var routine = Send(b, "Start") as IEnumerator;
				if (routine != null) StartCoroutine(b, routine, "Start");
			}
		}

		internal static void ForEachStarted(string message)
		{
			foreach (MonoBehaviour b in Running().Where(b => b.started))
				if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
		}
		#endregion

		/// <summary>A renderer is seen while enabled with its position inside the main camera's view.</summary>
		internal static void UpdateVisibility()
		{
			Camera cam = Camera.main;
			foreach (Renderer r in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Renderer>()).ToList())
			{
				bool seen = cam != null && r.enabled && cam.pixelRect.Contains(cam.WorldToScreenPoint(r.transform.position));
				if (seen == r.isVisible || r.destroyed) continue;
				r.isVisible = seen;
				r.gameObject.SendMessage(seen ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		internal static void MoveBodies()
		{
			foreach (Rigidbody2D body in objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList()) body.Move();
		}

		#region Coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine(owner, routine, methodName);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
				else if (coroutines.Contains(c) && c.Ready()) c.Advance();
			}
			coroutines.RemoveAll(c => c.finished);
		}

		internal static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToList())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (!invokes.Contains(i) || Time.time < i.at) continue;
				if (i.repeatRate < 0) invokes.Remove(i);
				else i.at += i.repeatRate;
				Send(i.owner, i.methodName);
			}
		}
		#endregion

		#region Destroy and levels
		internal static void DestroyLater(Object obj, float delay)
		{
			if (!ReferenceEquals(obj, null)) destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				foreach (GameObject g in go.transform.Tree().Reverse().ToList()) DestroyOne(g);
				if (go.transform.parent != null) go.transform.SetParent(null, false);
				return;
			}
			var c = (Component)obj;
			if (c is Transform) { DestroyNow(c.gameObject); return; }
			Retire(c);
			c.gameObject.components.Remove(c);
		}

		static void DestroyOne(GameObject g)
		{
			foreach (Component c in g.components.ToList()) Retire(c);
			g.destroyed = true;
			objects.Remove(g);
		}

		static void Retire(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null && b.awoken)
			{
				if (b.enabled && b.gameObject.activeInHierarchy) Send(b, "OnDisable");
				Send(b, "OnDestroy");
			}
			c.destroyed = true;
			coroutines.RemoveAll(r => r.owner == c);
			invokes.RemoveAll(i => i.owner == c);
		}

		internal static void EndOfFrame()
		{
			foreach (var due in destroyQueue.Where(d => d.Key <= Time.time).ToList())
			{
				destroyQueue.Remove(due);
				DestroyNow(due.Value);
			}
			foreach (string additive in pendingAdditive.ToList())
			{
				pendingAdditive.Remove(additive);
				Build(scenes[additive]);
				EngineHost.RaiseLevelLoaded(additive);
			}
			if (pendingLevel == null) return;
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList()) DestroyNow(g);
			Application.loadedLevelName = level;
			Application.loadedLevel = scenes.Keys.ToList().IndexOf(level);
			Build(scenes[level]);
			EngineHost.RaiseLevelLoaded(level);
			foreach (MonoBehaviour b in Running()) Send(b, "OnLevelWasLoaded", Application.loadedLevel);
		}

		/// <summary>Runs a scene builder; the scene's scripts wake once all its objects are in place.</summary>
		static void Build(Action build)
		{
			building = true;
			try { build(); }
			finally { building = false; }
			var woken = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (Component c in woken)
				if (!c.destroyed && c.gameObject.activeInHierarchy) Activate(c);
		}
		#endregion
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal bool finished;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		int yieldedAtFrame;
		float resumeAt;
		object waitingFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

		internal bool Ready()
		{
			if (finished || Time.frameCount <= yieldedAtFrame || Time.time < resumeAt) return false;
			var other = waitingFor as Coroutine;
			if (other != null) return other.finished || !Engine.coroutines.Contains(other);
			var www = waitingFor as WWW;
			return www == null || www.isDone;
		}

		internal void Advance()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					EngineHost.Errors.Add(e);
					Debug.LogException(e);
					break;
				}
				if (!more) { stack.Pop(); continue; }
				object current = top.Current;
				var nested = current as IEnumerator;
				if (nested != null) { stack.Push(nested); continue; }
				yieldedAtFrame = Time.frameCount;
				var wait = current as WaitForSeconds;
				resumeAt = wait != null ? Time.time + wait.seconds : 0f;
				waitingFor = current;
				return;
			}
			finished = true;
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
		/// <summary>The player paused behind another screen: only real time passes.</summary>
		internal static void AdvanceRealtime(float step) { realtimeSinceStartup += step; }
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static int targetFrameRate;
		public static NetworkReachability internetReachability { get; internal set; }
		/// <summary>Builds the level's objects beside the loaded ones, at the end of the frame.</summary>
		public static void LoadLevelAdditive(string name)
		{
			if (Engine.scenes.ContainsKey(name)) Engine.pendingAdditive.Add(name);
			else Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		}
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }

		/// <summary>Loads at the end of the frame, as the player does; an unknown level is an error and nothing loads.</summary>
		public static void LoadLevel(string name)
		{
			if (Engine.scenes.ContainsKey(name)) Engine.pendingLevel = name;
			else Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; internal set; }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	/// <summary>A process-wide store, kept across resets of the world as a device keeps it across launches.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		static T Get<T>(string key, T defaultValue) { object v; return store.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { store[key] = value; }
		public static void SetFloat(string key, float value) { store[key] = value; }
		public static void SetString(string key, string value) { store[key] = value; }
		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static void DeleteKey(string key) { store.Remove(key); }
		public static void DeleteAll() { store.Clear(); }
		public static void Save() { }
	}

	/// <summary>Draws nothing: keeps the labels of the frame for the host to read.</summary>
	public static class GUILayout
	{
		internal static readonly List<string> drawn = new List<string>();
		public static void Label(string text) { drawn.Add(text); }
	}

	public static class Resources
	{
		public static Object Load(string path) { Object o; return Engine.resources.TryGetValue(path, out o) ? o : null; }
		/// <summary>A component type asked of a prefab gives the prefab's component.</summary>
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			var prefab = o as GameObject;
			if (prefab != null && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}
		public static void UnloadUnusedAssets() { }
		/// <summary>Every object of the type, inactive ones and registered resources included, in an array of that type.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = Engine.objects.Concat(Engine.resources.Values.OfType<GameObject>().SelectMany(g => g.transform.Tree()))
				.SelectMany(g => new Object[] { g }.Concat(g.components)).Concat(Engine.resources.Values)
				.Where(type.IsInstanceOfType).Distinct().ToList();
			var array = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
			return array;
		}
	}

	/// <summary>Loads file:// addresses from the disk; no network here.</summary>
	public class WWW : IDisposable
	{
		public readonly string url;
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			try
			{
				if (!url.StartsWith("file://")) throw new IOException("no network");
				bytes = File.ReadAllBytes(url.Substring("file://".Length));
			}
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public void Dispose() { }
	}
}
