/*
 * Sends the achievements recorded by AchievementManager to Google Play. Start subscribes to
 * connection results and connects if not already connected. A successful connection unlocks every
 * achievement already marked achieved, and after that each new achievement is unlocked at once
 * while connected. OnDestroy removes both subscriptions.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;

public class GooglePlayServicesManager : Singleton<GooglePlayServicesManager>
{
	private void OnAchievementAchieved(AchievementModel achModel)
	{
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			// An achievement earned while not connected is not queued here; it goes out in
			// ActionConnectionResultReceived on the next successful connection.
			GooglePlayManager.instance.UnlockAchievementById(achModel.androidAchId);
		}
	}
	
	void OnLevelWasLoaded()
	{
		StartCoroutine(TryRegisterListener());
	}
	
	IEnumerator TryRegisterListener()
	{
		// Waits one frame at a time until AchievementManager.Instance exists, then subscribes.
		while (true) {
			if(AchievementManager.Instance != null)
			{
				break;
			}
			
			yield return null;
		}
		
		// Removing before adding keeps a single subscription, although Start and each level load
		// run this again.
		AchievementManager.Instance.OnAchievementAchieved -= OnAchievementAchieved;
		AchievementManager.Instance.OnAchievementAchieved += OnAchievementAchieved;
	}
	
	void OnDestroy ()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		if(AchievementManager.Instance != null)
		{
			AchievementManager.Instance.OnAchievementAchieved -= OnAchievementAchieved;
		}
	}

	public void AuthUser()
	{
		// Always try authenticating if status is not STATE_CONNECTED
		// this is handle by Google Api
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			GooglePlayConnection.instance.connect();
		}
	}

	void ActionConnectionResultReceived(GooglePlayConnectionResult result)
	{
		if(result.IsSuccess) {
			// Google Play Services is connected
			var achievements = AchievementManager.Instance.GetAchievements();
			
			foreach (var kv in achievements)
			{
				var model = kv.Value;
				// Replays every earned achievement by its androidAchId, including ones that may
				// already be unlocked.
				if(model.isAchieved) {
					GooglePlayManager.instance.UnlockAchievementById(model.androidAchId);
				}
			}
		}
	}

	void ActionConnectionConnectionCheck()
	{
	}

	public bool IsLoggedIn()
	{
		// This will only return true if this game is REALLY CONNECTED with Google Play Services
		// Not just logged in
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			return true;
		}
		return false;
	}
	
	string GetAchName(AchievementModel achModel)
	{
		return achModel.androidAchId;
	}

	// Use this for initialization
	void Start ()
	{
		// Subscribing before AuthUser means a result from this connect attempt is not missed.
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		AuthUser();
		StartCoroutine(TryRegisterListener());
	}
}
