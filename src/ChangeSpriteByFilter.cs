/*
 * Half a second after Start, if the runtime filter is bilinear, this object's tk2d sprite is
 * swapped to a variant named after the GameObject plus "_Bilinear". That variant is taken from the
 * sprite's current collection or, when the source is LoadFromNewCollection, from altSource.
 */
using System.Collections;
using UnityEngine;

public class ChangeSpriteByFilter : MonoBehaviour 
{
	private enum CollectionSource
	{
		UseOriginal,
		LoadFromNewCollection
	}

	[SerializeField]
	private CollectionSource source;

	[SerializeField]
	private tk2dSpriteCollectionData altSource;

	// Use this for initialization
	void Start () 
	{
		if(GetComponent<tk2dSprite>() != null) StartCoroutine(UpdateSpriteFilterMode());
	}

	private IEnumerator UpdateSpriteFilterMode()
	{
		yield return new WaitForSeconds(0.5f);

		if(RuntimeFilterChanger.GetFilterType() == FilterMode.Bilinear)
		{
			tk2dSprite currentSprite = GetComponent<tk2dSprite>();

			switch(source)
			{
			case CollectionSource.UseOriginal:
				currentSprite.SetSprite(currentSprite.name +"_Bilinear");
				break;
			case CollectionSource.LoadFromNewCollection:
				currentSprite.SetSprite(altSource, currentSprite.name+"_Bilinear");
				break;
			}
		}
	}
}
