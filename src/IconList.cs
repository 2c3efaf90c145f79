/*
 * Pairs a name string with a Texture; marked Serializable so Unity can store it inside other
 * serialized objects.
 */
using UnityEngine;

[System.Serializable]
public class IconList
{
	public string iconName;
	public Texture icon;
}
