using System.Collections;
using UnityEngine;

// Useful MonoBehaviour to open Downloader activity when the application is initted.
public class AndroidOBBDownloader : MonoBehaviour {
    public bool downloadAtStart;

    //the first one to run
    private IEnumerator Start()
    {
        // Other platforms and debug builds skip straight to loading MainMenu.
        if (Application.platform == RuntimePlatform.Android && !Debug.isDebugBuild && downloadAtStart)  //if it's real Android and with .obb
        {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            string mainPath = null;

            if (expPath == null)	//no obb file: error
            {
                AndroidMessage.Create("Error", "APK expansion path not found!");
            }
            else
            {						//we have an obb file
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                if (mainPath == null)	//we don't have the downloaded obb file but we have the expansion because we haven't downloaded it yet
                {						//then we can activate Google Play's downloader. It will be removed after this step
                    GooglePlayDownloader.FetchOBB();

                    // Polls every 0.5 s with no time limit, so MainMenu loads only after the main
                    // OBB path appears.
                    while (true)		//wait until the downloading is complete
                    {
                        yield return new WaitForSeconds(0.5f);
                        mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

                        if (mainPath != null)
                        {
                            break;
                        }
                    }

                    var uri = "file://" + mainPath;

                    // The loaded data is not used here; yielding on the request only holds back
                    // the menu load until it finishes.
                    WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
                    yield return www;
                    www.Dispose();
                }
            }
        }

        // Reached on every path, including the missing expansion path error.
        Application.LoadLevel("MainMenu");
    }
}
