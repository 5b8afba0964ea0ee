using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// Scene2, the yard: the egg rolls out of the house, Chicky hatches (a GAF cutscene), then the
	/// fence post (optional), the puddle (Exit) and the way on to Scene3 (1F_EM1), each shown when
	/// Chicky is near it.
	/// </summary>
	public class Scene2Scene : StageScene
	{
		public GameObject chicky, egg, cutscene;
		public HitButton fence, puddle, onward;

		public static Scene2Scene Register()
		{
			var s = new Scene2Scene();
			EngineHost.RegisterScene("Scene2", s.Build);
			return s;
		}

		static HitButton Near(HitButton button, float range)
		{
			button.leftRange = button.rightRange = range;
			return button;
		}

		void Build()
		{
			Camera(0, 0);
			chicky = Character("Chicky", "Player", 0, -150, 75, new[] { "SS2_ThinkOfSister/8" },
				"Idle/4//loop", "Walk/4//loop", "FallDown/5", "TryWater/6", "TurnLeft/3", "HitFencePost/6/2",
				"LookUpWithDelay/6/2", "LookUpBlink/3", "LookDownWithDelay/4");
			chicky.renderer.enabled = false;
			egg = Character("ChickySub", "Untagged", 0, -150, 0, new[] { "SS2_MamaLockedUp/8" }, "RollOutFromHouse/6/3", "Angry/4");
			Art.AddClips(egg.transform.Find("EmoticonBubble/Emoticon").gameObject, "E_Shock/5");
			WalkArea(-150);

			fence = Near(Button("1F_EM2", "FirstFloorButton", 300, -80), 150);
			puddle = Near(Button("Exit", "FirstFloorButton", 420, -150), 150);
			onward = Near(Button("1F_EM1", "FirstFloorButton", 440, -60, false), 150);

			var animations = new GameObject("Animations") { tag = "TriggerAnimation" };
			Art.Animated(Art.Child(animations, "FencePost", Vector3.zero), "S2_FencePostShake/4");
			new GameObject("HouseWoodCover") { tag = "ToBeChanged" };
			var shells = new GameObject("CrackedEggShells") { tag = "ToBeChanged" };
			shells.AddComponent<tk2dSprite>();
			shells.renderer.enabled = false;
			new GameObject("GrayShader") { tag = "ToBeChanged" }.AddComponent<tk2dSprite>();
			cutscene = new GameObject("ChickyHatchCutscene");
			GAFMovieClip movie = Art.Movie(cutscene, 320, GAFWrapMode.Once, 320);

			var scene = Master<Scene2>();
			scene.chickySub = egg;
			scene.chickyHatchCutscene = movie;
		}
	}
}
