// Stand-in for U3DXT's iOS bindings (the device check, the iCloud key-value store and system alerts).
// Not the plugin's code: written from the game's calls. No device and no iCloud here: the host says
// whether this is a device and which iCloud account is signed in; the store is a real typed
// key-value store kept in memory; an alert is answered with the button the host chose.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace U3DXT.Core
{
	public static class CoreXT
	{
		/// <summary>Set by the host: whether the game runs on an iOS device.</summary>
		public static bool IsDevice { get; set; }

		static CoreXT() { EngineHost.WorldReset += () => IsDevice = false; }
	}
}

namespace U3DXT.iOS.Data
{
	public class iCloudPrefsChangedEventArgs : EventArgs
	{
		public string[] changedKeys;
	}

	/// <summary>
	/// The key-value store: values keep their type, so a read of another type finds nothing (null for a
	/// string, 0 for a number), as the iCloud store answers.
	/// </summary>
	public static class iCloudPrefs
	{
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();
		static string account;
		/// <summary>How many times the game pushed its writes.</summary>
		public static int Synchronizations;

		public static event EventHandler<EventArgs> AccountChanged;
		public static event EventHandler<iCloudPrefsChangedEventArgs> ValuesChangedExternally;

		static iCloudPrefs()
		{
			EngineHost.WorldReset += () => { store.Clear(); account = null; Synchronizations = 0; AccountChanged = null; ValuesChangedExternally = null; };
		}

		/// <summary>The signed-in account; null when signed out.</summary>
		public static string iCloudID { get { return account; } }

		/// <summary>For the host: signs an account in or out (null), raising AccountChanged.</summary>
		public static void SetAccount(string id)
		{
			account = id;
			if (AccountChanged != null) AccountChanged(null, EventArgs.Empty);
		}

		/// <summary>For the host: a value another device wrote, raising ValuesChangedExternally.</summary>
		public static void SetFromElsewhere(string key, object value)
		{
			store[key] = value;
			if (ValuesChangedExternally != null) ValuesChangedExternally(null, new iCloudPrefsChangedEventArgs { changedKeys = new[] { key } });
		}

		public static bool Synchronize() { Synchronizations++; return account != null; }
		public static bool HasKey(string key) { return store.ContainsKey(key); }
		public static object Get(string key) { object v; return store.TryGetValue(key, out v) ? v : null; }

		public static string GetString(string key) { return Get(key) as string; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : v == null ? defaultValue : 0; }
		public static float GetFloat(string key) { object v = Get(key); return v is float ? (float)v : 0f; }
		public static void SetString(string key, string value) { store[key] = value; }
		public static void SetInt(string key, int value) { store[key] = value; }
		public static void SetFloat(string key, float value) { store[key] = value; }
	}
}

namespace U3DXT.iOS.GUI
{
	public class AlertViewDismissedEventArgs : EventArgs
	{
		public string selectedButtonTitle { get; private set; }
		public AlertViewDismissedEventArgs(string title) { selectedButtonTitle = title; }
	}

	public static class GUIXT
	{
		public class Alert
		{
			public string title, message;
			public List<string> buttons = new List<string>();
		}

		/// <summary>Every alert shown since the world was reset, for the host to read.</summary>
		public static readonly List<Alert> Shown = new List<Alert>();
		/// <summary>Set by the host: the buttons the next alerts are answered with, in turn.</summary>
		public static readonly Queue<string> Answers = new Queue<string>();
		static readonly Queue<Alert> open = new Queue<Alert>();

		public static event EventHandler<AlertViewDismissedEventArgs> AlertDismissed;

		static GUIXT()
		{
			EngineHost.WorldReset += () => { Shown.Clear(); Answers.Clear(); open.Clear(); AlertDismissed = null; };
			EngineHost.PluginUpdate += () =>
			{
				while (open.Count > 0 && Answers.Count > 0)
				{
					open.Dequeue();
					string button = Answers.Dequeue();
					if (AlertDismissed != null) EngineHost.Call(() => AlertDismissed(null, new AlertViewDismissedEventArgs(button)));
				}
			};
		}

		public static void ShowAlert(string title, string message, string cancelButtonTitle, string[] otherButtons = null)
		{
			var alert = new Alert { title = title, message = message };
			alert.buttons.Add(cancelButtonTitle);
			if (otherButtons != null) alert.buttons.AddRange(otherButtons);
			Shown.Add(alert);
			open.Enqueue(alert);
		}
	}
}
