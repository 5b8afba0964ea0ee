/*
 * Pins this object to a corner, or the centre, of the orthographic main camera's view, plus an
 * offset given as a percentage of the view size. Start adjusts the offsets and anchors once.
 * Update re-anchors every frame when anchorOnUpdate is set, and Realign lets other code re-anchor
 * on demand. A set cap flag leaves that axis at its current position.
 */
using UnityEngine;

public class UIAligner : MonoBehaviour {
	public Align align;
	public OffsetType offsetType;
	public bool anchorOnUpdate;

	/// <summary>
	/// The offsets are percentages of the visible width or height; the Range attribute only bounds
	/// the Inspector slider.
	/// </summary>
	[Range(-100f,100f)]
	public float offsetX;
	[Range(-100f,100f)]
	public float offsetY;
	
	public bool capAtXAxis;
	public float xAxisCap;
	
	public bool capAtYAxis;
	public float yAxisCap;
	
	// Use this for initialization
	private void Start () 
	{
		if(offsetX < -100f)
		{
			offsetX = 0f;
		}
		else if(offsetX > 100f)
		{
			offsetX = 100f;
		}
		
		if(offsetY < -100f)
		{
			offsetY = 0f;
		}
		else if(offsetY > 100f)
		{
			offsetY = 100f;
		}

		Anchor();
	}

	private void Update()
	{
		if(anchorOnUpdate)
		{
			Anchor();
		}
	}

	public void Realign()
	{
		Anchor();
	}

	private void Anchor()
	{
		// Anchoring is skipped with a log message when there is no main camera or it is not
		// orthographic.
		if(Camera.main == null)
		{
			CustomLogger.Log("[UIAligner.cs] Error: MainCamera not found. Anchoring for " + gameObject.name + " failed.");
			return;
		}
		
		if(!Camera.main.isOrthoGraphic)
		{
			CustomLogger.Log("[UIAligner.cs] Error: MainCamera is not set to orthographic. Anchoring for " + gameObject.name + " failed.");
			return;
		}
		
		var cameraPos = Camera.main.transform.position;
		
		float xPos = transform.position.x;
		float yPos = transform.position.y;
		
		float offsetXResult = 0f;
		float offsetYResult = 0f;

		// The world half-height is fixed at 384 units whatever the camera's size. orthoAspectRatio
		// converts pixels to world units: on a 1024x768 screen it is 384/384 = 1, giving
		// orthoWidth 512, orthoHeight 384 and bounds of 1024 by 768.
		float orthoSize = 384f;
		float orthoAspectRatio = orthoSize / (Screen.height / 2f);
		float orthoWidth = (Screen.width/2f) * orthoAspectRatio;
		float orthoHeight = (Screen.height/2f) * orthoAspectRatio;
		
		float boundsX = Screen.width * orthoAspectRatio;
		float boundsY = Screen.height * orthoAspectRatio;
		
		if(!capAtXAxis)
		{
			// Left alignments add the offset and right ones subtract it, so a positive value moves
			// inward, and Middle halves it. With boundsX 1024 and offsetX 10, TopLeft lands 102.4
			// units right of the left edge.
			switch(align)
			{
			case Align.TopLeft:
				xPos = cameraPos.x - orthoWidth;
				offsetXResult = ((offsetX/100f)*boundsX);
				break;
			case Align.TopRight:
				xPos = cameraPos.x + orthoWidth;
				offsetXResult = -((offsetX/100f)*boundsX);
				break;
			case Align.Middle:
				xPos = cameraPos.x;
				offsetXResult = ((offsetX/2f)/100f)*boundsX;
				break;
			case Align.BottomLeft:
				xPos = cameraPos.x - orthoWidth;
				offsetXResult = ((offsetX/100f)*boundsX);
				break;
			case Align.BottomRight:
				xPos = cameraPos.x + orthoWidth;
				offsetXResult = -((offsetX/100f)*boundsX);
				break;
			}
		}
		
		// Top alignments subtract the offset, so a positive value moves down from the top edge,
		// and bottom alignments add it.
		if(!capAtYAxis)
		{
			switch(align)
			{
			case Align.TopLeft:
				yPos = cameraPos.y + orthoHeight;
				offsetYResult = -((offsetY/100f)*boundsY);
				break;
			case Align.TopRight:
				yPos = cameraPos.y + orthoHeight;
				offsetYResult = -((offsetY/100f)*boundsY);
				break;
			case Align.Middle:
				yPos = cameraPos.y;
				offsetYResult = ((offsetY/2f)/100f)*boundsY;
				break;
			case Align.BottomLeft:
				yPos = cameraPos.y - orthoHeight;
				offsetYResult = ((offsetY/100f)*boundsY);
				break;
			case Align.BottomRight:
				yPos = cameraPos.y - orthoHeight;
				offsetYResult = ((offsetY/100f)*boundsY);
				break;
			}
		}
		
		// z is kept so that the object's depth is unchanged.
		transform.position = new Vector3(xPos + offsetXResult, yPos + offsetYResult, transform.position.z);
	}
}
