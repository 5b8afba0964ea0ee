// Stand-in for 2D Toolkit (tk2d sprites, text meshes, camera). Not the plugin's code: written from
// the game's calls. A sprite keeps what it is given; there is no art, so every sprite name is a
// blank placeholder.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	tk2dSpriteDefinition current = new tk2dSpriteDefinition { name = "" };

	public tk2dSpriteDefinition CurrentSprite { get { return current; } }
	public void SetSprite(string spriteName) { current = new tk2dSpriteDefinition { name = spriteName }; }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public Texture[] textures = new Texture[0];
	public Texture2D[] textureInsts = new Texture2D[0];
}

public class tk2dCameraResolutionOverride
{
	public string name = "";
	public int width, height;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[0];

	/// <summary>The override made for the screen's resolution, if any.</summary>
	public tk2dCameraResolutionOverride CurrentResolutionOverride
	{
		get { return System.Array.Find(resolutionOverride, o => o.width == Screen.width && o.height == Screen.height); }
	}
}
