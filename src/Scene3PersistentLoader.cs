/*
 * Restores saved puzzle state when the scene starts. Start finds the PersistentScript on the
 * Persistent-tagged object, then LoadPersistentData gathers TriggerAnimation-tagged objects and,
 * by name, re-applies the switch state, hay sprites and fused-bulb click count stored there. If
 * the persistent object or script is missing, it logs a message and applies nothing.
 */
using UnityEngine;
using System.Collections.Generic;

// This class will contain all persistent information, like
// power switch information, etc.

public class Scene3PersistentLoader : MonoBehaviour {
	PersistentScript persistent;
	protected List<GameObject> items = new List<GameObject>();
	
	// Use this for initialization
	void Start () {
		// If no object has the tag, persistent stays null and LoadPersistentData logs and returns.
		GameObject GO = GameObject.FindGameObjectWithTag("Persistent");
		if (GO != null) {
			persistent = GO.GetComponent<PersistentScript>();
			if (persistent == null) {
				CustomLogger.Log("[PersistentLoaderScript.cs] Warning: PersistentScript.cs is not found!");
			}
		}
		
		// Runs once the lookup above is done. Scene3 adds this component in its own Start.
		LoadPersistentData();
	}
	
	// Method to activate persistent data on switches/lightbulbs
	public void LoadPersistentData() {
		if (persistent == null) {
			CustomLogger.Log("[PersistentLoaderScript.cs] Error: PersistentGameObject is null. Persistent.cs not found.");
			return;
		}
		
		GameObject[] temporaries = GameObject.FindGameObjectsWithTag("TriggerAnimation");
		foreach (GameObject temp in temporaries) {
			// A tagged object with children adds only its direct children, not itself, while a
			// childless one is added directly.
			if (temp.transform.childCount == 0) {
				items.Add(temp);
			} else {
				for (int i = 0; i < temp.transform.childCount; i++) {
					items.Add(temp.transform.GetChild(i).gameObject);
				}
			}
		}
		
		// NOTE: Activate switches here
		if (persistent.SwitchIsOn) {
			foreach (GameObject item in items) {
				if (item.name.Equals("Switch")) {
					item.GetComponent<Clickable>().ClickableSwitch();
				}
			}
		}
		
		// NOTE: Activate hay piles here
		if (persistent.RightHayChecked) {
			foreach (GameObject item in items) {
				if (item.name.Equals("GroundHay2")) {
					item.GetComponent<tk2dSprite>().SetSprite("Hay pile (46f)_45");
				}
			}
		}
		
		// NOTE: Activate top hay drops here
		switch(persistent.TimesHayKnocked) {
        case 1:
            foreach (GameObject item in items) {
				if (item.name.Equals("TopHayDrop")) {
                    item.GetComponent<tk2dSprite>().SetSprite("Top hay_first drop (23f)_22");
				}
			}
            break;
        case 2:
            foreach (GameObject item in items) {
				if (item.name.Equals("TopHayDrop")) {
                    item.GetComponent<tk2dSprite>().SetSprite("Tao hay_second drop (18f)_17");
				} else if (item.name.Equals("TopHay")) {
                    item.GetComponent<tk2dSprite>().SetSprite("Tao hay_second shake (40f)_39");
                }
			}
            break;
        default:
            break;
        }
		
		// NOTE: Activate broken lightbulb here
		if (persistent._lightbulbIsFused) {
			foreach (GameObject item in items) {
				if (item.name.Equals("Switch")) {
					item.GetComponent<Clickable>()._clickedTimes = 10;
				}
			}
		}
	}
	
	void OnDestroy() {
		items = null;
	}
}
