/*
 * Builds Scene3 and registers its two puzzles beside it. Register adds the scene builder and a
 * TemporaryTransitionHelper prefab that is one empty object, and it stores the Puzzle1 and Puzzle3
 * registrations in static fields. Build lays out the camera and pause menu, Chicky with its
 * coloured add-on clips, a hidden Cream, four buttons, the hen and other trigger animations, the
 * light switch and the ToBeChanged props. Last it creates the Scene3 master and hands it the
 * shells near the hen, the hen's eggs and the hatch cutscene.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene3, the hen house again: the egg enters on the left, finds its sister's egg missing, frees
	/// it (Puzzle1), hears its story, asks the hen to hatch it, makes it up (Puzzle3) until the hen
	/// accepts, and Cream hatches. The hay and the light switch show what Scene1 left.
	/// </summary>
	public class Scene3Scene : StageScene
	{
		public GameObject chicky, cream, hen, guide;
		public HitButton henButton, makeup, blockedEgg, exit;
		public Scene3 scene;
		/// <summary>The two puzzles loaded beside the scene.</summary>
		public static Puzzle1Scene MakeWay;
		/// <summary>
		/// Both statics are replaced each time Register runs, so they hold the latest puzzle
		/// registrations.
		/// </summary>
		public static Puzzle3Scene Makeup;

		public static Scene3Scene Register()
		{
			var s = new Scene3Scene();
			EngineHost.RegisterScene("Scene3", s.Build);
			// Scene4Scene and Scene5Scene register the same path with the same empty object.
			EngineHost.RegisterResource("Prefabs/TemporaryTransitionHelper", EngineHost.MakePrefab(() => new GameObject("TemporaryTransitionHelper")));
			MakeWay = Puzzle1Scene.Register();
			Makeup = Puzzle3Scene.Register();
			return s;
		}

		/// <summary>
		/// Every prop made here carries the ToBeChanged tag. With clips it is animated; with none
		/// it gets only a plain sprite.
		/// </summary>
		static GameObject Changeable(string name, params string[] clips)
		{
			var go = new GameObject(name) { tag = "ToBeChanged" };
			if (clips.Length > 0) Art.Animated(go, clips); else go.AddComponent<tk2dSprite>();
			return go;
		}

		void Build()
		{
			Camera(-400, 0, -600, 600);
			PauseMenu();
			chicky = Character("Chicky", "Player", -450, -150, 50, new[] { "SS2_KidnapStory/8" },
				"Idle/4//loop", "Walk/4//loop", "PushEgg/4//loop", "PushEggStop/2", "EnterHouse/5", "LookUp/3", "LookDown/3",
				"FoundEggTellStoryAll/300///100", "RequestHatch/4", "RequestHatchJump/4", "RequestHatchReverse/4",
				"RequestHatchGetIn/4", "Shock/4");
			GameObject addOn = Art.Child(chicky, "EggAddOn", Vector3.zero);
			Art.Animated(addOn, "EggAddOnBlack_Walk/4", "EggAddOnBlack_Stop/2", "EggAddOnBlack_RequestHatch/4", "EggAddOnBlack_Jump/4",
				"EggAddOnBlue_RequestHatch/4", "EggAddOnBlue_Jump/4", "EggAddOnPink_RequestHatch/4", "EggAddOnPink_Jump/4");
			chicky.AddComponent<EggAddOnMovement>().eggAddOn = addOn;
			cream = Character("Cream", "InactivePlayer", -100, -150, 100, new[] { "SS3_Story/8" }, "Idle/4//loop", "Walk/4//loop", "FallDown/30/28");
			// Cream starts invisible, and her LookAtActiveChar starts switched off.
			cream.renderer.enabled = false;
			cream.AddComponent<LookAtActiveChar>().enabled = false;
			WalkArea(-150);

			henButton = Button("1F_EM1", "FirstFloorButton", 100, -150);
			makeup = Button("1F_EM2", "FirstFloorButton", 200, -100, false);
			blockedEgg = Button("1F_EM3", "FirstFloorButton", -200, -150);
			exit = Button("Exit", "FirstFloorButton", 450, -150, false);

			var animations = new GameObject("Animations") { tag = "TriggerAnimation" };
			hen = Art.Child(animations, "HatchingHen", new Vector3(100, 0, 0));
			Art.Animated(hen, "S1_HatchingHenAwake/6", "S3_HatchingHenAll/150///50", "S3_HatchingHenAccept/60///50", "S3_HatchingHenUpsideDown/4");
			guide = Art.Child(animations, "EggMissingGuide", Vector3.zero);
			Art.Animated(guide, "Guide/6/2");
			// Three plain sprites under Animations, named like the hay objects Scene1 builds.
			foreach (string prop in new[] { "GroundHay2", "TopHayDrop", "TopHay" })
				Art.Child(animations, prop, Vector3.zero).AddComponent<tk2dSprite>();
			GameObject lightSwitch = Art.Child(animations, "Switch", new Vector3(-500, 100, 0));
			lightSwitch.AddComponent<tk2dSprite>().SetSprite("Switch_Off");
			// The switch can be tapped through its 40x40 collider and Clickable, and it starts on
			// the Switch_Off sprite.
			lightSwitch.AddComponent<BoxCollider2D>().size = new Vector2(40, 40);
			lightSwitch.AddComponent<Clickable>();

			Changeable("GrayShader");
			Changeable("SleepingEgg");
			GameObject broken = Changeable("BrokenEggShells");
			// BrokenEggShells is tagged and hidden, but it is not the object given to the master.
			broken.renderer.enabled = false;
			GameObject henEggs = Changeable("HatchingHenEggs", "S3_HatchingHenEggsJump/4");
			foreach (string emoticon in new[] { "Emoticon1", "Emoticon2", "Emoticon3" })
			{
				GameObject holder = Changeable(emoticon);
				// Each bubble starts scaled to zero, so none shows until something scales it up.
				Art.Animated(Art.Child(holder, "Bubble", Vector3.zero), "E_Question/4", "E_RequestHatch/4", "E_No/4").transform.localScale = Vector3.zero;
			}
			// This untagged, hidden sprite is the one stored as the master's brokenEggShells.
			GameObject shells = new GameObject("BrokenShellsNearHen");
			shells.AddComponent<tk2dSprite>();
			shells.renderer.enabled = false;
			GameObject movie = new GameObject("CreamHatchCutscene");

			scene = Master<Scene3>();
			// PuzzleCameraChanger is added to the master object after Master creates it.
			stageMaster.AddComponent<PuzzleCameraChanger>();
			scene.brokenEggShells = shells;
			scene.hatchingHenEggs = henEggs;
			// The cutscene object goes through Art.Movie, and the result is what the master
			// stores.
			scene.creamHatchCutscene = Art.Movie(movie, 320, GAFWrapMode.Once, 320);
		}
	}
}
