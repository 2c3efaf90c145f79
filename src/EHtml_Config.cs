/*
 * Inspector holder for image and font lookup tables, default text and background colours, and a
 * test width.
 */
using UnityEngine;

public class EHtml_Config : MonoBehaviour
{
	public EHtml_ImageLookup imageLookup;
	public EHtml_FontLookup fontLookup;
	
	private EHtml_Renderer html;
	
	public string testText;
	public Color defaultTextColor = new Color(1,1,1);
	public Color defaultBackgroundColor = new Color(0,0,0,0);
	public float testWidth = 400;
	
	void Start()
	{
	}
}
