using UnityEngine;

namespace Scenes
{
	/// <summary>
	/// A stage with both characters (Chicky and Cream) whose scene script is InteractionBase, or a
	/// subclass the caller names: the loop every stage shares, without a stage's own story. It has
	/// the character buttons, the character switcher and the pause menu.
	/// </summary>
	public class TeamStage : StageScene
	{
		public GameObject chicky, cream;
		public InteractionBase interaction;

		public static TeamStage Register<T>(string levelName) where T : InteractionBase
		{
			var s = new TeamStage();
			EngineHost.RegisterScene(levelName, s.Build<T>);
			return s;
		}

		void Build<T>() where T : InteractionBase
		{
			Camera(-100, 0);
			string[] story = { "SS4_Story/8" };
			string[] clips = { "Idle/4//loop", "Walk/4//loop", "SitDown/3", "StandUp/3" };
			chicky = Character("Chicky", "Player", -100, -150, 75, story, clips);
			cream = Character("Cream", "InactivePlayer", 100, -150, 100, story, clips);
			WalkArea(-150);
			CharacterUI();
			PauseMenu();
			new GameObject("FrameCounter") { tag = "DeveloperMode" };
			interaction = Master<T>();
		}

		static GameObject UIButton(GameObject parent, string name, float x)
		{
			GameObject button = Art.Child(parent, name, new Vector3(x, 0, 0));
			button.AddComponent<tk2dSprite>();
			button.AddComponent<BoxCollider2D>().size = new Vector2(80, 80);
			button.AddComponent<UITransmitter>();
			return button;
		}
	}
}
