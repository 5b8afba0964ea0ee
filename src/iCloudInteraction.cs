/*
 * Runs an iCloud button. Its sprite is fully opaque while iCloud is connected and half transparent
 * otherwise, refreshed at start and whenever the account changes. A click on a device leads the
 * user through a chain of native alerts. Each alert handler detaches itself from
 * GUIXT.AlertDismissed, and the next handler is attached with its alert. The chain ends by asking
 * iCloudManager to upload or download the save data.
 */
using UnityEngine;

using U3DXT.Core;
using U3DXT.iOS.Data;
using U3DXT.iOS.GUI;

public class iCloudInteraction : MonoBehaviour {



    // Use this for initialization
    void Start()
    {
		UpdateSpriteAlpha();

		// Paired with the removal in OnDestroy, so the event does not keep calling a destroyed
		// object.
		iCloudPrefs.AccountChanged += OnAccountChanged;
    }

	void OnDestroy()
	{
		iCloudPrefs.AccountChanged -= OnAccountChanged;
	}

	void OnAccountChanged(object sender, System.EventArgs e)
	{
		UpdateSpriteAlpha();
	}

	private void UpdateSpriteAlpha()
	{
		if(iCloudManager.Instance.IsICloudConnected())
		{
			// Only the alpha changes between the two states; the colour channels stay at 1.
			GetComponent<tk2dSprite>().color = Vector4.one;
		}
		else
		{
			GetComponent<tk2dSprite>().color = new Vector4(1f,1f,1f,0.5f);
		}
	}

    void OnMouseUp()
    {
        //When user click on the iCloud button, present the options

        if (CoreXT.IsDevice)
        {
            if (iCloudManager.Instance.IsICloudConnected())
            {
				GUIXT.ShowAlert("iCloud Upload", "Sync the data on this device with the data on the iCloud?", "Cancel", new string[]{"Sync"});
                // AlertDismissed fires for any alert, so only the handler for the alert on screen
                // is attached, and remove-then-add keeps it to one subscription across repeated
                // clicks.
                GUIXT.AlertDismissed -= OnSyncChosen;
                GUIXT.AlertDismissed += OnSyncChosen;
            }
            else if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The offline and signed-out cases only show an informational alert, with no
                // handler following.
                GUIXT.ShowAlert("iCloud", "No internet connection detected. Please make sure you have a stable internet connection when accessing the iCloud", "OK", null);
            }
            else
            {
                GUIXT.ShowAlert("iCloud", "You are not logged in to iCloud on this device. Please check if you have enabled iCloud access for Chicky Duo. Go to your iOS Settings > iCloud > turn on Documents & Data, and check if access is allowed for Chicky Duo.", "OK", null);
            }
        }
    }

    void OnSyncChosen(object sender, AlertViewDismissedEventArgs e)
    {
        GUIXT.AlertDismissed -= OnSyncChosen;

		// Choices are matched by button title, so Cancel or any other title ends the chain.
		if (e.selectedButtonTitle.Equals("Sync"))
		{
			// A stored flag of 1 marks an existing iCloud save. The alert then shows its chapter
			// and achievement counts, which default to 1 and 0.
			if (iCloudPrefs.GetInt(iCloudSystem.ICLOUD_SAVEDATA, 0) == 1)
	        {
				GUIXT.ShowAlert("iCloud Upload", "Data on iCloud contains:\n[" + iCloudPrefs.GetInt(iCloudSystem.CHAPTERS_UNLOCKED, 1) + "/5] unlocked chapters,\n" +
	                "[" + iCloudPrefs.GetInt(iCloudSystem.ACHIEVEMENTS_UNLOCKED, 0) + "/24] unlocked achievements.\n\nWould you like to upload your latest progress, or download your progress saved on the iCloud?", "Cancel", new string[]{"Upload", "Download"});
	        }
	        else
	        {
	            GUIXT.ShowAlert("iCloud", "No save file was found on the iCloud.\nUpload a new save file?\n", "Cancel", new string[]{"Upload"});
	        }
			
			GUIXT.AlertDismissed -= OnSyncOperationDecided;
			GUIXT.AlertDismissed += OnSyncOperationDecided;
		}
    }

    void OnSyncOperationDecided(object sender, AlertViewDismissedEventArgs e)
    {
        GUIXT.AlertDismissed -= OnSyncOperationDecided;

        // Upload with no existing save uploads at once, while an existing save asks for
        // confirmation first.
        if (e.selectedButtonTitle.Contains("Upload"))
        {
            if (iCloudPrefs.GetInt(iCloudSystem.ICLOUD_SAVEDATA, 0) == 1)
            {
				GUIXT.ShowAlert("iCloud Upload", "Do you want to upload the current save file to the iCloud?\nNote: You can only have one save file on the iCloud at one time.", "Cancel", new string[]{"Upload"});
                GUIXT.AlertDismissed -= OnSyncOperationComplete;
                GUIXT.AlertDismissed += OnSyncOperationComplete;
            }
            else
            {
                iCloudManager.Instance.SaveToICloud();
            }
        }
        else if (e.selectedButtonTitle.Contains("Download"))
        {
            // Download goes on only when a save exists; otherwise the chain ends here.
            if (iCloudPrefs.GetInt(iCloudSystem.ICLOUD_SAVEDATA, 0) == 1)
            {
                GUIXT.ShowAlert("iCloud Download", "Do you want to download the save file from the iCloud?\nThe data on this device will be replaced.", "Cancel", new string[]{"Download"});
                GUIXT.AlertDismissed -= OnSyncOperationComplete;
                GUIXT.AlertDismissed += OnSyncOperationComplete;
            }
        }
    }

    void OnSyncOperationComplete(object sender, AlertViewDismissedEventArgs e)
    {
        GUIXT.AlertDismissed -= OnSyncOperationComplete;

        // Only the exact confirm titles act; Cancel leaves both copies of the data untouched.
        if (e.selectedButtonTitle.Equals("Upload"))
        {
            iCloudManager.Instance.SaveToICloud();
        }
        else if (e.selectedButtonTitle.Equals("Download"))
        {
            iCloudManager.Instance.LoadFromICloud();
        }
    }
}
