/*
 * On mouse release, loads the next numbered scene, or MainMenu from Scene8; in MainMenu it does
 * nothing.
 */
using UnityEngine;

public class LoadNextScene : MonoBehaviour
{

	void OnMouseUp()
	{
		LoadScreenInitializer lsi = new LoadScreenInitializer();
																
		if(Application.loadedLevelName.Equals("Scene8"))
		{
			lsi.LoadLevel("MainMenu");
		}
		else if(!Application.loadedLevelName.Equals("MainMenu"))
		{
			string levelName = Application.loadedLevelName;
			// Only the last character is parsed, so Scene3 gives Scene4.
			lsi.LoadLevel("Scene" + (int.Parse(levelName[levelName.Length-1].ToString())+1) );
		}
	}
}
