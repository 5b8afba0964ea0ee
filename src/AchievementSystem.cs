using UnityEngine;
using SerializeDictionary;
using System.Collections.Generic;

/// <summary>
/// Shows one achievement pop-up at a time and sends further codes through a first-in, first-out
/// queue.
/// </summary>
public class AchievementSystem : MonoBehaviour {

    private GameObject text, icon;

    private bool isShowingOther;
    private List<string> achievementQueue;

    // Use this for initialization
    void Start () {
        // Removing the handler before adding it means this instance is never subscribed twice.
        AchievementManager.Instance.OnAchievementAchieved -= OnAchieve;
        AchievementManager.Instance.OnAchievementAchieved += OnAchieve;

        achievementQueue = new List<string>();
    }

    // The pop-up is parented to the scene's camera, so a level load destroys it with its shrink
    // tween: the new level takes the next queued code.
    void OnLevelWasLoaded(int level)
    {
        if (isShowingOther)
        {
            isShowingOther = false;
            TakeFromQueue();
        }
    }

    private void OnAchieve(AchievementModel achModel)
    {
        CustomLogger.Log("Achievement earned: " + achModel.achievementDisplayName);
    }

    /// <summary>
    /// This is the method you call to give the player an achievement.
    /// A queue will automatically be set up to attempt to show a bunch of achievements. Only one achievement is shown at a time so the others wait their turn
    /// </summary>
    public void QueueAchievement(string achievementCode)
    {
        achievementQueue.Add(achievementCode);
        TakeFromQueue();
    }

    /// <summary>
    /// Takes a pending achievement out of the queue. If there is another achievement currently showing, this method will not proceed.
    /// Called when an achievement is added to that queue; when the current one being shown fully runs its course and disappears
    /// </summary>
    private void TakeFromQueue()
    {
        // isShowingOther is cleared only when the shrink tween of the current pop-up completes, so
        // queued codes wait until then. A code that shows nothing (unknown or already earned)
        // leaves isShowingOther false, so the next one is taken at once.
        while (!isShowingOther && achievementQueue.Count > 0)
        {
            Achieve(achievementQueue[0]);
            // Remove by value deletes the first equal entry, which is index 0 here, so a later
            // duplicate of the same code stays queued.
            achievementQueue.Remove(achievementQueue[0]);
        }
    }

    /// <summary>
    /// Internal call only. Actually gives an achievement to the player.
    /// </summary>
    public void Achieve(string achievementCode)
    {
        AchievementModel achModel = AchievementManager.Instance.GetAchievementModel(achievementCode);
        Object prefab = Resources.Load("Prefabs/Achievement_SmallerFont");

        // An unknown or already achieved code returns before isShowingOther is set, so nothing is
        // shown and nothing is saved.
        if (achModel == null || achModel.isAchieved)
        {
            return;
        }
        isShowingOther = true;
        float y = 5f;
        // The pop-up is placed 5 * 100 - 200 = 300 units above the camera and one unit further
        // along z; a camera at (10, 0, -10) gives (10, 300, -9).
        Vector3 destination = new Vector3(Camera.main.transform.position.x, (Camera.main.transform.position.y + y * 100f) - 200f, Camera.main.transform.position.z + 1f);

        GameObject achievement = Instantiate(prefab, destination, Quaternion.identity) as GameObject;
        // Parenting to the camera keeps the pop-up at the same screen position while the camera
        // moves.
        achievement.transform.parent = Camera.main.transform;

        // Grows for 0.2 s, stays for 3 s, shrinks for 0.2 s, is destroyed, and only then lets the
        // next queued code show, about 3.4 s per pop-up.
        LeanTween.scale(achievement, Vector2.one, 0.2f).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>
        {
            LeanTween.scale(achievement, Vector2.zero, 0.2f).setEase(LeanTweenType.easeInQuad).setDelay(3f).setOnComplete(() =>
            {
                Destroy(achievement);
                isShowingOther = false;
                TakeFromQueue();
            });
        });

        AudioController.Play("AchievementAchieved");
        icon = achievement.transform.FindChild("Icon").gameObject;
        text = achievement.transform.FindChild("Text").gameObject;

        icon.GetComponent<tk2dSprite>().color = Vector4.one;
        icon.GetComponent<tk2dSprite>().SetSprite(achModel.achievementSpriteName);
        text.GetComponent<tk2dTextMesh>().text = achModel.achievementDisplayName;

        // The unlock is also stored in PlayerPrefs under the achievement name and written to disk
        // at once.
        AchievementManager.Instance.AddAchievementCount(achModel.achievementName, 1);  // 1 == count/100percent
		PlayerPrefs.SetInt (achModel.achievementName, 1);
		PlayerPrefs.Save();

        //this method checks if we have all of the other achievements in the game except for the "everything" achievement. If that's true, we will award the "everything" achievement too
        CheckTotalAchievementsUnlocked();
    }

    /// <summary>
    /// Determines if you have a given achievement.
    /// </summary>
    public bool IsUnlocked(string achievementCode)
    {
        AchievementModel achModel = AchievementManager.Instance.GetAchievementModel(achievementCode);
        return achModel.isAchieved;
    }

    /// <summary>
    /// Internal call only. A convenience method to check if you have all achievements supported by this game, excluding the "everything" achievement.
    /// </summary>
    private void CheckTotalAchievementsUnlocked()
    {
        SerializableDictionary<string, AchievementModel> globalAchievements = AchievementManager.Instance.GetAchievements();

        int count = 0;
        foreach (KeyValuePair<string, AchievementModel> ach in globalAchievements)
        {
            AchievementModel achModel = ach.Value;
            // ACH0_01 is the "everything" achievement and is left out of the count.
            if (!achModel.achievementName.Equals("ACH0_01") && achModel.isAchieved)
            {	//the "everything" achievement
                count++;
            }
        }

        // Count equals the total minus one only when every achievement except ACH0_01 is unlocked.
        if (count == globalAchievements.Count - 1)
        {   //all other achievements except for the "everything" one are unlocked
            // The 4 s delay is longer than the 3.4 s run of the current pop-up; Achieve is called
            // directly, not queued, and returns early if ACH0_01 is already unlocked.
            LeanTween.delayedCall(4f, ()=>
            {
                Achieve("ACH0_01");	//you get the "everything" achievement now
            });
        }
    }

    /// <summary>
    /// This will return the exact amount of achievements you have left to unlock.
    /// Scans all achievements and retrieves the total amount. Then it counts how many you already have
    /// and subtract the already achieved away from the total, leaving you with a pure number of unachieved
    /// achievements.
    /// </summary>
    public int GetNumberOfUnobtainedAchievements()
    {
        SerializableDictionary<string, AchievementModel> globalAchievements = AchievementManager.Instance.GetAchievements();

        int count = 0;
        foreach (KeyValuePair<string, AchievementModel> ach in globalAchievements)
        {
            AchievementModel achModel = ach.Value;
            if (achModel.isAchieved)
            {
                count++;
            }
        }
        // The result includes ACH0_01 while it is still locked.
        return globalAchievements.Count - count;
    }
}
