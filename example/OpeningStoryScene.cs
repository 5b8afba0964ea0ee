/*
 * Builds the objects of the OpeningStory level each time the engine host loads it: a camera, the
 * pause menu, gesture input, a storyboard and the OpeningStory script, with three arrow buttons
 * wired to that script. Register makes one instance and hands its Build to the host.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>The opening story: a storyboard of seven pages, the arrows either side, Skip and the pause menu.</summary>
	public class OpeningStoryScene : StageScene
	{
		public OpeningStory story;
		public GameObject left, right, skip, storyboard;

		public static OpeningStoryScene Register()
		{
			var s = new OpeningStoryScene();
			EngineHost.RegisterScene("OpeningStory", s.Build);
			return s;
		}

		void Build()
		{
			var cam = new GameObject("Main Camera") { tag = "MainCamera" };
			cam.transform.position = new Vector3(0, 0, -10);
			camera = cam.AddComponent<Camera>();
			camera.orthographicSize = 384;
			cam.AddComponent<tk2dCamera>();
			// PauseMenu parents its objects to the camera and reads its position, so it must
			// follow the camera's assignment above.
			PauseMenu();
			new GameObject("FingerGestures").AddComponent<FingerGestures>();
			storyboard = new GameObject("Storyboard");
			// story must exist before the Arrow calls below, because each arrow's OSButtonHandler
			// is pointed at story.gameObject.
			story = new GameObject("OpeningStory").AddComponent<OpeningStory>();
			left = Arrow("LeftArrow", -450, 0);
			right = Arrow("RightArrow", 450, 0);
			skip = Arrow("Skip", 450, -300);
			// The scene hides the left arrow: the code does not at start.
			left.transform.localScale = Vector3.zero;
			left.GetComponent<BoxCollider2D>().enabled = false;
			story.leftArrow = left;
			story.rightArrow = right;
			story.skip = skip;
			story.storyboard = storyboard;
		}

		GameObject Arrow(string name, float x, float y)
		{
			var go = new GameObject(name);
			go.transform.position = new Vector3(x, y, 0);
			go.AddComponent<tk2dSprite>();
			go.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
			go.AddComponent<OSButtonHandler>().scriptHolder = story.gameObject;
			return go;
		}
	}
}
