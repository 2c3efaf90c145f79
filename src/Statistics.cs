using UnityEngine;

/// <summary>
/// Counts what happened in a play; Usage_EndGame reads it back when the game is won.
/// </summary>
public class Statistics
{
	public static Statistics instance = new Statistics();

	public int damageTaken;
	public int deaths;
	public int monstersKilled;
	public int tasksDone;
	public int nSpoons;
	public bool secret1;
	public bool secret2;
	public bool secret3;
	public bool wonGame;

	public void TookDamage(int dmg)
	{
		damageTaken += dmg;
	}

	public void Died()
	{
		deaths++;
	}

	public void KilledMonster()
	{
		monstersKilled++;
	}

	public void DidTask()
	{
		tasksDone++;
	}

	public void FoundSpoon()
	{
		nSpoons++;
	}

	public void FoundSecret1()
	{
		secret1 = true;
	}

	public void FoundSecret2()
	{
		secret2 = true;
	}

	public void FoundSecret3()
	{
		secret3 = true;
	}

	public void WonGame()
	{
		wonGame = true;
	}
}
