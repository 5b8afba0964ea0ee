/*
 * Handles a click on this object by chaining two Android dialogs: a follow prompt, then, for one
 * of its results, a choice between social networks. Each final result opens a web link.
 */
using UnityEngine;
using System.Collections;

public class ShareScriptTaltevio : MonoBehaviour {

	public const string TALTEVIO_FACEBOOK_LINK = "fb://profile/YOUR_PAGE_ID";
	public const string TALTEVIO_SAFARI_LINK = "https://www.facebook.com/examplestudio";

	private bool appSuspended = false;

	private AndroidDialog prompt,choice;

	private void OnMouseUp()
	{
		// The raycast has zero direction, so it tests only the touch point, and only a hit on this
		// object continues.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null)
		{
			if(hit.transform.gameObject == gameObject)
			{
				Follow();
			}
		}
	}

	private void Follow()
	{
		AndroidDialog followPrompt = AndroidDialog.Create( "Keep Connected!", "Stay in touch with us via Facebook and Twitter!", "No", "Yes");
		followPrompt.OnComplete += OnDecidedToFollow;
	}

	void OnDecidedToFollow( AndroidDialogResult result )
	{
		switch( result )
		{
		case AndroidDialogResult.NO:
			choice = AndroidDialog.Create( "Keep Connected!", "Where would you prefer to follow us?", "Twitter", "Facebook");
			choice.OnComplete += OnFollowMethodChosen;
			break;
		case AndroidDialogResult.YES:
			break;
		}
	}

	void OnFollowMethodChosen( AndroidDialogResult result )
	{
		// Detaches from the finished dialog before acting, because a new choice dialog is created
		// and subscribed each time.
		choice.OnComplete -= OnFollowMethodChosen;

		switch( result )
		{
		case AndroidDialogResult.NO:
			StartCoroutine(OpenFacebookLink());
			break;
		case AndroidDialogResult.YES:
			Application.OpenURL("https://twitter.com/examplestudio");
			break;
		}
	}

	private IEnumerator OpenFacebookLink()
	{
		// Opens the Facebook page in the browser, then waits one second before the coroutine ends.
		Application.OpenURL(TALTEVIO_SAFARI_LINK);
		yield return new WaitForSeconds(1f);
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		appSuspended = !appSuspended;
	}

}
