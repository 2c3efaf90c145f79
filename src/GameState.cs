/*
 * Keeps named integer flags in one shared instance, with missing flags reading as a default (0
 * unless one is given), and evaluates comma-separated conditions against those flags.
 */
using System.Collections;

public class GameState
{
	public static GameState instance = new GameState();

	private Hashtable stateFlags = new Hashtable();
	
	public int GetStateFlag(string name) 
	{ 
		return GetStateFlag(name, 0);
	}

	public int GetStateFlag(string name, int defaultValue) {
		if (stateFlags.ContainsKey(name))
		{
			return (int)stateFlags[name];
		}
		return defaultValue;
	}

	/// <summary>
	/// After storing the value, every object tagged StateFlagHandler that has a StateFlagHandler
	/// component is told the name and new value. Two specific flag names first report a found
	/// secret to Statistics.
	/// </summary>
	public void SetStateFlag(string name, int val)
	{
		if(name == "HadStatuePhoneCall") {
			Statistics.instance.FoundSecret1();
		} else if(name == "FoundSecretNote1") {
			Statistics.instance.FoundSecret2();
		}
		
		stateFlags[name] = val;
		
		UnityEngine.GameObject[] stateFlagHandlers = 
		UnityEngine.GameObject.FindGameObjectsWithTag("StateFlagHandler");

		foreach(UnityEngine.GameObject handler in stateFlagHandlers) 
		{
			StateFlagHandler asStateHandler = handler.GetComponent<StateFlagHandler>();
			
			if(asStateHandler != null) {
				asStateHandler.OnStateFlagChanged(name, val);
			}
			
		}
	}

	/// <summary>
	/// Terms are ANDed: "A=2" needs A exactly 2, "!A" needs A zero or unset, and a bare "A" needs A
	/// above 0. For example, "A,!B" with A=1 and B unset is true. A non-numeric value after "="
	/// makes int.Parse throw.
	/// </summary>
	public bool IsState(string name) 
	{ 
		if (name == null || name.Trim() == string.Empty)
		{
			// Empty condition is always TRUE
			return true;
		}

		string[] conditions = name.Split(new char[] { ',' });
		foreach (string condition in conditions)
		{
			if (condition == string.Empty)
			{
				// An empty term, as after a trailing comma, always holds
				continue;
			}
			string[] stateval = condition.Split(new char[] { '=' });
			if (stateval.Length > 1)
			{
				// EQUALS condition
				if (GetStateFlag(stateval[0]) != int.Parse(stateval[1]))
				{
					return false;
				}
			}
			else if (condition[0] == '!')
			{
				// NOT condition
				if (GetStateFlag(condition.Substring(1)) != 0)
				{
					return false;
				}
			}
			else if (GetStateFlag(condition) <= 0)
			{
				// Normal positive condition
				return false;
			}
		}
		return true;
	}
}
