/*
 * Switches off the first child named "blob shadow projector", searching depth-first under this
 * object, at start and whenever MSG_PreferencesChanged is received.
 */
using UnityEngine;

public class PreferencesConfigurator : MonoBehaviour {
	
	void Start() {
		GameObject sp = FindShadowProjector();
		if( sp ) {
			sp.active = false;
		}
	}
	
	void MSG_PreferencesChanged() {
		Debug.Log ("MSG_PreferencesChanged");
		
		GameObject sp = FindShadowProjector();
		if( sp ) {
			sp.active = false;
		}
	}
	
	GameObject FindShadowProjector() {
		return _LookIn( gameObject.transform );
	}
	
	/// <summary>
	/// Each child's name is checked before its subtree; returns null if no match is found.
	/// </summary>
	GameObject _LookIn( Transform parent ) {
		foreach( Transform child in parent ) {
			if( child.gameObject.name == "blob shadow projector" ) {
				return child.gameObject;
			} else {
				GameObject x = _LookIn( child );
				if( x != null ) {
					return x;
				}
			}
		}
		return null;
	}
}
