using UnityEngine;

public class CharacterSwitcher : MonoBehaviour
{
	// switching characters
	public delegate void OnSwitchPlayerEvent(GameObject newPlayer);
	public event OnSwitchPlayerEvent OnSwitchPlayer;

	private static CharacterSwitcher instance;
	public static CharacterSwitcher Instance
	{
		get
		{
			// Looked up lazily; OnDestroy clears the field, so the switcher in the next scene is
			// found again.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(CharacterSwitcher)) as CharacterSwitcher;
			}
			return instance;
		}
	}

	void OnMouseUp()
	{
		InitiateSwitch();
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void InitiateSwitch()
	{
		// With no subscribers, nothing switches and the tags stay as they are.
		if (OnSwitchPlayer != null)
		{
			// Refuses to switch while the camera is tweening, which includes the pan started by
			// CameraTracker for the previous switch.
			if (LeanTween.isTweening (Camera.main.gameObject))
				return;
			
			GameObject currentPlayer = GameObject.FindGameObjectWithTag("Player");
			GameObject newPlayer = GameObject.FindGameObjectWithTag("InactivePlayer");

			if (newPlayer != null)
			{
				// Tags are swapped before the event is raised, so subscribers and later Player tag
				// lookups see the new player.
				currentPlayer.tag = "InactivePlayer";
				newPlayer.tag = "Player";

				currentPlayer.GetComponent<Movement>().StopInPlace();
				// Any name other than "Chicky" is treated as the other character. Animations play
				// only for library 0; other libraries animate elsewhere.
				if (currentPlayer.name.Equals("Chicky"))			// if chicky, switch to cream and play animation
				{
					AudioController.Play("CreamSelected");
					// this corresponds to normal-animation-playback
					if (currentPlayer.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY)
					{
						currentPlayer.GetComponent<tk2dSpriteAnimator>().Play("Idle");
					}
					if (newPlayer.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY)
					{
						newPlayer.GetComponent<tk2dSpriteAnimator>().Play("StandUp");
					}
				}
				else                                                // if cream, switch to chicky and play animation
				{
					AudioController.Play("ChickySelected");
					
					// this corresponds to normal-animation-playback
					if (currentPlayer.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY)
					{
						currentPlayer.GetComponent<tk2dSpriteAnimator>().Play("SitDown");	
						// = a playback; if library 1, the animation playback will be handled by PlayerLibFour;
					}
				}
				OnSwitchPlayer(newPlayer);
			}
			
		}
		
	}

	public void InitiateSwitchWithoutPlayback()
	{
		if (OnSwitchPlayer != null) {
			if (LeanTween.isTweening (Camera.main.gameObject))
				return;
			
			GameObject currentPlayer = GameObject.FindGameObjectWithTag("Player");
			GameObject newPlayer = GameObject.FindGameObjectWithTag("InactivePlayer");

			if(newPlayer != null){
				currentPlayer.tag = "InactivePlayer";
				newPlayer.tag = "Player";

                currentPlayer.GetComponent<Movement>().StopInPlace(true);

				if (currentPlayer.name.Equals ("Chicky")) {			// if chicky, switch to cream and play animation
					AudioController.Play("CreamSelected");
				} else {                                            // if cream, switch to chicky and play animation
					AudioController.Play("ChickySelected");
				}
				OnSwitchPlayer (newPlayer);
			}

		}
	}


	/// <summary>
	/// Does what InitiateSwitch does, with sound and animation each optional.
	/// </summary>
	public void SystemSwitch(bool withPlayback, bool withAudio)
	{
		if (OnSwitchPlayer != null) {
			if (LeanTween.isTweening (Camera.main.gameObject))
				return;

			GameObject currentPlayer = GameObject.FindGameObjectWithTag("Player");
			GameObject newPlayer = GameObject.FindGameObjectWithTag("InactivePlayer");

			if(newPlayer != null){
				currentPlayer.tag = "InactivePlayer";
				newPlayer.tag = "Player";

				currentPlayer.GetComponent<Movement>().StopInPlace();

				if (currentPlayer.name.Equals("Chicky")) {			// if chicky, switch to cream and play animation
					if(withAudio) AudioController.Play("CreamSelected");
					
					// this corresponds to normal-animation-playback
					if(withPlayback){
						if (currentPlayer.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY)
							currentPlayer.GetComponent<tk2dSpriteAnimator>().Play("Idle");
						if (newPlayer.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY) 
							newPlayer.GetComponent<tk2dSpriteAnimator>().Play("StandUp");
					}
				}else {                                                // if cream, switch to chicky and play animation
					if(withAudio) AudioController.Play("ChickySelected");
					
					// this corresponds to normal-animation-playback
					if (withPlayback && currentPlayer.GetComponent<Movement>().GetLibrary() == Movement.NORMAL_LIBRARY) {
						currentPlayer.GetComponent<tk2dSpriteAnimator>().Play("SitDown");	
						// = a playback; if library 1, the animation playback will be handled by PlayerLibFour;
					}
				}
				// Only this method toggles Movement, enabling it on the new player and disabling
				// it on the old one.
				newPlayer.GetComponent<Movement>().enabled = true;
				currentPlayer.GetComponent<Movement>().enabled = false;

				OnSwitchPlayer (newPlayer);
			}
		}
	}
}
