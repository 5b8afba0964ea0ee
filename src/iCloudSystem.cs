/*
 * Copies game progress between Unity PlayerPrefs and the iCloud key-value store through
 * iCloudManager. SaveToICloud reads chapter states, achievement flags, ending flags, per-scene
 * playtimes and the feather count from PlayerPrefs and writes each under the same key. It then
 * adds the two totals and a save-present flag, synchronizes once and reports the outcome in an
 * alert. LoadFromICloud reverses this key by key through SaveKeyToPlayerPrefs, then saves
 * PlayerPrefs, defers an achievement update by a frame and refreshes every ChapterSelection in the
 * scene. Load reads each key by the name it was saved under, so key names must match on both
 * sides.
 */
using U3DXT.iOS.GUI;
using System;
using System.Collections;
using U3DXT.iOS.Data;
using UnityEngine;

public class iCloudSystem : MonoBehaviour
{
    /// <summary>
    /// Key of the flag written as 1 near the end of an upload; iCloudManager.HasSaveData reads it.
    /// </summary>
    public const string ICLOUD_SAVEDATA = "iCloudSaveData";

    #region Achievement and Unlockable Constants
    /// <summary>
    /// Counters recomputed on every SaveToICloud call. chaptersUnlocked starts at 1 and rises by
    /// one for each listed chapter stored as "Unlocked", so it ranges from 1 to 5.
    /// </summary>
    private int achievementsUnlocked = 0;
    private int chaptersUnlocked = 1;

    /// <summary>
    /// Must name the same keys that LoadFromICloud restores through CHAPTER_TWO to CHAPTER_FIVE:
    /// this array drives saving, while the constants drive loading.
    /// </summary>
    private string[] unlockedChapterList = new string[] { "Chapter2", "Chapter3", "Chapter4", "Chapter5" };

    /// <summary>
    /// Holds 24 keys in six groups of four, and must match the ACH constants that LoadFromICloud
    /// restores one by one.
    /// </summary>
    private string[] achievementList = new string[] {"ACH0_01", "ACH0_02", "ACH0_03", "ACH0_04",
                                                     "ACH_01", "ACH_02", "ACH_03", "ACH_04",
                                                     "ACH2_01", "ACH2_02", "ACH2_03", "ACH2_04",
                                                     "ACH3_01", "ACH3_02", "ACH3_03", "ACH3_04",
                                                     "ACH4_01", "ACH4_02", "ACH4_03", "ACH4_04",
                                                     "ACH5_01", "ACH5_02", "ACH5_03", "ACH5_04"};
    
    private const string ACH0_01 = "ACH0_01", ACH0_02 = "ACH0_02", ACH0_03 = "ACH0_03", ACH0_04 = "ACH0_04",
                         ACH_01 = "ACH_01", ACH_02 = "ACH_02", ACH_03 = "ACH_03", ACH_04 = "ACH_04",
                         ACH2_01 = "ACH2_01", ACH2_02 = "ACH2_02", ACH2_03 = "ACH2_03", ACH2_04 = "ACH2_04",
                         ACH3_01 = "ACH3_01", ACH3_02 = "ACH3_02", ACH3_03 = "ACH3_03", ACH3_04 = "ACH3_04",
                         ACH4_01 = "ACH4_01", ACH4_02 = "ACH4_02", ACH4_03 = "ACH4_03", ACH4_04 = "ACH4_04",
                         ACH5_01 = "ACH5_01", ACH5_02 = "ACH5_02", ACH5_03 = "ACH5_03", ACH5_04 = "ACH5_04";

    /// <summary>
    /// The ending keys contain an underscore, so SaveKeyToPlayerPrefs restores them as ints,
    /// matching how SaveToICloud writes them.
    /// </summary>
    private const string CHAPTER_TWO = "Chapter2",
                         CHAPTER_THREE = "Chapter3",
                         CHAPTER_FOUR = "Chapter4",
                         CHAPTER_FIVE = "Chapter5",
                         
                         CHAPTER_THREE_ENDING_ONE = "Chapter3_Ending1", CHAPTER_THREE_ENDING_TWO = "Chapter3_Ending2",
                         CHAPTER_FIVE_ENDING_ONE = "Chapter5_Ending1", CHAPTER_FIVE_ENDING_TWO = "Chapter5_Ending2",

                         BGM = "BGM", SFX = "SFX";
    #endregion


    /// <summary>
    /// These totals are written on save and read back by the GetNumberOf methods; LoadFromICloud
    /// does not copy them into PlayerPrefs.
    /// </summary>
    public const string CHAPTERS_UNLOCKED = "ChaptersUnlocked";
    public const string ACHIEVEMENTS_UNLOCKED = "AchievementsUnlocked";
    
