/*
 * Every timeBetweenChecks seconds, turns off this object's emitters and, if the activationState
 * game state holds and a chanceOfSparkles roll succeeds, moves onto a random HiddenObject-tagged
 * object within closeProximityRange of the hero and turns them back on, so each placement lasts
 * one interval.
 */
using UnityEngine;

public class ItemSparkler : StateFlagHandler
{
	public string activationState = "QuestsActive";
	public float timeBetweenChecks = 5.0f;
	public float chanceOfSparkles = 1.0f;
	public float closeProximityRange = 30.0f;
	private float lastCheck;

	// Update is called once per frame
	void Update () {
		lastCheck += Time.deltaTime;
		if (lastCheck >= timeBetweenChecks) {
			EUtils.setAllEmitters(this.gameObject, false);

			if (GameState.instance.IsState(activationState)) {
				// pick an object

				if (Random.Range(0.0f, 1.0f) <= chanceOfSparkles) {
					var hidden = GameObject.FindGameObjectsWithTag("HiddenObject");

					// Sized for every hidden object so filtering cannot overflow; the integer
					// Random.Range excludes nCandidates, so only filled slots are picked.
					var candidates = new GameObject[hidden.Length];
					var nCandidates = 0;

					foreach (GameObject cur in hidden) {
						if (Vector3.Distance(Hero.instance.gameObject.transform.position, cur.gameObject.transform.position) <= closeProximityRange) {
							candidates[nCandidates++] = cur;
						}
					}

					if (nCandidates > 0) {
						transform.position = candidates[Random.Range(0, nCandidates)].transform.position;
						EUtils.setAllEmitters(this.gameObject, true);
					}
				}
			}

			lastCheck = 0.0f;
		}
	}
}
