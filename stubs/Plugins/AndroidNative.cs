// Stand-in for the Android native plugin (dialogs and messages). Not the plugin's code: written from
// the game's calls. There is no device: a message is kept where the host can read it.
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
