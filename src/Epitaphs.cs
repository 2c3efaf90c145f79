/*
 * Holds two fixed string tables and returns a random index into them using Unity's Random.Range,
 * with the range taken from the epitaphs array alone.
 */
using UnityEngine;

public class Epitaphs
{
	
	/// <summary>
	/// Both arrays have eleven entries, so an index from getRandomID is valid in names only while
	/// the two lengths stay equal.
	/// </summary>
	public static string[] names = {
		"Jimmy the Ermine",
		"Clubfoot Ned",
		"Sister Magdeline",
		"Reverend Hatfield",
		"John Doe",
		"John Doe II",
		"Suebeth",
		"Tracy Livingston",
		"Zeus",
		"Chester Felwood",
		"Ebenezer Scrooge"
	};

	public static string[] epitaphs = {
		"Died doing what he loved:\nsnitching",
		"\"It's a nickname for my wang\"",
		"Loving sister, terrible driver",
		"Moonshine Did 'Im In",
		"Some guy we don't know\nBut let's assume he was an okay guy",
		"No idea who this is\nFound him drowned in the river\nMaybe he liked swimming?",
		"\"So help me God if you don't\nuse my epitaph word for word\nI will come back and haunt you,\nChet!\"",
		"Loved by all, hated by most\nIt's Complicated",
		"Not the real Zeus\nBut thought he was\nPoor electrified bastard",
		"Nice Guy. Finished Last",
		"Hated Christmas So Bad"
	};

	public static int getRandomID() 
	{
		// The upper bound is exclusive, so every entry can be chosen.
		return Random.Range(0, epitaphs.Length);	
	}
}
