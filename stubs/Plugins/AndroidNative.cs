// Stand-in for the Android native plugin (dialogs, messages, Google Play Games sign-in and
// achievements). Not the plugin's code: written from the game's calls. There is no device and no
// Play service: messages, dialogs and unlocks are kept where the host can read them, dialogs answer
// the button the host chose, and sign-in fails unless the host lets it succeed.
using System.Collections.Generic;
using UnityEngine;

public class AndroidMessage
{
	/// <summary>Every message shown since the world was reset, for the host to read.</summary>
	public static readonly List<AndroidMessage> Shown = new List<AndroidMessage>();
	public string title, message;

	static AndroidMessage() { EngineHost.WorldReset += Shown.Clear; }

	public static AndroidMessage Create(string title, string message)
	{
		var m = new AndroidMessage { title = title, message = message };
		Shown.Add(m);
		Debug.Log("[Android message] " + title + ": " + message);
		return m;
	}
}

public enum AndroidDialogResult { YES, NO, RATED, REMIND, DECLINED, CLOSED }

/// <summary>A dialog on the device. The host chooses the button it answers by its label
/// (<see cref="NextAnswer"/>); the answer comes at the next frame, once the game has subscribed.</summary>
public class AndroidPopUpBase
{
	/// <summary>Every dialog shown since the world was reset, for the host to read.</summary>
	public static readonly List<AndroidPopUpBase> Shown = new List<AndroidPopUpBase>();
	/// <summary>Set by the host: the label of the button the next dialogs answer; null leaves them open.</summary>
	public static string NextAnswer;
	public string title, message;
	public string[] buttons;
	protected AndroidDialogResult[] results;
	public event System.Action<AndroidDialogResult> OnComplete;

	static AndroidPopUpBase()
	{
		EngineHost.WorldReset += () => { Shown.Clear(); NextAnswer = null; };
		EngineHost.PluginUpdate += () =>
		{
			foreach (AndroidPopUpBase open in Shown.FindAll(d => !d.answered))
			{
				int i = System.Array.IndexOf(open.buttons, NextAnswer);
				if (i < 0) continue;
				open.answered = true;
				if (open.OnComplete != null) EngineHost.Call(() => open.OnComplete(open.results[i]));
			}
		};
	}

	bool answered;

	protected void Show() { Shown.Add(this); }
}

public class AndroidDialog : AndroidPopUpBase
{
	/// <summary>Two buttons: the first gives YES, the second NO.</summary>
	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		var dialog = new AndroidDialog { title = title, message = message, buttons = new[] { yes, no } };
		dialog.results = new[] { AndroidDialogResult.YES, AndroidDialogResult.NO };
		dialog.Show();
		return dialog;
	}
}

public static class AndroidSocialGate
{
	public class ShareIntent
	{
		public string caption, message, packageNamePattern;
		public Texture2D texture;
	}

	/// <summary>Every share the game started since the world was reset, for the host to read.</summary>
	public static readonly List<ShareIntent> Started = new List<ShareIntent>();

	static AndroidSocialGate() { EngineHost.WorldReset += Started.Clear; }

	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern = "")
	{
		Started.Add(new ShareIntent { caption = caption, message = message, texture = texture, packageNamePattern = packageNamePattern });
	}
}

public class AndroidRateUsPopUp : AndroidPopUpBase
{
	public string url;

	public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
	{
		var popUp = new AndroidRateUsPopUp { title = title, message = message, url = url, buttons = new[] { yes, later, no } };
		popUp.results = new[] { AndroidDialogResult.RATED, AndroidDialogResult.REMIND, AndroidDialogResult.DECLINED };
		popUp.Show();
		return popUp;
	}
}

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T found;
	/// <summary>The plugin's object, made on first use as the plugin does.</summary>
	public static T instance
	{
		get
		{
			if (found == null) found = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
			return found;
		}
	}
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	/// <summary>Set by the host: whether the next sign-in succeeds.</summary>
	public static bool SignInSucceeds;
	/// <summary>How many times the game asked to connect.</summary>
	public static int ConnectAttempts;
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;
	public static event System.Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	static GooglePlayConnection()
	{
		EngineHost.WorldReset += () => { SignInSucceeds = false; ConnectAttempts = 0; state = GPConnectionState.STATE_DISCONNECTED; ActionConnectionResultReceived = null; };
	}

	public void connect()
	{
		ConnectAttempts++;
		state = SignInSucceeds ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
		if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = SignInSucceeds });
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	/// <summary>Achievement ids unlocked on the service, in order.</summary>
	public readonly List<string> Unlocked = new List<string>();
	public int AchievementsUIShown;

	public void UnlockAchievementById(string achievementId) { Unlocked.Add(achievementId); }
	public void ShowAchievementsUI() { AchievementsUIShown++; }
}
