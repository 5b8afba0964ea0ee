/*
 * Plays the "SM_Background" music through AudioController when this object starts.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]

public class AutoplayBGM : MonoBehaviour {
	void Start(){
		
		AudioController.PlayMusic("SM_Background");
	}
}
