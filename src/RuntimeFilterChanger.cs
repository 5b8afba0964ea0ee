/*
 * Switches the filter mode of every loaded tk2d sprite collection texture at runtime and remembers
 * the mode for GetFilterType. Nothing changes when the main tk2dCamera has no resolution override
 * or the override is named "Native".
 */
using UnityEngine;

public static class RuntimeFilterChanger
{
	private static FilterMode currentFilter;

	public static void SetFilterMode(FilterType type)
	{
		// Converts both texture lists.
		UpdateTextureFilters(type, true, true);
	}
	public static void SetFilterMode(FilterType type, bool includeUnityTexture, bool includePNG)
	{
		UpdateTextureFilters(type, includeUnityTexture, includePNG);
	}

	private static void UpdateTextureFilters(FilterType type, bool convertUnityTexture, bool convertPNG)
	{
		if(Camera.main.GetComponent<tk2dCamera>().CurrentResolutionOverride == null)
		{
			CustomLogger.Log("[RuntimeFilterChanger.cs] Error: No overrides found. Failed to update filter mode.");
			return;
		}

		if(Camera.main.GetComponent<tk2dCamera>().CurrentResolutionOverride.name.Equals("Native"))
		{
			CustomLogger.Log("[RuntimeFilterChanger.cs] Info: Detected native aspect ratio, reverting to Point Filtering.");
			return;
		}

		// Any FilterType other than Point or Bilinear keeps the previous currentFilter value,
		// which starts as FilterMode.Point.
		switch(type)
		{
		case FilterType.Point:
			currentFilter = FilterMode.Point;
			break;
		case FilterType.Bilinear:
			currentFilter = FilterMode.Bilinear;
			break;
		}
		
		// FindObjectsOfTypeAll also returns loaded assets that are not in the scene, so
		// collections that are loaded but unused are converted too.
		tk2dSpriteCollectionData[] collections = Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData[];

		foreach (tk2dSpriteCollectionData collection in collections)
		{
			tk2dSpriteCollectionData cc = collection;
			
			// Handle textures that came from sprite Unity Texture
			if (convertUnityTexture)
			{
				foreach(Texture2D tex in cc.textures)
				{
					tex.filterMode = currentFilter;
				}
			}
			
			// Handle textures that came from PNGs
			if (convertPNG)
			{
				foreach (Texture2D tex in cc.textureInsts)
				{
					tex.filterMode = currentFilter;
				}
			}
		}
		CustomLogger.Log("[RuntimeFilterChanger.cs] Info: Filter mode updated! Current filter: " + currentFilter);
	}

	public static FilterMode GetFilterType()
	{
		// Returns the last mode applied; an early return leaves it unchanged.
		return currentFilter;
	}
}
