/*
 * Stores usageParams as a switch name at construction and passes it to
 * Event_StatueBlockade1.DoEvent on each use.
 */
using UnityEngine;
using System.Collections;

public class Usage_Switch : Usage
{
	string switchName;
	public Usage_Switch(UsageInfo config) : base(config) 
	{
		switchName = config.usageParams;
	}

	protected override IEnumerator Use() {
		GameObject.Find("Event_StatueBlockade1").GetComponent<Event_StatueBlockade1>().DoEvent(switchName);
		yield return null;
	}
}
