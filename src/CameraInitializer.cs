/*
 * When the tk2d camera has no active resolution override, a new one is added that matches the
 * current screen size, fits by height and matches by resolution. If this camera is also the main
 * camera, the runtime filter is switched to bilinear as well. When an override is already active,
 * only its name is logged.
 */
using UnityEngine;

public class CameraInitializer : MonoBehaviour {

    public const float ASPECT_4_3   = 1.3333f;
    public const float ASPECT_3_2   = 1.5f;
    public const float ASPECT_16_10 = 1.6f;
    public const float ASPECT_16_9  = 1.7778f;

    private const float ASPECT_4_3_Simple   = 1.3f;
    private const float ASPECT_3_2_Simple   = 1.5f;
    private const float ASPECT_16_10_Simple = 1.6f;
    private const float ASPECT_16_9_Simple  = 1.8f;

	private tk2dCamera mainCam;

    void Awake () {
		mainCam = GetComponent<tk2dCamera> ();

		//if there isn't already an override (for example a global override provided by some type of Options script that govern this request)
		if (mainCam.CurrentResolutionOverride == null) {
			tk2dCameraResolutionOverride[] old = mainCam.resolutionOverride;
			// Arrays have a fixed length, so a copy one slot longer is built. The old overrides
			// keep their order and the new one takes the last slot.
			tk2dCameraResolutionOverride[] updatedList = new tk2dCameraResolutionOverride[old.Length+1];

			for(int i=0;i<old.Length;i++){
				updatedList[i] = old[i];
			}
			tk2dCameraResolutionOverride newSessionRes = new tk2dCameraResolutionOverride();
			newSessionRes.name = "CurrentSession";
			newSessionRes.width = Screen.width;
			newSessionRes.height = Screen.height;
			newSessionRes.autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
			newSessionRes.matchBy = tk2dCameraResolutionOverride.MatchByType.Resolution;

			updatedList[updatedList.Length-1] = newSessionRes;
			mainCam.resolutionOverride = updatedList;
			//override added successfully

			if( Camera.main == mainCam.camera){
				CustomLogger.Log("[CameraInitializer.cs] Info: New temporary override issued to the roster: " + newSessionRes.width + "x" + newSessionRes.height + " under the name 'CurrentSession'. Reinitializing filter mode...");
                RuntimeFilterChanger.SetFilterMode(FilterType.Bilinear);
			}else{
				CustomLogger.Log("[CameraInitializer.cs] Info: New temporary override issued to the roster: " + newSessionRes.width + "x" + newSessionRes.height + " under the name 'CurrentSession'.");
			}
		} else {
			CustomLogger.Log("[CameraInitializer.cs] Info: Override '" + GetComponent<tk2dCamera>().CurrentResolutionOverride.name + "' activated.");
		}
    }

    /// <summary>
    /// Scales by 10^decimalPlaces, rounds, then scales back. For example, 1.77778 with 2 places
    /// gives factor 100 and Round(177.778) = 178, so the result is 1.78.
    /// </summary>
    private float RoundFloatToXDecimalPlaces(float floatToRound, int decimalPlaces)
    {
        int factor = (int)Mathf.Pow(10f, decimalPlaces);

        Debug.Log( "FACTOR: " + factor);

        return (Mathf.Round (floatToRound * factor) / factor);
    }

}    // END OF CLASS
