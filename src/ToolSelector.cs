/*
 * Each toolbox tool in Scene8 listens on one static OnToolSelect event. A click raises it with the
 * clicked tool, and every listener then shows its glow sprite if it is the chosen one or its plain
 * sprite otherwise. The chosen tool also sets the scene's tool type and changes the shared icon's
 * sprite. An object named OK closes the toolbox instead of raising the event.
 */
using UnityEngine;

public class ToolSelector : MonoBehaviour
{
	public int toolType;
	public GameObject icon;

	public delegate void OnToolSelectEvent(GameObject tool);
	public static event OnToolSelectEvent OnToolSelect;

	private tk2dSprite sprite;
	private tk2dSprite iconSprite;

	private string spriteName;
	/// <summary>
	/// Glow name is the start-time sprite name plus this suffix; a sprite named Saw shows Saw_Glow
	/// when selected.
	/// </summary>
	private const string extension = "_Glow";
	private const string iconPrefix = "ToolIcon_";
	
	private Scene8 scene;
	
	private void Start()
	{
		sprite = GetComponent<tk2dSprite>();
		iconSprite = icon.GetComponent<tk2dSprite>();
		
		// Read once in Start, so SelectTool always switches between this base name and its glow
		// variant.
		spriteName = sprite.CurrentSprite.name;
		
		scene = GameObject.FindGameObjectWithTag("StageMaster").GetComponent<InteractionBase>() as Scene8;
		
		// The event is static and outlives instances, so the handler is removed here before adding
		// and again in OnDestroy.
		OnToolSelect -= SelectTool;
		OnToolSelect += SelectTool;
	}
	
	private void SelectTool(GameObject tool)
	{
		if (tool == gameObject)
		{
			AudioController.Play("S8_SelectTool");

			sprite.SetSprite(spriteName + extension);
			
			scene.SetToolAs(toolType);

			// The icon name uses the GameObject's name, not the sprite name: ToolIcon_ plus the
			// object's name.
			iconSprite.SetSprite(iconPrefix + gameObject.name);
		}
		else
		{
			sprite.SetSprite(spriteName);
		}
	}

	private void OnMouseUp()
	{
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.zero);
		if (hit.collider != null && hit.transform == transform)
		{
			// The object named OK closes the toolbox and never raises the event.
			if (name.Equals("OK"))
			{
				scene.CloseToolbox();
			}
			else
			{
				OnToolSelect(gameObject);
			}
		}
	}

	private void OnDestroy()
	{
		icon = null;
		scene = null;
		
		sprite = null;
		iconSprite = null;

		OnToolSelect -= SelectTool;
	}
}
