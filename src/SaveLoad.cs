using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads premade levels, one JSON file per level in the streaming assets folder.
/// </summary>
public class SaveLoad
{
	[Serializable]
	private class Level
	{
		public List<SerializedNode> nodes;
	}

	/// <summary>
	/// Returns the level's nodes, or null when there is no such level.
	/// </summary>
	public static List<SerializedNode> LoadLevel(string levelName)
	{
		string file = Path.Combine(Application.streamingAssetsPath, levelName + ".json");
		if (!File.Exists(file))
			return null;
		return JsonUtility.FromJson<Level>(File.ReadAllText(file)).nodes;
	}
}
