/*
 * Clears the current selection and disables the used object's Selectable component, so it cannot
 * be picked again.
 */
using UnityEngine;
using System.Collections;

public class Usage_StopBeingSelectable : Usage
{
	public Usage_StopBeingSelectable(UsageInfo config) : base(config) {}
	
	protected override IEnumerator Use() {
		MyGUI.instance.SelectTarget(null);
		usee.GetComponent<Selectable>().enabled = false;
		yield return null;
	}
}
