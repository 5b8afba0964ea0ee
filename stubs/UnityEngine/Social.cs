// Stand-in for Unity's Social API with Game Center behind it (UnityEngine.Social, SocialPlatforms).
// Not Unity's code: written from the game's calls. No sign-in service here: sign-in fails unless
// the host lets it succeed; reports and the achievements UI are kept for the host to read.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; }
		double percentCompleted { get; }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback)
			{
				authenticated = SignInSucceeds;
				callback(authenticated);
			}
		}

		static readonly LocalUser user = new LocalUser();
		/// <summary>Set by the host: whether the next sign-in succeeds.</summary>
		public static bool SignInSucceeds;
		/// <summary>Progress reported per achievement id.</summary>
		public static readonly Dictionary<string, double> Reported = new Dictionary<string, double>();
		public static int AchievementsUIShown;

		static Social()
		{
			EngineHost.WorldReset += () => { user.authenticated = SignInSucceeds = false; Reported.Clear(); AchievementsUIShown = 0; };
		}

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated) Reported[achievementID] = progress;
			callback(user.authenticated);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(Reported.Select(r => (IAchievement)new Achievement { id = r.Key, percentCompleted = r.Value }).ToArray());
		}

		public static void ShowAchievementsUI() { AchievementsUIShown++; }
	}
}