    public void SaveToICloud()
    {
        // Resets the counters so that repeated uploads do not accumulate.
        chaptersUnlocked = 1;
        achievementsUnlocked = 0;

        try
        {
            foreach (string chapter in unlockedChapterList)
            {
                // The count uses an empty default, but the uploaded value defaults to "Locked". An
                // unset chapter is therefore sent as "Locked", rather than as an empty string,
                // which WriteKey would reject with iCloudFailedToSaveKeyException.
                string isUnlocked = PlayerPrefs.GetString(chapter, string.Empty);
                if (isUnlocked.Equals("Unlocked")) chaptersUnlocked++;

                iCloudManager.Instance.WriteKey(chapter, PlayerPrefs.GetString(chapter, "Locked"));
            }

            // Example: with Chapter2 and Chapter3 stored as "Unlocked" and the rest not, 1 + 2 = 3
            // is written.
            iCloudManager.Instance.WriteKey(CHAPTERS_UNLOCKED, chaptersUnlocked);
            
            foreach (string achievement in achievementList)
            {
                // Only a stored value of exactly 1 is counted, but the raw value is uploaded
                // either way.
                int unlocked = PlayerPrefs.GetInt(achievement, 0);
                
                if (unlocked == 1) achievementsUnlocked++;

                iCloudManager.Instance.WriteKey(achievement, unlocked);
            }

            iCloudManager.Instance.WriteKey(ACHIEVEMENTS_UNLOCKED, achievementsUnlocked);
            
            iCloudManager.Instance.WriteKey(CHAPTER_THREE_ENDING_ONE, PlayerPrefs.GetInt(CHAPTER_THREE_ENDING_ONE, 0));
            iCloudManager.Instance.WriteKey(CHAPTER_THREE_ENDING_TWO, PlayerPrefs.GetInt(CHAPTER_THREE_ENDING_TWO, 0));
            iCloudManager.Instance.WriteKey(CHAPTER_FIVE_ENDING_ONE, PlayerPrefs.GetInt(CHAPTER_FIVE_ENDING_ONE, 0));
            iCloudManager.Instance.WriteKey(CHAPTER_FIVE_ENDING_TWO, PlayerPrefs.GetInt(CHAPTER_FIVE_ENDING_TWO, 0));
            
            // Playtimes are uploaded as floats, defaulting to 0 when absent, and are restored
            // through the float branch of SaveKeyToPlayerPrefs.
            iCloudManager.Instance.WriteKey("Playtime_Scene1", PlayerPrefs.GetFloat("Playtime_Scene1", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene2", PlayerPrefs.GetFloat("Playtime_Scene2", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene3", PlayerPrefs.GetFloat("Playtime_Scene3", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene4", PlayerPrefs.GetFloat("Playtime_Scene4", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene5", PlayerPrefs.GetFloat("Playtime_Scene5", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene6", PlayerPrefs.GetFloat("Playtime_Scene6", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene7", PlayerPrefs.GetFloat("Playtime_Scene7", 0));
            iCloudManager.Instance.WriteKey("Playtime_Scene8", PlayerPrefs.GetFloat("Playtime_Scene8", 0));
            
            // Any exception in an earlier write skips this flag, so it is set only after all
            // progress keys above were written.
            iCloudManager.Instance.WriteKey(ICLOUD_SAVEDATA, 1);
            
            // GetInt without a default returns 0 for a missing key.
            iCloudManager.Instance.WriteKey(FeatherCollection.FEATHER, PlayerPrefs.GetInt(FeatherCollection.FEATHER));
            
            // Synchronizes once after all the writes above.
            iCloudManager.Instance.SyncAndSaveData();
        }
        catch (iCloudNotConnectedException e)
        {
            // Writes made before the failure are not undone here; the method returns before
            // showing the success alert.
            GUIXT.ShowAlert("iCloud Sync Failed", "Failed to connect to iCloud.", "OK");
            return;
        }
        catch (iCloudFailedToSaveKeyException e)
        {
            GUIXT.ShowAlert("iCloud Sync Failed", "Failed to save to iCloud.", "OK");
            return;
        }
        
        // Shown only when neither caught exception occurred; any other exception type propagates
        // to the caller.
        GUIXT.ShowAlert("iCloud Upload Successful",
                        "Your save file has successfully been uploaded to the iCloud!", "OK");
    }

    /// <summary>
    /// Each key is restored independently: SaveKeyToPlayerPrefs catches its own failures, so a
    /// missing key does not stop the rest, and the success alert still appears at the end.
    /// </summary>
    public void LoadFromICloud()
    {        
        SaveKeyToPlayerPrefs(CHAPTER_TWO);
        SaveKeyToPlayerPrefs(CHAPTER_THREE);
        SaveKeyToPlayerPrefs(CHAPTER_FOUR);
        SaveKeyToPlayerPrefs(CHAPTER_FIVE);

        SaveKeyToPlayerPrefs(ACH0_01); SaveKeyToPlayerPrefs(ACH0_02); SaveKeyToPlayerPrefs(ACH0_03); SaveKeyToPlayerPrefs(ACH0_04);
        SaveKeyToPlayerPrefs(ACH_01); SaveKeyToPlayerPrefs(ACH_02); SaveKeyToPlayerPrefs(ACH_03); SaveKeyToPlayerPrefs(ACH_04);
        SaveKeyToPlayerPrefs(ACH2_01); SaveKeyToPlayerPrefs(ACH2_02); SaveKeyToPlayerPrefs(ACH2_03); SaveKeyToPlayerPrefs(ACH2_04);
        SaveKeyToPlayerPrefs(ACH3_01); SaveKeyToPlayerPrefs(ACH3_02); SaveKeyToPlayerPrefs(ACH3_03); SaveKeyToPlayerPrefs(ACH3_04);
        SaveKeyToPlayerPrefs(ACH4_01); SaveKeyToPlayerPrefs(ACH4_02); SaveKeyToPlayerPrefs(ACH4_03); SaveKeyToPlayerPrefs(ACH4_04);
        SaveKeyToPlayerPrefs(ACH5_01); SaveKeyToPlayerPrefs(ACH5_02); SaveKeyToPlayerPrefs(ACH5_03); SaveKeyToPlayerPrefs(ACH5_04);

        SaveKeyToPlayerPrefs(CHAPTER_THREE_ENDING_ONE);
        SaveKeyToPlayerPrefs(CHAPTER_THREE_ENDING_TWO);
        SaveKeyToPlayerPrefs(CHAPTER_FIVE_ENDING_ONE);
        SaveKeyToPlayerPrefs(CHAPTER_FIVE_ENDING_TWO);

        SaveKeyToPlayerPrefs("Playtime_Scene1");
        SaveKeyToPlayerPrefs("Playtime_Scene2");
        SaveKeyToPlayerPrefs("Playtime_Scene3");
        SaveKeyToPlayerPrefs("Playtime_Scene4");
        SaveKeyToPlayerPrefs("Playtime_Scene5");
        SaveKeyToPlayerPrefs("Playtime_Scene6");
        SaveKeyToPlayerPrefs("Playtime_Scene7");
        SaveKeyToPlayerPrefs("Playtime_Scene8");

        SaveKeyToPlayerPrefs(FeatherCollection.FEATHER);

        // Writes the restored values to disk before the achievement and chapter-lock refreshes
        // run.
        PlayerPrefs.Save();
        
        StartCoroutine(HoldThenUpdateAchievements());
		
        // Runs after the PlayerPrefs writes above, so each ChapterSelection refreshes against the
        // restored values.
        foreach (ChapterSelection chapterSelection in FindObjectsOfType<ChapterSelection>())
        {
            chapterSelection.RefreshChapterLock();
        }
		
        GUIXT.ShowAlert("iCloud Download Successful",
                       "Your save file has successfully been downloaded from the iCloud!", "OK");
    }

    /// <summary>
    /// The type is chosen from the key's spelling: names containing "Playtime" become floats, names
    /// with no underscore become strings (the chapter states), and anything else, "Feathers"
    /// included, becomes an int. For example, "Chapter3_Ending1" is an int and "Chapter3" is a
    /// string. A new key has to follow this scheme.
    /// </summary>
    private void SaveKeyToPlayerPrefs(string key)
    {
        try
        {
            // This check must come first, because "Playtime_Scene1" contains an underscore and
            // would otherwise fall into the int branch.
            if (key.Contains("Playtime"))
            {
                PlayerPrefs.SetFloat(key, iCloudManager.Instance.GetFloatFromKey(key));
            }
            else if (!key.Contains("_") && !key.Equals(FeatherCollection.FEATHER))
            {
                PlayerPrefs.SetString(key, iCloudManager.Instance.GetStringFromKey(key));
            }
            else
            {
                PlayerPrefs.SetInt(key, iCloudManager.Instance.GetIntFromKey(key));
            }
        }
        catch (iCloudNotConnectedException e)
        {
            // Each key shows its own alert, so while offline a load raises 41 alerts in turn (4
            // chapters, 24 achievements, 4 endings, 8 playtimes and the feathers).
            GUIXT.ShowAlert("iCloud Sync Failed", "Failed to connect to iCloud.", "OK");
        }
        catch (iCloudKeyNotFoundException e)
        {
            // On a missing key, the existing PlayerPrefs value is left unchanged.
            GUIXT.ShowAlert("iCloud Sync Failed", "Failed to load from iCloud.", "OK");
        }
    }

    /// <summary>
    /// Reads iCloudPrefs directly, without the connection check; it defaults to 1 before any
    /// upload, matching the starting count.
    /// </summary>
    public int GetNumberOfChaptersUnlocked()
    {
        return iCloudPrefs.GetInt(CHAPTERS_UNLOCKED, 1);
    }
    
    public int GetNumberOfAchievementsUnlocked()
    {
        return iCloudPrefs.GetInt(ACHIEVEMENTS_UNLOCKED, 0);
    }

    /// <summary>
    /// Waits one frame, then calls UpdateAchievements.
    /// </summary>
    private IEnumerator HoldThenUpdateAchievements()
    {
        yield return null;
        AchievementManager.Instance.UpdateAchievements();
    }
}
