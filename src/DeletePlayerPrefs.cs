/*
 * On start, writes fixed integer flags into PlayerPrefs for five groups of achievement keys, ACH
 * and ACH2 through ACH5, each with suffixes 01 to 04, all set to 1.
 */
using UnityEngine;

public class DeletePlayerPrefs : MonoBehaviour {

	void Start () 
	{
		PlayerPrefs.SetInt("ACH_01",1);
		PlayerPrefs.SetInt("ACH_02",1);
		PlayerPrefs.SetInt("ACH_03",1);
		PlayerPrefs.SetInt("ACH_04",1);

		PlayerPrefs.SetInt("ACH2_01",1);
		PlayerPrefs.SetInt("ACH2_02",1);
		PlayerPrefs.SetInt("ACH2_03",1);
		PlayerPrefs.SetInt("ACH2_04",1);


		PlayerPrefs.SetInt("ACH3_01",1);
		PlayerPrefs.SetInt("ACH3_02",1);
		PlayerPrefs.SetInt("ACH3_03",1);
		PlayerPrefs.SetInt("ACH3_04",1);


		PlayerPrefs.SetInt("ACH4_01",1);
		PlayerPrefs.SetInt("ACH4_02",1);
		PlayerPrefs.SetInt("ACH4_03",1);
		PlayerPrefs.SetInt("ACH4_04",1);


		PlayerPrefs.SetInt("ACH5_01",1);
		PlayerPrefs.SetInt("ACH5_02",1);
		PlayerPrefs.SetInt("ACH5_03",1);
		PlayerPrefs.SetInt("ACH5_04",1);

		// The ACH0 group breaks the pattern: 01 to 03 are stored as 0 and only 04 as 1.
		PlayerPrefs.SetInt("ACH0_01",0);
		PlayerPrefs.SetInt("ACH0_02",0);
		PlayerPrefs.SetInt("ACH0_03",0);
		PlayerPrefs.SetInt("ACH0_04",1);
	}
}
