using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This version of the camera switcher uses the tag "PuzzleContainer" to identify the primary Game Object that holds the puzzle.
/// </summary>
public class PuzzleCameraChanger : MonoBehaviour {

    public GameObject mainCamera;
    public GameObject puzzleMain;
    private List<Transform> cameraHolder;
    //this object must deactivate the camera, move it to the new puzzle's position, and then activate the AudioListener

    void Start()
    {
        // Overwrites any camera set in the Inspector.
        mainCamera = Camera.main.gameObject;

        cameraHolder = new List<Transform>();

        // Records every direct child, so the children can be put back under the camera after
        // DetachChildren.
        foreach( Transform t in mainCamera.transform)
        {
            if( t.IsChildOf(mainCamera.transform))
            {
                cameraHolder.Add(t);
            }
        }
    }

    public void SetCameraToPuzzleCamera() {

        if( puzzleMain == null)
        {
            puzzleMain = GameObject.FindGameObjectWithTag("PuzzleContainer");
        }

        // The puzzle is moved 20 units below the camera and keeps its own z; a camera at (5, 0)
        // puts it at (5, -20).
        puzzleMain.transform.position = new Vector3(
                mainCamera.transform.position.x,
                mainCamera.transform.position.y - 20f,
                puzzleMain.transform.position.z);
        Camera puzzleCam = puzzleMain.GetComponentInChildren<Camera>();
		puzzleCam.enabled = true;
        // Camera.main returns an enabled camera tagged MainCamera, so once the scene camera is
        // deactivated it resolves to the puzzle camera.
        puzzleCam.tag = "MainCamera";
        // The camera's children are detached before it is deactivated, because deactivating a
        // parent also deactivates its children.
        puzzleMain.GetComponentInChildren<AudioListener>().enabled = true;

        // detach all child gameobjects from the camera prior to disabling this one. This is similar to an old hack that we had.
        mainCamera.transform.DetachChildren();
        //-- this is to replace an old hack that is causing problems

        mainCamera.gameObject.SetActive(false);
		
	}

	//this method is for DayDreamers because puzzles there are more different than "PuzzleContainer" tagged game objects
    public void SetCameraToPuzzleCamera(GameObject useThisAsPuzzleMain)
    {
        if (useThisAsPuzzleMain == null)
        {
            CustomLogger.Log( "[PuzzleCameraChanger.cs] Error: SetCameraToPuzzleCamera( GameObject ) is null.");
        }
        else
        {
            puzzleMain = useThisAsPuzzleMain;

            puzzleMain.transform.position = new Vector3(
                mainCamera.transform.position.x,
                mainCamera.transform.position.y - 20f,
                puzzleMain.transform.position.z);
            Camera puzzleCam = puzzleMain.GetComponentInChildren<Camera>();
            puzzleCam.enabled = true;
            puzzleCam.tag = "MainCamera";
            puzzleMain.GetComponentInChildren<AudioListener>().enabled = true;

            // detach all child gameobjects from the camera prior to disabling this one. This is similar to an old hack that we had.
            mainCamera.transform.DetachChildren();
            //-- this is to replace an old hack that is causing problems

            mainCamera.gameObject.SetActive(false);
            // puzzleMain is cleared here, so the return must pass the same object to
            // SetCameraToSceneCamera(GameObject).
            puzzleMain = null;
        }
    }

	public void SetCameraToSceneCamera () {

		// Relies on puzzleMain being set by the parameterless SetCameraToPuzzleCamera.
		Camera puzzleCam = puzzleMain.GetComponentInChildren<Camera>();
		puzzleCam.enabled = false;
        puzzleCam.tag = "Untagged";
        puzzleMain.GetComponentInChildren<AudioListener>().enabled = false;
		
		mainCamera.gameObject.SetActive (true);

        // Reattaches only the children recorded in Start; destroyed ones compare equal to null and
        // are skipped.
        foreach (Transform t in cameraHolder)
        {
            if (t != null)
            {
                t.parent = mainCamera.transform;
            }
        }

	}

    public void SetCameraToSceneCamera(GameObject useThisAsPuzzleMain)
    {
        if (useThisAsPuzzleMain == null)
        {
            CustomLogger.Log( "[PuzzleCameraChanger.cs] Error: SetCameraToSceneCamera( GameObject ) is null.");
        }
        else
        {            
            Camera puzzleCam = useThisAsPuzzleMain.GetComponentInChildren<Camera>();
            puzzleCam.enabled = false;
            puzzleCam.tag = "Untagged";
            useThisAsPuzzleMain.GetComponentInChildren<AudioListener>().enabled = false;

            mainCamera.gameObject.SetActive(true);

            foreach (Transform t in cameraHolder)
            {
                if (t != null)
                {
                    t.parent = mainCamera.transform;
                }
            }
        }
    }
}
