using UnityEngine;

public class EUtils {

	protected static Texture2D fillRectPixel;

	public EUtils()
	{
	}

	/// <summary>
	/// One shared 1x1 texture is recoloured and re-uploaded on every call, so each fill costs a
	/// texture upload.
	/// </summary>
	public static void fillRect(Rect r, Color c)
	{
		if (fillRectPixel == null) {
			fillRectPixel = new Texture2D (1, 1);
			fillRectPixel.wrapMode = TextureWrapMode.Repeat;
		}
		fillRectPixel.SetPixel (0, 0, c);
		fillRectPixel.Apply ();
		GUI.DrawTexture (r, fillRectPixel);
	}

	public static void stealAnimations(GameObject recipient, GameObject source)
	{
		Animation sourceAnim = source.animation;
		if (sourceAnim == null)
			sourceAnim = source.GetComponentInChildren<Animation> ();
		if (sourceAnim == null)
			return;
		
		
		Animation recipientAnim = recipient.animation;
		if (recipientAnim == null)
			recipientAnim = recipient.GetComponentInChildren<Animation> ();
		
		if (recipientAnim == null) {
			recipientAnim = recipient.AddComponent<Animation>();
			// The second assignment reads the animation property back after AddComponent.
			recipientAnim = recipient.animation;
		}
		
		foreach (AnimationState state in sourceAnim) {
			// Clips are added under the source state names, so a name already on the recipient is
			// replaced.
			recipientAnim.AddClip (sourceAnim[state.name].clip, state.name);
		}
	}

	// OK this is ridiculous, but I couldn't get it to work in any other way than to put it inline in the target script.
	// Calling this out of a library or behavior always used the wrong layout, or maybe even 2 different width and heights...
	// Do Not Use GUI.Label... because it's broken!
	public static void GUILayout_EHtmlRenderer(EHtml_Renderer r, float width)
	{
		float height = r.calculateLayout(width);
		
		// this doesn't draw anything, but establishes layout
		GUILayout.Label("", GUILayout.Width(width), GUILayout.Height(height));
		r.render(GUILayoutUtility.GetLastRect());
	}

	public static void setAllEmitters(GameObject obj, bool emit)
	{
		ParticleEmitter[] emitters = obj.GetComponentsInChildren<ParticleEmitter> ();
		foreach (ParticleEmitter emitter in emitters)
			emitter.emit = emit;

		ParticleEmitter thisEmitter = obj.GetComponent<ParticleEmitter> ();
		if (thisEmitter)
			thisEmitter.emit = emit;
	}

	// recursively find child via name
	public static GameObject FindChildNamed(Transform parent, string nameToLookFor) 
	{
		// Depth-first search; the first match in child order wins, and the parent itself is never
		// checked.
		foreach (Transform child in parent) {
			if (child.gameObject.name == nameToLookFor)
				return child.gameObject;

			GameObject found = FindChildNamed(child, nameToLookFor);
			if (found != null) 
				return found;
		}
		return null;
	}

	public static void cleanup()
	{
		Object.Destroy(fillRectPixel);
		fillRectPixel = null;
	}
}
