/*
 * Keeps a rate-prompt choice in PlayerPrefs and shows an Android rating dialog when it is allowed.
 * Start finds the Settings object and reads the OS string. When the stored build version differs
 * from the current one, Start resets the choice to Later so a new version asks again. FetchRating
 * is the entry point: it checks the choice and the saved crash marker. PromptForRating then
 * consults Settings and opens the dialog, and OnDismissRatePrompt writes the dialog's result back.
 */
using UnityEngine;

public class RateScript : MonoBehaviour {

	public const string RATE_CHOICE = "RateChoice";
	public const string RATE_LATER = "Later";
	public const string RATE_NOW = "Now";
	public const string RATE_NEVER = "Never";

	private const string CHOICE_LATER = "Later";
	private const string CHOICE_NOW = "Rate now";
	private const string CHOICE_NEVER = "Don't ask again";

	/// <summary>
	/// Assigned in Start and used by PromptForRating, so FetchRating relies on Start having run
	/// first.
	/// </summary>
	private Settings settings;

	private string currentVer;
	private char[] versionHolder;
	private int iosVersion;

	private string appStoreOldLink = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
	private string appStoreNewLink = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_ID&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8";
	private string googlePlaystoreLink = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME&reviewId=0";
	
	// Use this for initialization
	private void Start () {
		settings = GameObject.FindObjectOfType<Settings>();

		currentVer = SystemInfo.operatingSystem;
		
		versionHolder = currentVer.ToCharArray();
		
		// Stops at the first character that parses as a single digit, so a string like "OS 7.1"
		// leaves 7 in iosVersion; if nothing parses, iosVersion ends as 0.
		for(int i=0;i<versionHolder.Length;i++)
		{
			if(int.TryParse(currentVer[i].ToString(), out iosVersion))
			{
				break;
			}
		}

		// A missing stored version reads as "1.0". On a mismatch the choice is reset and the
		// current version is stored, so this runs once per version change.
		if(!PlayerPrefs.GetString(Settings.CD_PPREFS_VER, "1.0").Equals(Settings.CD_CURRENT_VER))
		{
			PlayerPrefs.SetString(RATE_CHOICE, RATE_LATER);
			PlayerPrefs.SetString(Settings.CD_PPREFS_VER, Settings.CD_CURRENT_VER);
		}
	}

	public void FetchRating()
	{
		// A missing choice counts as Later, and only a stored Never suppresses the prompt. The
		// crash marker must also read MainMenu, which is its default when absent.
		if(!PlayerPrefs.GetString(RATE_CHOICE, RATE_LATER).Equals(RATE_NEVER))
		{
			if(PlayerPrefs.GetString(Settings.CRASH_INFO, "MainMenu").Equals("MainMenu"))
			{
				PromptForRating();
			}
		}
	}

	private void PromptForRating()
	{
		if(settings.GetRatingPrompt())
		{
			var rateDialog = AndroidRateUsPopUp.Create("Support Us", "If you enjoy Chicky Duo, do support and rate it!", "http://www.studio.example", CHOICE_NEVER, CHOICE_LATER, CHOICE_NOW);
			rateDialog.OnComplete += OnDismissRatePrompt;
		}
	}

	void OnDismissRatePrompt( AndroidDialogResult result )
	{
		switch( result )
		{
		case AndroidDialogResult.RATED:
			PlayerPrefs.SetString(RATE_CHOICE, RATE_NEVER);
			PlayerPrefs.Save();
			break;
		case AndroidDialogResult.REMIND:
			PlayerPrefs.SetString(RATE_CHOICE, RATE_LATER);
			PlayerPrefs.Save();
			break;
		case AndroidDialogResult.DECLINED:
			PlayerPrefs.SetString(RATE_CHOICE, RATE_NEVER);
			PlayerPrefs.Save();

			Application.OpenURL(googlePlaystoreLink);
			break;
		}
	}
}
