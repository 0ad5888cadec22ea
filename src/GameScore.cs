/*
 * A serializable record of one game's totals. It holds integer counters for kills, deaths,
 * barrels, power-ups, damage taken and best score, two string-keyed kill tallies, and a list of
 * mission strings.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameScore {
	public int totalKills 		= 0;
	public int playerDeaths 	= 0;
	public int brokenBarrels 	= 0;
	public int usedPowerUps 	= 0;
	public int damageTaken 		= 0;
	public int bestScore 		= 0;
	
	public Dictionary<string, int> killsByEnemy	= new Dictionary<string, int>();
	public Dictionary<string, int> typesOfKills	= new Dictionary<string, int>();
	
	public List<string> missions = new List<string>();
	
	public GameScore() {}
}
