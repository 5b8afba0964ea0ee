using UnityEngine;

public class ChapterSelection : MonoBehaviour {
	
	public GameObject bridge;
	public int chapterNumber;
	public int sceneNumber;
	public bool chapterUnlocked;
	
	void Awake(){
		RefreshChapterLock();
	}

	public int GetSceneNumber(){
		return sceneNumber;
	}
	
	public bool IsAccessible(){
		return chapterUnlocked;
	}
	
	public void RefreshChapterLock(){
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		
		// Chapters are locked unless PlayerPrefs holds "Unlocked" under "Chapter" plus the number.
		if(PlayerPrefs.GetString("Chapter" + chapterNumber, "Locked").Equals("Unlocked")){
			sprite.SetSprite("Menu_Photo_Chapter_" + chapterNumber);
			chapterUnlocked = true;
		}
		else{
			// A sprite whose name contains "1" is never marked locked, and chapterUnlocked keeps
			// its inspector value; a sprite already locked stays as it is.
			if(!sprite.CurrentSprite.name.Contains("1") && !sprite.CurrentSprite.name.EndsWith("_Locked")){
				sprite.SetSprite(sprite.CurrentSprite.name + "_Locked");
				chapterUnlocked = false;
			}
		}
	}
}
