using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections;

public class GameCenterManager : Singleton<GameCenterManager>
{
	IAchievement[] achs;

	private void OnAchievementAchieved(AchievementModel achModel)
	{
		if(Social.localUser.authenticated)
		{
			Social.ReportProgress(achModel.achievementName, 100f, (result) => {});
		}
	}

	/// <summary>
	/// Reports at 100 each achievement earned here that Game Center does not hold yet, as Google Play
	/// hears of them on connect; signed out, or before Game Center's list is loaded, it does nothing.
	/// </summary>
	public void UpdateGameCenterAchievementData()
	{
		if (!Social.localUser.authenticated || achs == null)
		{
			return;
		}
		foreach (var kv in AchievementManager.Instance.GetAchievements())
		{
			if (kv.Value.isAchieved && !IsAchsExists(kv.Value.achievementName))
			{
				Social.ReportProgress(kv.Value.achievementName, 100f, (result) => {});
			}
		}
	}
	
	private bool IsAchsExists(string achName)
	{
		foreach (IAchievement ach in achs)
		{
			if (ach.id.Equals(achName)) {
				return true;
			}
		}
		return false;
	}
	
	void OnLevelWasLoaded()
	{
		AuthUser();
		StartCoroutine(TryRegisterListener());
	}
	
	IEnumerator TryRegisterListener()
	{
		while (true) {
			if(AchievementManager.Instance != null)
			{
				break;
			}

			yield return null;
		}
		
		AchievementManager.Instance.OnAchievementAchieved -= OnAchievementAchieved;
		AchievementManager.Instance.OnAchievementAchieved += OnAchievementAchieved;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if(AchievementManager.Instance != null)
		{
			AchievementManager.Instance.OnAchievementAchieved -= OnAchievementAchieved;
		}
	}


	public void AuthUser()
	{
		if(!Social.localUser.authenticated)
		{
			Social.localUser.Authenticate((bool result) => {
				if(result)
				{
					Social.LoadAchievements(achs => {
						this.achs = achs;
					});
				}
			});
		}
	}

	public bool IsLoggedIn()
	{
		if(!Social.localUser.authenticated)	{
			return false;
		#if UNITY_ANDROID
		} else if (Social.localUser.authenticated && GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
			return false;
		#endif
		}
		return true;
	}

	void Start()
	{
		AuthUser();
		
		StartCoroutine(TryRegisterListener());

		LeanTween.delayedCall(1f, () => 
		{
			UpdateGameCenterAchievementData();
		});
	}
}
