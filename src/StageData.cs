using UnityEngine;

/// <summary>
/// Layout data of the stages: where a character stands on each floor, and how far left and right it
/// may walk there. Scenes are numbered 1 to 8 and floors 1 to 3; only Scene1 has a second floor (the
/// nest top, then the hen house ground), the other stages walk on one ground.
/// </summary>
public class StageData {

	private const float GROUND_Y = -150f;
	private const float NEST_TOP_Y = 20f;

	// Walk limits {left, right} per scene; every walk target and placement of the scene lies inside.
	private static readonly float[][] FLOOR_CLAMPS = {
		new float[] { -450f, 450f },	// Scene1: hen house
		new float[] { -450f, 450f },	// Scene2: yard
		new float[] { -600f, 600f },	// Scene3: hen house, sister's egg
		new float[] { -450f, 450f },	// Scene4: outside the house
		new float[] { -450f, 600f },	// Scene5
		new float[] { -600f, 600f },	// Scene6
		new float[] { -450f, 700f },	// Scene7
		new float[] { -120f, 1665f }	// Scene8: Cream's default clamps
	};

	/// <summary>
	/// The y at which a character stands on a floor of a scene. Every character stands on the same
	/// ground; Scene1's first floor is the nest top above it.
	/// </summary>
	public float GetYAxisForFloorLevel(string characterName, int scene, int floorLevel) {
		if (scene == 1 && floorLevel == 1) {
			return NEST_TOP_Y;
		}
		return GROUND_Y;
	}

	/// <summary>
	/// The walk limits {left, right} of a floor.
	/// </summary>
	public float[] GetFloorClamps(int scene, int floorLevel) {
		return FLOOR_CLAMPS[scene - 1];
	}
}
