using UnityEngine;

public class FormattedText : MonoBehaviour {
	
	/// <summary>
	/// Fields for the inspector; the component has no behaviour.
	/// </summary>
	public int thing1;
	public int thing2;
	public string text;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
