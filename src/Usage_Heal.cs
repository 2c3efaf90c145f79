/*
 * Restores health and stamina by amounts read from the usage parameter string each time Use runs,
 * using backtick-separated key=value pairs or a bare number for health.
 */
using UnityEngine;
using System.Collections;

public class Usage_Heal : Usage
{
	int healHealth;
	int healStamina;
	
	public Usage_Heal(UsageInfo config) : base(config) {}

	// returns true if key is valid
	virtual protected bool processParameter(string key, string val) {
		// Keys arrive lowercased and trimmed. An empty key means a bare value, so "10" heals 10
		// health and "h=5`s=3" gives 5 health and 3 stamina.
		if (key == "heal" || key == "health" || key == "h" || key == string.Empty) {
			// int.Parse throws on a non-numeric value. A key missing from the string keeps its
			// previous value, which starts at 0.
			healHealth = int.Parse(val);
		}
		else if (key == "stamina" || key == "sta" || key == "s") {
			healStamina = int.Parse(val);
		}
		else { return false;}
		return true;
	}

	protected void processParameters() {
		string[] splitParams = usageConfig.usageParams.Split('`');
		foreach(string parameter in splitParams) {
			// Text after a second '=' is ignored. Unknown keys are only logged, and the rest still
			// apply.
			string[] splitParameter = parameter.Split('=');
			string key, val;
			if (splitParameter.Length == 1) {
				key = string.Empty;
				val = splitParameter[0].Trim();
			}
			else {
				key = splitParameter[0].Trim().ToLower();
				val = splitParameter[1].Trim();
			}
			bool success = processParameter(key, val);
			if (!success) {
				Debug.LogError("Error processing Heal parameters: unhandled param: \"" + key + "\" = \"" + val + "\".\n" +
							   "Full parameters are " + usageConfig.usageParams);
			}
		}
	}

	protected override IEnumerator Use() {
		processParameters();
		Hero.instance.BoostHealth(healHealth);
		Hero.instance.BoostStamina(healStamina);
		yield return null;
	}
}
