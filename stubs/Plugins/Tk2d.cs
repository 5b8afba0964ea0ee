// Stand-in for 2D Toolkit (tk2d sprites). Not the plugin's code: written from the game's calls.
// A sprite keeps what it is given; there is no art, so every sprite is a blank placeholder.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
}

public class tk2dSprite : tk2dBaseSprite
{
}
