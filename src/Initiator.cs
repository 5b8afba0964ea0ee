/*
 * On Awake, writes fixed values into PlayerPrefs for a block of achievement keys and chapter
 * ending flags. In Start it asks AchievementManager to update its achievements.
 */
using UnityEngine;

public class Initiator : MonoBehaviour {

	// Use this for initialization
	void Awake () 
	{
		// Groups one to four are set to 1 and groups five and zero to 0, overwriting any saved
		// values every time this Awake runs.
		PlayerPrefs.SetInt("ACH_01", 1);
		PlayerPrefs.SetInt("ACH_02", 1);
		PlayerPrefs.SetInt("ACH_03", 1);
		PlayerPrefs.SetInt("ACH_04", 1);
		
		PlayerPrefs.SetInt("ACH2_01", 1);
		PlayerPrefs.SetInt("ACH2_02", 1);
		PlayerPrefs.SetInt("ACH2_03", 1);
		PlayerPrefs.SetInt("ACH2_04", 1);

		PlayerPrefs.SetInt("ACH3_01", 1);
		PlayerPrefs.SetInt("ACH3_02", 1);
		PlayerPrefs.SetInt("ACH3_03", 1);
		PlayerPrefs.SetInt("ACH3_04", 1);
		
		PlayerPrefs.SetInt("ACH4_01", 1);
		PlayerPrefs.SetInt("ACH4_02", 1);
		PlayerPrefs.SetInt("ACH4_03", 1);
		PlayerPrefs.SetInt("ACH4_04", 1);
		
		PlayerPrefs.SetInt("ACH5_01", 0);
		PlayerPrefs.SetInt("ACH5_02", 0);
		PlayerPrefs.SetInt("ACH5_03", 0);
		PlayerPrefs.SetInt("ACH5_04", 0);
		
		PlayerPrefs.SetInt("ACH0_01", 0);
		PlayerPrefs.SetInt("ACH0_02", 0);
		PlayerPrefs.SetInt("ACH0_03", 0);
		PlayerPrefs.SetInt("ACH0_04", 0);
		
		// Both chapter 3 endings are set to 1 and both chapter 5 endings to 0.
		PlayerPrefs.SetInt("Chapter3_Ending1", 1);
		PlayerPrefs.SetInt("Chapter3_Ending2", 1);
		PlayerPrefs.SetInt("Chapter5_Ending1", 0);
		PlayerPrefs.SetInt("Chapter5_Ending2", 0);
	}
	
	void Start () {
		AchievementManager.Instance.UpdateAchievements();
	}
}
