/*
 * Shows hintText through the MyGUI component on the object named Main Camera while a collider
 * carrying Hero is inside this trigger, and passes null on exit.
 */
using UnityEngine;


public class HintRegion : MonoBehaviour
{
	public string hintText;
	void OnTriggerEnter(Collider byWho)
    {
		Hero hero = byWho.GetComponent<Hero>();
      	if(hero != null) {
			GameObject mainCamera = GameObject.Find("Main Camera");
			mainCamera.GetComponent<MyGUI>().SetHintText(hintText);
		}
    }
    
	void OnTriggerExit(Collider byWho)
	{
		Hero hero = byWho.GetComponent<Hero>();
      	if(hero != null) {
			GameObject mainCamera = GameObject.Find("Main Camera");
			mainCamera.GetComponent<MyGUI>().SetHintText(null);
		}
	}
}
