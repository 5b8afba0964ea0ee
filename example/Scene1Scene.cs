/*
 * Builds Scene1 with the StageScene helpers: a camera whose tracker is turned off, the egg
 * character with two hidden overlay children, seven floor buttons, the trigger-animation props and
 * three tappable hidden chickens. Last it creates the Scene1 master and hands it the crack
 * overlay. Register only registers Build, so the public fields are filled when the scene loads.
 */
using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene1, the hen house: the egg on the nest top (floor 1), the hay above it, the ground below
	/// (floor 2) with the hen, the door, two piles of hay and the exit; three hidden chickens.
	/// </summary>
	public class Scene1Scene : StageScene
	{
		public GameObject egg, topHay, bottomHay, pail;
		public HitButton knock, jump, hen, door, leftHay, rightHay, exit;
		public Scene1 scene;

		public static Scene1Scene Register()
		{
			var s = new Scene1Scene();
			EngineHost.RegisterScene("Scene1", s.Build);
			return s;
		}

		void Build()
		{
			Camera(0, 100);
			// The CameraTracker is disabled as soon as the camera exists, so the camera keeps the
			// position given to Camera.
			camera.GetComponent<CameraTracker>().enabled = false;
			egg = Character("Chicky", "Player", -100, 20, 50, new[] { "SS1_EggJumpDown/20", "SS1_FarmerTookMama/8", "SS1_DoorLock/6" },
				"Idle/2", "Walk/4", "JumpUpDown/5", "KnockHay/14", "JumpDown/5/2", "JumpDownOnFloor/5/2", "Check/4/1", "SearchHay/4/1", "CheckReverse/4/1");
			GameObject addOn = Art.Child(egg, "EggAddOn", Vector3.zero);
			Art.Animated(addOn, "EggCrack_Walk/4", "EggCrack_Idle/2");
			// The add-on starts hidden and goes to EggAddOnMovement. The crack also starts hidden
			// and goes to the master at the end of Build.
			addOn.renderer.enabled = false;
			egg.AddComponent<EggAddOnMovement>().eggAddOn = addOn;
			GameObject crack = Art.Child(egg, "EggCrack", Vector3.zero);
			Art.Animated(crack, "EggCrack_Check/4", "EggCrack_SearchHay/4", "EggCrack_CheckReverse/4");
			crack.renderer.enabled = false;
			WalkArea(-50);

			knock = Button("1F_EM", "FirstFloorButton", -160, 60);
			jump = Button("1F_DA", "FirstFloorButton", -40, 20);
			hen = Button("2F_EM1", "SecondFloorButton", 250, -150);
			leftHay = Button("2F_EM2", "SecondFloorButton", 100, -150, false);
			rightHay = Button("2F_EM3", "SecondFloorButton", 350, -150, false);
			door = Button("2F_EM4", "SecondFloorButton", -250, -150);
			exit = Button("Exit", "SecondFloorButton", -400, -150, false);

			var animations = new GameObject("Animations") { tag = "TriggerAnimation" };
			Art.Animated(Art.Child(animations, "TapGuide", Vector3.zero), "Guide/4//loop");
			Art.Animated(Art.Child(animations, "RightGuide", Vector3.zero), "Guide/4//loop");
			Art.Animated(Art.Child(animations, "MiddleHay", Vector3.zero), "S1_MiddleHay/5");
			topHay = Art.Child(animations, "TopHay", new Vector3(-160, 180, 0));
			Art.Animated(topHay, "S1_TopHayShake1/5", "S1_TopHayShake2/5", "S1_TopHayChicken/5/2");
			Art.Animated(Art.Child(animations, "TopHayDrop", Vector3.zero), "S1_TopHayDrop1/10", "S1_TopHayDrop2/10", "S1_BottomHay1/5", "S1_BottomHay2/5");
			Art.Animated(Art.Child(animations, "HatchingHen", Vector3.zero), "S1_HatchingHenAwake/6/3");
			Art.Animated(Art.Child(animations, "GroundHay1", Vector3.zero), "S1_HayPile/4");
			Art.Animated(Art.Child(animations, "GroundHay2", Vector3.zero), "S1_HayPile/4");
			bottomHay = new GameObject("BottomHay");
			// BottomHay and Pail carry no sprite, only a position at y 250 and the collider added
			// below.
			bottomHay.transform.position = new Vector3(200, 250, 0);
			pail = new GameObject("Pail");
			pail.transform.position = new Vector3(-300, 250, 0);
			foreach (GameObject chicken in new[] { topHay, bottomHay, pail })
			{
				// Each hidden chicken gets a 60x60 collider and ClickToAchieve.
				chicken.AddComponent<BoxCollider2D>().size = new Vector2(60, 60);
				chicken.AddComponent<ClickToAchieve>();
			}
			// Only the top-hay chicken starts untappable, because its collider is turned off.
			topHay.GetComponent<BoxCollider2D>().enabled = false;

			// HayCover sits at z -1, in front of the z 0 props.
			new GameObject("HayCover") { tag = "ToBeChanged" }.transform.position = new Vector3(-100, 0, -1);
			new GameObject("GrayShader") { tag = "ToBeChanged" }.AddComponent<tk2dSprite>();
			new GameObject("Persistent") { tag = "Persistent" }.AddComponent<PersistentScript>();

			// Called after every object above exists. eggCrack on the result is then set to the
			// crack child.
			scene = Master<Scene1>();
			scene.eggCrack = crack;
		}
	}
}
