/*
 * Moves the camera each frame toward the Player-tagged object's x position, at that player's
 * current movement speed. When two CameraBorder-tagged objects exist, the target x is clamped
 * between them. Borders are read in Awake and again whenever LoadBorders is called, as
 * CameraBorders does after moving one. On a character switch, the tracker retargets the new player
 * and tweens the main camera over one second to its clamped x.
 */
using UnityEngine;

public class CameraTracker : CachedObject {

	private float speed, leftBorder, rightBorder;
	/// <summary>
	/// LoadBorders sets this false when fewer than two borders are found. Nothing in this class
	/// sets it true again.
	/// </summary>
	private bool clampCamera=true;
	private Vector3 destination;
	private GameObject player;

	private Movement playerMovement;
	private GameObject LBorderObj, RBorderObj;

	void Awake() 
	{
		if(CharacterSwitcher.Instance != null)
		{
			// Removing the handler before adding it keeps at most one registration from this
			// instance.
			CharacterSwitcher.Instance.OnSwitchPlayer -= OnSwitchPlayer;
			CharacterSwitcher.Instance.OnSwitchPlayer += OnSwitchPlayer;
		}

		player = GameObject.FindGameObjectWithTag("Player");
		playerMovement = player.GetComponent<Movement>();
		speed = playerMovement.speed;

		LoadBorders();
	}

    // sets the destination
	void Update() {

		// Only x follows the player. The camera's own y and z are kept.
		destination = new Vector3 (player.transform.position.x, CachedTransform.position.y , CachedTransform.position.z);

		speed = playerMovement.speed;

		if (clampCamera) {
			// For example, with borders at -10 and 40 and the player at 55, destination.x becomes
			// 40.
			destination.x = Mathf.Clamp (destination.x, leftBorder, rightBorder);
		}

        // MoveTowards limits each step to speed*deltaTime without overshooting. At speed 5 and
        // deltaTime 0.02, the camera moves at most 0.1 units in a frame.
        CachedGameObject.transform.position = (Vector3.MoveTowards(CachedTransform.position, destination, speed*Time.deltaTime));
    }


	private void OnSwitchPlayer(GameObject newPlayer)
	{
		if (newPlayer != null) {
			player = newPlayer;
			playerMovement = newPlayer.GetComponent<Movement>();
			// The tween target uses the same clamping rule as Update, so the camera settles where
			// tracking would place it anyway.
			LeanTween.move(Camera.main.gameObject, new Vector3(
				clampCamera ? Mathf.Clamp(newPlayer.transform.position.x,leftBorder,rightBorder) : newPlayer.transform.position.x, 
				CachedTransform.position.y, CachedTransform.position.z), 1f).setEase(LeanTweenType.easeOutQuad);
		}
	}

	public void LoadBorders() {
		GameObject[] borders = GameObject.FindGameObjectsWithTag ("CameraBorder");
		if (borders.Length < 2) {
			clampCamera = false;
			CustomLogger.Log ("Warning: Lesser than 2 GameObjects are tagged with 'CameraBorder'. CameraTracker.cs will now always track the player.");
		} else {
			if(borders.Length>2)
				CustomLogger.Log ("Warning: More than 2 GameObjects are tagged with 'CameraBorder'. Only the first two will be taken.");
			// Ordering the first two borders by x keeps leftBorder at or below rightBorder,
			// whatever order FindGameObjectsWithTag returns them in.
			if (borders [0].transform.position.x < borders [1].transform.position.x) {
				leftBorder = borders [0].transform.position.x;
				rightBorder = borders [1].transform.position.x;
				LBorderObj = borders [0];		//get the gameobject
				RBorderObj = borders [1];
			} else {
				leftBorder = borders [1].transform.position.x;
				rightBorder = borders [0].transform.position.x;
				LBorderObj = borders [1];		//get the gameobject
				RBorderObj = borders [0];
			}
		}
	}

	public GameObject GetLeftBorder()
	{
		return LBorderObj;
	}

	public GameObject GetRightBorder()
	{
		return RBorderObj;
	}

	public void LoadPlayer()
	{
		player = GameObject.FindGameObjectWithTag ("Player");
		speed = player.GetComponent<Movement>().speed;
	}

	/// <summary>
	/// Update reassigns speed from playerMovement every frame, so a value set here lasts only until
	/// the next frame.
	/// </summary>
	public void SetSpeed(float newSpeed)
	{
		speed = newSpeed;
	}

	public float GetSpeed()
	{
		return speed;
	}

	void OnDestroy()
	{
		player = null;
	}

}
