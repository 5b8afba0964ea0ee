/*
 * Keeps a fixed catalogue of achievements in one dictionary keyed by achievementName, restores
 * each entry's achieved flag from PlayerPrefs, and advances progress through AddAchievementCount.
 * When an entry's progress reaches its goal, the OnAchievementAchieved event fires.
 * AchievementIconUpdater components listening to that event recolor their sprite to show the entry
 * as locked or unlocked. UpdateAchievements instead reloads PlayerPrefs and asks every icon it
 * finds to redraw. Init must run before any lookup, because every other method reads the
 * dictionary it builds; session calls reset the progress of unfinished Session-type entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SerializeDictionary;

/// <summary>
/// Pairs an integer id with an untyped payload object, both public and set once by the constructor.
/// </summary>
public class LTEvent {
    public int id;
    public object data;
    
    public LTEvent(int id, object data) {
        this.id = id;
        this.data = data;
    }
}

/// <summary>
/// Tints the tk2dSprite on the same GameObject by whether the achievement named in achievementCode
/// is achieved, redrawing at Start, on each OnAchievementAchieved event and whenever
/// RequestIconUpdate is called.
/// </summary>
public class AchievementIconUpdater : MonoBehaviour
{
	/// <summary>
	/// Must equal an achievementName key in the manager's dictionary, such as ACH2_04; an unknown
	/// key leaves the icon in the locked tint because the lookup returns null.
	/// </summary>
	public string achievementCode;
	void Start()
	{
		// Subscription is skipped when no manager instance exists yet, but UpdateIcon below still
		// reads Instance.
		if(AchievementManager.Instance != null)
		{
			// Removing before adding keeps this handler registered at most once on the event, even
			// if the same delegate was already attached.
			AchievementManager.Instance.OnAchievementAchieved -= OnAchieve;
			AchievementManager.Instance.OnAchievementAchieved += OnAchieve;	
		}
		UpdateIcon();
	}

    /// <summary>
    /// Redraws on any achievement, not only this icon's, because UpdateIcon rereads the state of
    /// its own code each time, so the extra calls are harmless.
    /// </summary>
    void OnAchieve(AchievementModel achModel)
    {
        UpdateIcon();
    }
	
	void UpdateIcon()
	{
		// A null model, from a code missing in the dictionary, falls to the else branch exactly
		// like an entry that exists but is not yet achieved.
		if (AchievementManager.Instance.GetAchievementModel(achievementCode) != null && AchievementManager.Instance.GetAchievementModel(achievementCode).isAchieved)
		{
			// White at full alpha, so the sprite is drawn with its own colors.
			GetComponent<tk2dSprite>().color = Vector4.one;
		}
		else
		{
			GetComponent<tk2dSprite>().color = new Vector4(0.1451f, 0.1451f, 0.1451f, 0.3921f);
		}
	}
	
	/// <summary>
	/// Public entry point that AchievementManager.UpdateAchievements uses to force a redraw after
	/// flags are reloaded from PlayerPrefs.
	/// </summary>
	public void RequestIconUpdate()
	{
		UpdateIcon();
	}
	
	void OnDestroy()
	{
		// Detaches the handler so the manager's event stops invoking this component after it is
		// destroyed.
		AchievementManager.Instance.OnAchievementAchieved -= OnAchieve;
	}
}

/// <summary>
/// Shared instance reached through Instance; it owns the achievement dictionary and raises the
/// event that icons listen to.
/// </summary>
public class AchievementManager : SelfCreatedSingleton<AchievementManager>
{
	public delegate void OnAchievementAchievedEvent(AchievementModel achModel);
    /// <summary>
    /// Subscribers receive the model that has just reached its goal; OnDestroy clears every
    /// subscriber at once.
    /// </summary>
    public event OnAchievementAchievedEvent OnAchievementAchieved = null;

	/// <summary>
	/// Keyed by achievementName; filled by GenerateAchievements and shared by every lookup, counter
	/// and point total below.
	/// </summary>
	private SerializableDictionary<string, AchievementModel> achievements;

	public enum State
    {
        Idle,
        InSession
    }

    State state = State.Idle;

	/// <summary>
	/// Building the catalogue in Awake makes lookups work before the Start methods of objects
	/// loaded in the same scene, such as AchievementIconUpdater's, read it.
	/// </summary>
	void Awake()
	{
		Init();
	}

	public void Init()
	{
		// This empty dictionary must exist first because GenerateAchievements adds into this field
		// and returns that same instance, so the assignment below changes nothing; calling Init
		// again starts from a fresh dictionary instead of adding every key to the old one a second
		// time.
		achievements = new SerializableDictionary<string, AchievementModel>();
		achievements = GenerateAchievements();
		foreach(KeyValuePair<string, AchievementModel> achPair in achievements)
		{
			AchievementModel achModel = GetAchievementModel(achPair.Key);
			// Only a stored 1 counts as achieved; a missing key reads as the default 0, so a first
			// run starts with everything locked. Only the flag is restored, not achievementCount
			// or achievedTime.
			achModel.isAchieved = PlayerPrefs.GetInt(achModel.achievementName, 0) == 1 ? true : false;
		}
	}

	/// <summary>
	/// Rereads the achieved flags the same way Init does, then pushes the result to the icons,
	/// which otherwise redraw only on the event or on request.
	/// </summary>
	public void UpdateAchievements()
	{
		foreach(KeyValuePair<string, AchievementModel> achPair in achievements)
		{
			AchievementModel achModel = GetAchievementModel(achPair.Key);
			achModel.isAchieved = PlayerPrefs.GetInt(achModel.achievementName, 0) == 1 ? true : false;
		}

		// FindObjectsOfType returns active objects only, so an icon on a disabled GameObject is
		// skipped by this refresh.
		AchievementIconUpdater[] achievementIconUpdaters = FindObjectsOfType<AchievementIconUpdater>();
		foreach(AchievementIconUpdater achievementIconUpdater in achievementIconUpdaters)
		{
			achievementIconUpdater.RequestIconUpdate();
		}
	}

	protected override void OnDestroy()
	{
		// Drops every subscriber before the base teardown so no icon handler stays attached to
		// this destroyed instance.
		OnAchievementAchieved = null;
		base.OnDestroy();
	}

	/// <summary>
	/// Returns the live dictionary itself, so changes made by a caller change the manager's own
	/// state.
	/// </summary>
	public SerializableDictionary<string, AchievementModel> GetAchievements()
	{
		return achievements;
	}

	/// <summary>
	/// Defines the catalogue as 24 One_time entries, each worth one point with a goal of one. Every
	/// achievementName is distinct, so each Add into the fresh dictionary from Init gets a new key.
	/// </summary>
	public SerializableDictionary<string, AchievementModel> GenerateAchievements()
	{
        AchievementModel achievement = new AchievementModel();
        achievement.achievementDisplayName = "Chicky Agent";
        achievement.achievementSpriteName = "Achievement_Icons_2";
        achievement.achievementDescription = "It takes a keen eye and a good sense to finish those that are hidden.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH0_01";
		// The androidAchId numbering follows catalogue order and is independent of the local key,
		// so ACH_01 further down pairs with the identifier ending in 05.
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_01";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Farmbook";
        achievement.achievementSpriteName = "Achievement_Icons_1";
        achievement.achievementDescription = "Like Taltevio's Facebook page.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH0_02";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_02";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "I Love You, Mum";
        achievement.achievementSpriteName = "Achievement_Icons_4";
        achievement.achievementDescription = "Chicky Duo's mother saved.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH0_03";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_03";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Making a Duster";
        achievement.achievementSpriteName = "Achievement_Icons_3";
        achievement.achievementDescription = "Collect chicken feathers.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH0_04";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_04";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Burn Out";
        achievement.achievementSpriteName = "Achievement_Icons_6";
        achievement.achievementDescription = "Next time, don't play with the switch.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH_01";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_05";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Peekaboo";
        achievement.achievementSpriteName = "Achievement_Icons_7";
        achievement.achievementDescription = "Hide-and-seek on the farm.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH_02";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_06";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Perfect Landing";
        achievement.achievementSpriteName = "Achievement_Icons_8";
        achievement.achievementDescription = "Smooth and crack-free eggs are the best.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH_03";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_07";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Shuffle Around";
        achievement.achievementSpriteName = "Achievement_Icons_9";
        achievement.achievementDescription = "Finish the Make Way puzzle without removing any eggs.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH_04";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_08";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Sneaky Bait";
        achievement.achievementSpriteName = "Achievement_Icons_11";
        achievement.achievementDescription = "Food is not easy to come by.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH2_01";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_09";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Apple Shake";
        achievement.achievementSpriteName = "Achievement_Icons_10";
        achievement.achievementDescription = "Gravity at work. Sort of.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH2_03";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_10";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Chicks' Day Out";
        achievement.achievementSpriteName = "Achievement_Icons_15";
        achievement.achievementDescription = "It's a good day to be out.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH2_02";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_11";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "No Maze Too Small";
        achievement.achievementSpriteName = "Achievement_Icons_12";
        achievement.achievementDescription = "Finish the Ant Maze puzzle by eating all the ants.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH2_04";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_12";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Lost and Found";
        achievement.achievementSpriteName = "Achievement_Icons_13";
        achievement.achievementDescription = "Oh look, you found a Lost poster.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH3_01";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_13";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Musical Birds";
        achievement.achievementSpriteName = "Achievement_Icons_14";
        achievement.achievementDescription = "Mary has a lamb, but there aren't any here.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH3_02";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_14";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Twice Outdoor";
        achievement.achievementSpriteName = "Achievement_Icons_15";
        achievement.achievementDescription = "Finish the level twice with different solutions.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH3_03";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_15";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Boo";
        achievement.achievementSpriteName = "Achievement_Icons_16";
        achievement.achievementDescription = "The farmers should get a new scarecrow.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH3_04";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_16";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Reaching Pichin";
        achievement.achievementSpriteName = "Achievement_Icons_17";
        achievement.achievementDescription = "That's a familiar creature in the sky.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH4_01";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_17";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Babysitter";
        achievement.achievementSpriteName = "Achievement_Icons_18";
        achievement.achievementDescription = "A career path to consider?";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH4_02";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_18";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Healthy Bones";
        achievement.achievementSpriteName = "Achievement_Icons_19";
        achievement.achievementDescription = "Nothing like some good ol' calcium.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH4_03";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_19";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Peaceful Mind";
        achievement.achievementSpriteName = "Achievement_Icons_20";
        achievement.achievementDescription = "Some things are better when they don't fly.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH4_04";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_20";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Plowing Through";
        achievement.achievementSpriteName = "Achievement_Icons_21";
        achievement.achievementDescription = "There is farm work that needs to be done.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH5_01";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_21";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Carjacker";
        achievement.achievementSpriteName = "Achievement_Icons_22";
        achievement.achievementDescription = "For the greater good.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH5_02";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_22";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Duo Finale";
        achievement.achievementSpriteName = "Achievement_Icons_15";
        achievement.achievementDescription = "Finish the level twice with different solutions.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH5_03";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_23";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);

        achievement = new AchievementModel();
        achievement.achievementDisplayName = "Houdini";
        achievement.achievementSpriteName = "Achievement_Icons_23";
        achievement.achievementDescription = "Finish Key to Escape before the farmer comes over during the first try.";
        achievement.achievementGoalCount = 1;
        achievement.achievementName = "ACH5_04";
		achievement.androidAchId = "PLAY_GAMES_ACHIEVEMENT_ID_24";
        achievement.achievementPoint = 1;
        achievement.type = AchievementType.One_time;
        achievements.Add(achievement.achievementName, achievement);


		// Returns the field itself, the same object Init already holds.
		return achievements;
	}

	/// <summary>
	/// Applies progress to one achievement and returns true only on a call that leaves it at or
	/// above its goal. Unknown names, and entries already achieved unless they are
	/// AlwaysTakeHighest, return false with no change.
	/// </summary>
	public bool AddAchievementCount(string achievementName, float achievementCount)
	{
        AchievementModel achievementModel = null;
        // The ContainsKey test leaves achievementModel null for an unknown name, which the null
        // check below treats as a miss.
        if (achievements.ContainsKey(achievementName))
        {
            achievements.TryGetValue(achievementName, out achievementModel);
        }

        if (achievementModel != null)
        {
            // AlwaysTakeHighest passes even when achieved, so a later call can still raise its
            // stored best and fire the event again.
            if (achievementModel.isAchieved && achievementModel.type != AchievementType.AlwaysTakeHighest)
            {
                return false;
            }

            switch (achievementModel.type)
            {
                case AchievementType.One_time:
                    // One_time ignores the passed amount: any call sets the count to 1, which
                    // meets the goal of 1 every catalogue entry has.
                    achievementModel.achievementCount = 1;
                    break;
                // Session and Accumulative both add; they differ only in that
                // ResetSessionAchievements zeroes unfinished Session counts. Example: count 3, add
                // 2, goal 5 gives 5 and completes.
                case AchievementType.Session:
                    achievementModel.achievementCount += achievementCount;
                    break;
                case AchievementType.Accumulative:
                    achievementModel.achievementCount += achievementCount;
                    break;
                case AchievementType.AlwaysTakeHighest:
                    // Keeps the maximum seen: a stored 7 with input 5 stays 7, and with input 9
                    // becomes 9.
                    if (achievementModel.achievementCount < achievementCount)
                    {
                        achievementModel.achievementCount = achievementCount;
                    }
                    break;
            }

            // Compared as floats, so fractional progress works: 0.5 plus 0.5 gives exactly 1 and
            // meets a goal of 1.
            if (achievementModel.achievementCount >= achievementModel.achievementGoalCount)
            {
                achievementModel.isAchieved = true;
                // Local clock time, which AchievementDateTimeComparer sorts on.
                achievementModel.achievedTime = DateTime.Now;

                if (OnAchievementAchieved != null)
                {
                    // Handlers run synchronously before the return, so listening icons already
                    // show the new state when the caller receives true.
                    OnAchievementAchieved(achievementModel);
                }

                return true;
            }
        }

        return false;
	}

	/// <summary>
	/// Exact, case-sensitive match: only "True" gives true, so "true" or "1" gives false, and a
	/// null argument throws because Equals is called on it.
	/// </summary>
	bool ParseBoolean(string booleanString)
    {
        if (booleanString.Equals("True"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Opening a session clears leftover progress of unfinished Session entries so they count from
    /// zero.
    /// </summary>
    public void StartSession()
    {
        state = State.InSession;
        ResetSessionAchievements();
    }

    /// <summary>
    /// Achieved Session entries keep their count; One_time, Accumulative and AlwaysTakeHighest
    /// entries are left untouched by the type test.
    /// </summary>
    void ResetSessionAchievements()
    {
        foreach (KeyValuePair<string, AchievementModel> pair in achievements)
        {
            if (pair.Value.type == AchievementType.Session && !pair.Value.isAchieved)
            {
                pair.Value.achievementCount = 0;
            }
        }
    }

    /// <summary>
    /// Ending resets as well, so partial session progress does not carry into the idle state or the
    /// next session.
    /// </summary>
    public void EndSession()
    {
        state = State.Idle;
        ResetSessionAchievements();
    }

	public AchievementModel GetAchievementModel(string name)
    {
        // An unknown name returns whatever TryGetValue assigns on a miss, which is null for a
        // standard dictionary, and callers check for null.
        AchievementModel achievementModel;
        achievements.TryGetValue(name, out achievementModel);
        return achievementModel;
    }

    /// <summary>
    /// Sums achievementPoint over achieved entries. An empty catalogue returns -1 rather than 0,
    /// telling it apart from one where nothing is achieved; with the 24 one-point entries and 3
    /// achieved it returns 3.
    /// </summary>
    public int GetAchievementPoint()
    {
        int point;

        if (achievements.Count == 0)
        {
            point = -1;
        }
        else
        {
            point = 0;
        }

        foreach (KeyValuePair<string, AchievementModel> pair in achievements)
        {
            if (pair.Value.isAchieved)
            {
                point += pair.Value.achievementPoint;
            }
        }
        return point;
    }
    
    /// <summary>
    /// Uses the same -1 sentinel as GetAchievementPoint but sums every entry, achieved or not, so
    /// the catalogue above totals 24.
    /// </summary>
    public int GetAchievementMaxPoint()
    {
        int point;

        if (achievements.Count == 0)
        {
            point = -1;
        }
        else
        {
            point = 0;
        }

        foreach (KeyValuePair<string, AchievementModel> pair in achievements)
        {
            point += pair.Value.achievementPoint;
        }
        return point;
    }

    /// <summary>
    /// Destroying the object on quit leads to OnDestroy, which clears the event's subscribers.
    /// </summary>
    void OnApplicationQuit()
    {
        Destroy(gameObject);
    }
}

/// <summary>
/// Orders achievement models newest first when passed to a sort.
/// </summary>
public class AchievementDateTimeComparer : IComparer<AchievementModel>
{
    public int Compare(AchievementModel x, AchievementModel y)
    {
        // Comparing y to x reverses the usual order, so a later achievedTime sorts before an
        // earlier one; models never given a time keep default(DateTime), the earliest value, and
        // land at the end.
        return y.achievedTime.CompareTo(x.achievedTime);
    }
}
