/*
 * Maps image names to textures through an inspector-filled list. GetImage returns the first entry
 * whose name matches, or null when none does.
 */
using UnityEngine;

[System.Serializable]
public class EHtml_ImageLookupInfo
{
	public string name;
	public Texture image;
}

[System.Serializable]
public class EHtml_ImageLookup : EHtml_ImageLookup_Base
{
	public EHtml_ImageLookupInfo[] images;

	public Texture GetImage( string imageName )
	{
		for( int i=0; i<images.Length; i++ ) {
			if( images[i].name == imageName ) {
				return images[i].image;
			}
		}
		
		return null;
	}
}
