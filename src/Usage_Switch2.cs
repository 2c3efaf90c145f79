/*
 * Stores usageParams as a switch name at construction and passes it to
 * Event_StatueBlockade2.DoEvent on each use.
 */
using UnityEngine;
using System.Collections;

public class Usage_Switch2 : Usage
{
	string switchName;
	public Usage_Switch2(UsageInfo config) : base(config) 
	{
		switchName = config.usageParams;
	}

	protected override IEnumerator Use() {
		GameObject.Find("Event_StatueBlockade2").GetComponent<Event_StatueBlockade2>().DoEvent(switchName);
		yield return null;
	}
}
