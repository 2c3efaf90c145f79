/*
 * Keeps a set number of monsters alive near the hero by spawning them from tagged spawn spots.
 * When waitForFlagBeforeSpawning is set, Update first waits for approval, which comes from that
 * flag through OnStateFlagChanged or from holding more than 6 different inventory items. It then
 * waits out initialDelay, builds the spot tables once and spawns a first batch. After that, every
 * timeBetweenSpawnChecks seconds it counts tagged monsters and tops up any shortfall through
 * SpawnRandomMonster.
 */
using UnityEngine;

public class MonsterSpawnManager : StateFlagHandler {
	public GameObject monsterTemplate;
	public GameObject advancedMonsterTemplate;
	public float timeBetweenSpawnChecks = 5.0f;
	public int numMonstersToKeepAlive = 1;
	public float maxDistanceOfSpawnedMonsters = 40.0f;
	public float initialDelay = 30.0f;
	
	public int allowAdvancedMonsterAfterThisManyHeroPts = 3;
	public float chanceOfAdvancedMonster = 0.3f;
	
	public string waitForFlagBeforeSpawning = string.Empty;
	bool hasApproval = false;
	
	public string monsterTag = "Monster";
	public string spawnSpotTag = "MonsterSpawnSpot";
	
	private float lastSpawnCheck = 0;
	
	GameObject[] spawnSpots;
	/// <summary>
	/// Parallel to spawnSpots and holds the Time.time of each spot's last spawn. Unused spots stay
	/// at 0, so they are picked first.
	/// </summary>
	float[] spawnSpotsLastUsed;
	
	bool firstTime = true;
	

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {

		if (!hasApproval) {
			if (Inventory.instance.GetNumDifferentItems() > 6) {
				hasApproval = true;
			}
		}

		if (waitForFlagBeforeSpawning != string.Empty && !hasApproval) {
			return;
		}

		if (initialDelay > 0) {
			initialDelay -= Time.deltaTime;
			if (initialDelay > 0) {
				return;
			}
		}
		
		if (firstTime) {
			setupTables();
			firstTime = false;
		
			// The loop is inclusive and the int Range excludes its upper bound, so this spawns 1
			// to numMonstersToKeepAlive monsters. For example, with 4 it spawns 1–4.
			for (int i=0, j=Random.Range(0, numMonstersToKeepAlive); i <= j; i++) {
				SpawnRandomMonster();
			}
		}
		
		// The first check runs straight after the first batch, because lastSpawnCheck starts at 0.
		if (lastSpawnCheck + timeBetweenSpawnChecks < Time.time) {
			GameObject[] monsters = GameObject.FindGameObjectsWithTag(monsterTag);
			
			if (monsters.Length < numMonstersToKeepAlive) {
				// Same inclusive count: spawns 1 to the shortfall.
				for (int i=0, j=Random.Range(0, numMonstersToKeepAlive-monsters.Length); i <= j; i++) {
					SpawnRandomMonster();
				}
			}
			
			lastSpawnCheck = Time.time;
		}
	}
	
	public void SpawnRandomMonster() {
		Debug.Log("MonsterSpawnManager.SpawnRandomMonster()");
		Vector3 heroPos = Hero.instance.gameObject.transform.position;

		int bestChoice = -1;

		// Among spots within maxDistanceOfSpawnedMonsters of the hero, keeps the one with the
		// oldest last-used time, and ties keep the lower index. If no spot is in range, nothing
		// spawns.
		for (int i=0; i < spawnSpots.Length; i++) {
			if (Vector3.Distance(heroPos, spawnSpots[i].transform.position) <= maxDistanceOfSpawnedMonsters) {
				if (bestChoice == -1 || spawnSpotsLastUsed[i] < spawnSpotsLastUsed[bestChoice]) {
					bestChoice = i;
				}
			}
		}
		
		if (bestChoice == -1) {
			return;
		}
		
		spawnSpotsLastUsed[bestChoice] = Time.time;
		
		GameObject myMonsterTemplate = monsterTemplate;
		
		// Example: once the hero has 3 or more points, a roll of 0.25 against the default 0.3
		// picks the advanced template.
		if (advancedMonsterTemplate && Hero.instance.totalHeroPoints >= allowAdvancedMonsterAfterThisManyHeroPts && UnityEngine.Random.Range(0.0f, 1.0f) <= chanceOfAdvancedMonster) {
			myMonsterTemplate = advancedMonsterTemplate;
		}
		
		GameObject newMonster = (GameObject)Instantiate(myMonsterTemplate, spawnSpots[bestChoice].transform.position, spawnSpots[bestChoice].transform.rotation);
		Monster m = newMonster.GetComponent<Monster>();
		if (m != null) {
			m.OnAppear();
		}
	}

	public override void OnStateFlagChanged (string stateFlag, int val)
	{
		if (waitForFlagBeforeSpawning == stateFlag) {
			hasApproval = true;
		}
	}
	
	/// <summary>
	/// Spots are gathered only on the first spawn, so spots tagged later are never used.
	/// </summary>
	private void setupTables() {
		spawnSpots = GameObject.FindGameObjectsWithTag(spawnSpotTag);
		spawnSpotsLastUsed = new float[spawnSpots.Length];
	}
}
