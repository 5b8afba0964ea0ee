using UnityEngine;

/// <summary>
/// Debug Log
/// 
/// This allows us to quickly disable our debug logs for iOS platforms
/// and test our game without checking so many individual code.
/// </summary>
public static class CustomLogger {	
	/// <summary>
	/// Logs only inside the Unity editor on OSX or Windows; every build platform drops the message.
	/// </summary>
	public static void Log (string _text) {
		if (DeviceIsCompatible()) {
			Debug.Log(_text);
		}
	}
	
	public static void Log (int _value) {
		if (DeviceIsCompatible()) {
			Debug.Log(_value.ToString());
		}
	}
	
	public static void Log (float _value) {
		if (DeviceIsCompatible()) {
			Debug.Log(_value.ToString());
		}
	}
	
	/// <summary>
	/// The GameObject overload logs only the object's name.
	/// </summary>
	public static void Log (GameObject _gameObject) {
		if (DeviceIsCompatible()) {
			Debug.Log(_gameObject.name);
		}
	}
	
	public static bool DeviceIsCompatible () {
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			return true;
		}
		else {
			return false;
		}
	}
}
