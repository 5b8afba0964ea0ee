/*
 * Forwards a click on its own object to the UIHandler on the StageMaster object. MasterScript
 * decides whether the switch uses playback. Nothing happens when this object's name matches the
 * current player's name.
 */
using UnityEngine;

public class UITransmitter : MonoBehaviour {

	private MasterScript stageMaster;
	private UIHandler handler;

	// Use this for initialization
	private void Start () {
		// Both components are read from the same object tagged StageMaster.
		handler = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<UIHandler>();

		stageMaster = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<MasterScript>();
	}

	private void OnMouseUp()
	{
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if(hit.collider != null)
		{
			if(hit.transform.gameObject == gameObject)
			{
				//if character is already selected, ignore input
				GameObject player = GameObject.FindGameObjectWithTag("Player");
				if(gameObject.name.Equals(player.name))
				{
					return;
				}

				if(stageMaster.GetSwitchWithPlayback())
				{
					handler.SwitchPlayer();
				}
				else
				{
					handler.SwitchPlayerWithoutPlayback();
				}
			}
		}
	}
}
