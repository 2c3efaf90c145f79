using UnityEngine;

/// <summary>
/// A clickable world entity: MyGUI shows its name and HTML description by the hero's distance
/// and offers its usages as verbs.
/// </summary>
public class Selectable : MonoBehaviour {
	public string entityName;
	public string entityDesc;
	public float detectionDistance = 30f;
	public float examineDistance = 15f;
	public float useDistance = 5f;
	/// <summary>
	/// World height above the object's position where its box is drawn.
	/// </summary>
	public float yOffset = 2f;
	public UsageInfo[] usageInfo = new UsageInfo[0];

	protected Usage[] usages;

	private Renderer[] glowRenderers;
	private Color[] orgColors;

	void Start() {
		ReallyStart();
	}

	/// <summary>
	/// A gravestone takes its title and text from Epitaphs; the usages are built from usageInfo.
	/// </summary>
	protected void ReallyStart() {
		GravestonePopup grave = GetComponent<GravestonePopup>();
		if (grave != null) {
			entityName = Epitaphs.names[grave.epitaphID];
			entityDesc = Epitaphs.epitaphs[grave.epitaphID];
		}
		usages = new Usage[usageInfo.Length];
		for (int i = 0; i < usageInfo.Length; i++) {
			usages[i] = Usage.factoryInstantiate(usageInfo[i]);
		}
	}

	public Usage[] GetUsages() {
		return usages;
	}

	/// <summary>
	/// Tints every renderer in its children, remembering their colours for StopGlowing.
	/// </summary>
	public void StartGlowing() {
		glowRenderers = GetComponentsInChildren<Renderer>();
		orgColors = new Color[glowRenderers.Length];
		for (int i = 0; i < glowRenderers.Length; i++) {
			orgColors[i] = glowRenderers[i].material.color;
			glowRenderers[i].material.color = new Color(1f, 1f, 0.6f);
		}
	}

	public void StopGlowing() {
		for (int i = 0; i < glowRenderers.Length; i++) {
			glowRenderers[i].material.color = orgColors[i];
		}
	}
}
