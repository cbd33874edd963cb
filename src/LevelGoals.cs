/*
 * Builds a new map from level name to three rising score goals on every call, with the endless
 * levels at double the others.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LevelGoals
{
	/// <summary>
	/// Gets the scene name to score goal chart.
	/// </summary>
	public static Dictionary<string, List<int>> GetGoalChart(){
		// A fresh dictionary is built on each call, so a caller that changes it affects no other
		// caller.
		Dictionary<string, List<int>> Goals = new Dictionary<string, List<int>>();

		// Keys match the level names in GameSaveState.indexFromLevel; looking up any other name
		// with the indexer throws KeyNotFoundException.
		Goals.Add("Easy", new List<int>(new[] {1500, 3000, 4500}));
		Goals.Add("Medium", new List<int>(new[] {1500, 3000, 4500}));
		Goals.Add("Hard", new List<int>(new[] {1500, 3000, 4500}));
		Goals.Add("Master", new List<int>(new[] {1500, 3000, 4500}));
		Goals.Add("HardEndless", new List<int>(new[] {3000, 6000, 9000}));
		Goals.Add("EndlessMaster", new List<int>(new[] {3000, 6000, 9000}));
		return Goals;
	}	
}
