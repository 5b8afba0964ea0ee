using UnityEngine;
using System.Collections.Generic;

//Copies Animation Collection BMP references from Cream to someother animation controller.
//Should get only those collections that refers to Cream or in Cream relation


public class AnimationCollectionCopier : MonoBehaviour 
{
	public tk2dSpriteAnimation source;
	public tk2dSpriteAnimation destination;

	/// <summary>
	/// Never cleared, so clips from an earlier call stay in later results.
	/// </summary>
	List<tk2dSpriteAnimationClip> clipList;

	// Use this for initialization
	void Start () 
	{
		clipList = new List<tk2dSpriteAnimationClip>();
		// Only the keyword filter runs. The destination's clip array is replaced wholesale.
		CopySourceToDestinationUsingKeyword(source, destination);
	}

	void CopySourceToDestination(tk2dSpriteAnimation src, tk2dSpriteAnimation dest)
	{
		dest.clips = new tk2dSpriteAnimationClip[src.clips.Length];

		for(int i = 0; i < src.clips.Length; i++)
		{
			dest.clips[i] = src.clips[i];
		}
	}

	void CopySourceToDestinationUsingKeyword(tk2dSpriteAnimation src, tk2dSpriteAnimation dest)
	{
		string keyword = "SS2";


		//Get The clips needed in the scene


		for(int i = 0; i < src.clips.Length; i++)
		{
			// Case-sensitive substring match anywhere in the clip name. Source order is kept.
			if(src.clips[i].name.Contains(keyword))
			{
				clipList.Add(src.clips[i]);
			}
		}

		//Convert the list into array

		int index = 0; 
		// If nothing matches, the destination ends up with an empty clip array.
		dest.clips = new tk2dSpriteAnimationClip[clipList.Count];
		foreach(tk2dSpriteAnimationClip clp in clipList)
		{
			dest.clips[index] = clp;
			index++;
		}

	}

	void CopySourceToDestinationUsingCollectionKeyword(tk2dSpriteAnimation src, tk2dSpriteAnimation dest)
	{
		string keyword = "CreamBasic";

		//Get The clips needed in the scene
		for(int i = 0; i < src.clips.Length; i++)
		{
			// Only the first frame's collection decides, and the name must match exactly.
			string tmp = src.clips[i].GetFrame(0).spriteCollection.name;
			if(tmp.Equals(keyword))
			{
				clipList.Add(src.clips[i]);
			}
		}

		//Convert the list into array
		int index = 0; 
		dest.clips = new tk2dSpriteAnimationClip[clipList.Count];
		foreach(tk2dSpriteAnimationClip clp in clipList)
		{
			dest.clips[index] = clp;
			index++;
		}

	}
}
