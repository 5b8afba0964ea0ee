/*
 * Carries the chapter of the scene it was created in across a level load. When
 * PanToChapterSelection is called, it shows that chapter and then destroys itself.
 */
using UnityEngine;

public class ChapterTransitionAtMenu : MonoBehaviour {

    private int currentScene;
    private int currentChapter = 1;

    private void Awake()
    {
        currentScene = FindObjectOfType<MasterScript>().GetCurrentScene();
        // Each chapter constant marks where that chapter starts. For example, a scene at or above
        // CHAPTER_THREE but below CHAPTER_FOUR gives chapter 3.
        if (currentScene < Settings.CHAPTER_TWO) currentChapter = 1;
        else if (currentScene < Settings.CHAPTER_THREE) currentChapter = 2;
        else if (currentScene < Settings.CHAPTER_FOUR) currentChapter = 3;
        else if (currentScene < Settings.CHAPTER_FIVE) currentChapter = 4;
        else currentChapter = 5;

        DontDestroyOnLoad(this.gameObject);
    }

    public void PanToChapterSelection()
    {
        NavigationBridge nav = FindObjectOfType<NavigationBridge>();
        nav.ViewChapters(false);
        nav.ViewChapter(currentChapter);
        LeanTween.delayedCall(1.5f, () =>
        {
            nav.ViewChapterRight();

            nav.RequestDisplayChapterAchievement();
            nav.RequestCheckSelectionArrowVisibility();
        });

        Destroy(this.gameObject);
    }
}
