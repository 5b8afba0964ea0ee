/*
 * Builds the sky scene when EngineHost runs the Build registered under "Scene6". The eagle is an
 * empty parent object. Its head, wings, claws, feathers and Cream substitute are children, and
 * Chicky is parented under it too. Pichin, the clouds, the gray shader and the fall cutscene stand
 * apart from it, and most pieces start hidden or disabled. Build then creates the Scene6 master
 * and hands it the objects and buttons, so Scene6 works only on references filled in here.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene6, in the sky: Chicky asleep on the flying eagle with Cream in its other claw, Pichin
	/// passing by, the three tail feathers, the clouds and the fall cutscene that leads to Scene7.
	/// </summary>
	public class Scene6Scene : StageScene
	{
		public GameObject chicky, eagle, head, pichin, creamSub;
		public HitButton wakeUp, pullFeather, tickle;
		public Scene6 scene;

		/// <summary>
		/// Only registers Build under "Scene6". Nothing exists until the host loads that scene, and
		/// the returned instance's fields stay null until then.
		/// </summary>
		public static Scene6Scene Register()
		{
			var s = new Scene6Scene();
			EngineHost.RegisterScene("Scene6", s.Build);
			return s;
		}

		/// <summary>
		/// Makes a child of parent at (x, y, 0) and gives it the listed clips through Art.Animated,
		/// so the part moves with its parent's transform.
		/// </summary>
		static GameObject Part(GameObject parent, string name, float x, float y, params string[] clips)
		{
			GameObject go = Art.Child(parent, name, new Vector3(x, y, 0));
			Art.Animated(go, clips);
			return go;
		}

		void Build()
		{
			Camera(0, 0);
			PauseMenu();
			eagle = new GameObject("Eagle");
			head = Part(eagle, "EagleHead", 150, 60, "S6_EagleHeadFly/6//loop", "S6_EagleHeadPain/4", "S6_EagleHeadTickle/6/2");
			GameObject leftWing = Part(eagle, "EagleLeftWing", -60, 60, "S6_EagleLeftWingFly/8/2:1,6:2/loop", "S6_EagleLeftWingTickle/4");
			GameObject rightWing = Part(eagle, "EagleRightWing", 60, 60, "S6_EagleRightWingFly/8/2/loop", "S6_EagleRightWingTickle/4");
			GameObject leftClaw = Part(eagle, "EagleLeftClaw", -40, -60, "S6_EagleLeftClawTickle/5/2");
			GameObject rightClaw = Part(eagle, "EagleRightClaw", 40, -60, "S6_EagleRightClawTickle/5");
			rightClaw.renderer.enabled = false;
			chicky = Character("Chicky", "Player", 0, 40, 100, new string[0], "OnEagleSleep/4//loop", "Idle/4//loop",
				"OnEagleWakeUp/6/2", "OnEagleIdle/4//loop", "OnEaglePullTail/6/2", "OnEagleTickleNoFeather/5",
				"OnEagleTickleWithFeather/6", "OnEagleTickleSuccess/10/1,3:1,5:2,7:3", "OnEagleFailToTickle/5");
			// As a child of the eagle, Chicky follows every move and turn that the eagle's
			// transform makes.
			chicky.transform.parent = eagle.transform;
			creamSub = Part(eagle, "CreamSubA", -40, -90);
			creamSub.renderer.enabled = false;
			pichin = Part(new GameObject("Sky"), "Pichin", 400, 200);
			pichin.renderer.enabled = false;
			pichin.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
			pichin.GetComponent<BoxCollider2D>().enabled = false;
			pichin.AddComponent<ClickToAchieve>();
			// The arrays have four slots so the loops can index by feather number 1 to 3, matching
			// the object names. Slot 0 stays null and is never handed on.
			var feathers = new GameObject[4];
			var subs = new GameObject[4];
			var butter = new GameObject[4];
			for (int n = 1; n <= 3; n++)
			{
				string f = "S6_Feather0" + n;
				// Feathers step left: n = 1 gives x -160, 2 gives -170 and 3 gives -180, with each
				// substitute at the same spot. Only feather 1's tickle clip gets the "/2" suffix.
				feathers[n] = Part(eagle, "Feather" + n, -150 - 10 * n, 40, f + "Default/1", f + "Pull/4", f + "Tickle/6" + (n == 1 ? "/2" : ""));
				feathers[n].renderer.enabled = false;
				subs[n] = Part(eagle, "FeatherSub" + n, -150 - 10 * n, 40);
				subs[n].SetActive(false);
				butter[n] = Part(eagle, "ButterFeather" + n, 10 * n, 20, "S6_ButterFeatherDrop/4");
				butter[n].renderer.enabled = false;
			}
			var clouds = new GameObject[4];
			for (int n = 1; n <= 3; n++) clouds[n] = Part(new GameObject("Clouds" + n), "CloudLayer" + n, 0, -300);
			var shade = new GameObject("GrayShader") { tag = "ToBeChanged" };
			shade.AddComponent<tk2dSprite>();
			GameObject fall = new GameObject("FallCutscene");
			fall.transform.position = new Vector3(2000, 0, 0);

			// The three buttons share one row at y 120: pull feather at x -160 over the feathers,
			// wake up at 0 over Chicky, and tickle at 150 by the head.
			wakeUp = Button("1F_WakeUp", "FirstFloorButton", 0, 120, false);
			pullFeather = Button("1F_PullFeather", "FirstFloorButton", -160, 120, false);
			tickle = Button("1F_Tickle", "FirstFloorButton", 150, 120, false);

			scene = Master<Scene6>();
			scene.curveX = scene.curveY = 1;
			scene.curveDuration = scene.rotationDuration = 1;
			scene.maxRotate = 90;
			scene.creamSubA = creamSub;
			scene.eagle = eagle;
			scene.eagleHead = head;
			scene.eagleLeftWing = leftWing;
			scene.eagleRightWing = rightWing;
			scene.eagleLeftClaw = leftClaw;
			scene.eagleRightClaw = rightClaw;
			scene.pichin = pichin;
			// Scene6 receives what Art.Movie returns for the object placed at x 2000, not the
			// object itself.
			scene.fallCutscene = Art.Movie(fall, 100, GAFWrapMode.Once, 150);
			scene.feather1 = feathers[1];
			scene.feather2 = feathers[2];
			scene.feather3 = feathers[3];
			scene.featherSub1 = subs[1];
			scene.featherSub2 = subs[2];
			scene.featherSub3 = subs[3];
			scene.butterFeather1 = butter[1];
			scene.butterFeather2 = butter[2];
			scene.butterFeather3 = butter[3];
			scene.cloudLayer1 = clouds[1];
			scene.cloudLayer2 = clouds[2];
			scene.cloudLayer3 = clouds[3];
			scene.wakeUpButton = wakeUp.gameObject;
			scene.pullFeatherButton = pullFeather.gameObject;
			scene.tickleButton = tickle.gameObject;
		}
	}
}
