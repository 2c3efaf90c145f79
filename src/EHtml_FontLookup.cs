/*
 * Resolves font requests against an inspector-filled table of named fonts. A font must match by
 * name, and style and size only break ties.
 */
using UnityEngine;

public abstract class EHtml_FontLookup_Base
{
	public abstract Font GetFont( string fontName, FontStyle style, int fontSize );
}

[System.Serializable]
public class EHtml_FontLookupInfo
{
	public string name;
	public Font font;
	
	public FontStyle fontStyle;
	public int fontSize;
}

[System.Serializable]
public class EHtml_FontLookup : EHtml_FontLookup_Base
{
	public EHtml_FontLookupInfo[] fonts;
	
	public override Font GetFont( string fontName, FontStyle fontStyle, int fontSize )
	{
		Font chosen = null;
		int chosenStrength = 0;
		for( int i=0; i<fonts.Length; i++ ) {
			if( fonts[i].name==fontName ) {
				// A name match scores 1, plus 1 each for a matching style and size. The first
				// entry with the highest score wins, so a name-and-size match (2) beats a
				// name-only match (1).
				int strength = 1;
				if( fonts[i].fontStyle == fontStyle ) ++strength;
				if( fonts[i].fontSize == fontSize ) ++strength;
				if( strength > chosenStrength ) {
					chosen = fonts[i].font;
					chosenStrength = strength;
				}
			}
		}

		if( chosen == null )
			Debug.LogWarning("EHtml_FontLookup: No font named \"" + fontName + "\"");

		return chosen;
	}
}
