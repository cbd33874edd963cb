using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class GameSaveState
{
	private const string FILENAME = "CurrentSave";

	public List<int> Scores;
	public int LastLevel;

	public int CurrentLevel;
    public bool Sound;
    public bool AdsDisabled;
    public bool AskToLogin = true;

	private static GameSaveState gamestate = null;
	private static Dictionary<string, int> pr;

	public GameSaveState()
	{
		ZPlayerPrefs.Initialize("PASSWORD_PLACEHOLDER", "SALT_PLACEHOLDER");
	}

	public int HighscoreFromLevel(string level)
	{
		int index = indexFromLevel(level);
		if (index == -1)
			return 0;
		int toret = 0;
		if (Scores.Count > index)
			toret = Scores[index];
		return toret;
	}

	/// <summary>
	///	Gets the score index of a level, or -1 if it has none
	/// </summary>
	public static int indexFromLevel(string level)
	{
		int index = 0;
		switch (level)
		{
			case "Easy":
				index = 0;
				break;
			case "Medium":
				index = 1;
				break;
			case "Hard":
				index = 2;
				break;
			case "Master":
				index = 3;
				break;
			case "HardEndless":
				index = 4;
				break;
			case "EndlessMaster":
				index = 5;
				break;
			case "Tutorial":
				index = -1;
				break;
			default:
				index = -1;
				break;
		}
		return index;
	}

	/// <summary>
	/// Attempts to enter score into a certian index.
	/// </summary>
	/// <returns>If attempt successful</returns>
	public bool SetScore(string level, int score, bool unlock)
	{
		int index = indexFromLevel(level);
		if (index == -1)
			return false;
		// Unlocks the next level only when the level just played is the highest one reached.
		if (CurrentLevel <= index && unlock)
			CurrentLevel++;
		// Grows the list with zeros so that it holds the index, keeping the stored scores.
		if (Scores.Count <= index)
			addDefaultScores(index - Scores.Count + 1);
		if (Scores.Count > index && Scores[index] < score)
		{
			Scores[index] = score;
			return true;
		}
		return false;
	}

    /// <summary>
    /// Created on first use without loading. LoadDefault must still be called before the data is
    /// read.
    /// </summary>
    public static GameSaveState SingleGameState
    {
        get {
            if (gamestate == null)
                gamestate = new GameSaveState();
            return gamestate;
        }
    }

    public static GameSaveState CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<GameSaveState>(jsonString);
    }

    public string SaveToString()
    {
        return JsonUtility.ToJson(this);
    }

	/// <summary>
	/// Saves the game in the base location with the default file name
	/// </summary>
	public void SaveGameDefault()
    {
        var FILE = Path.Combine(Application.persistentDataPath, FILENAME);
        StreamWriter sw = new StreamWriter(FILE);
        // The encrypted JSON is written as one line, and LoadDefault reads back only the first
        // line.
        sw.WriteLine(ZPlayerPrefs.Encrypt(SaveToString()));
        sw.Close();
    }
	
	/// <summary>
	/// Loads the game in the base location with the default file name
	/// </summary>
    public void LoadDefault()
    {
        var FILE = Path.Combine(Application.persistentDataPath, FILENAME);
        if (File.Exists(FILE))
        {
            using StreamReader sr = new StreamReader(FILE);
            var savedData = ZPlayerPrefs.Decrypt(sr.ReadLine());
            Load(savedData);
            sr.Close();
        }
        else
        {
            initDefault();
        }
    }

	/// <summary>
	/// Loads the specified saved save file
	/// </summary>
	/// <param name="savedData">Saved data - should be a JSON string representing the GameSaveState.</param>
    public void Load(string savedData)
    {
        JsonUtility.FromJsonOverwrite(savedData, this);

        // A save with no scores gets 10 zero entries, so Scores[0] below exists.
        if (Scores == null || Scores.Count == 0)
            addDefaultScores(10);
		if (CurrentLevel > 0 || Scores[0] > 0)
			TutorialPlayed = true;
    }


	public void ClearSave()
	{
		initDefault();
		SaveGameDefault();
	}

    public bool TutorialPlayed;

	public bool EasySparked;

	public void ClearNewLevels()
	{
		LastLevel = CurrentLevel;
		if (TutorialPlayed)
			EasySparked = true;
	}

	/// <summary>
	/// True while a newly unlocked level (below 5) is unseen, or after the tutorial until Easy has
	/// been marked as sparked.
	/// </summary>
	public bool NewLevels()
	{
		return (CurrentLevel < 5 && LastLevel != CurrentLevel) || ((TutorialPlayed) && (!EasySparked));
	}

    private void initDefault()
    {
        LastLevel = 0;
		CurrentLevel = 0;
        Scores = new List<int>();
		addDefaultScores(10);
        Sound = true;
        TutorialPlayed = false;
        EasySparked = false;
    }

	/// <summary>
	/// Unlocks all levels and saves the game
	/// </summary>
    public void UnlockAllLevels()
    {
		// 5 is the highest value NewLevels compares against.
		CurrentLevel = 5;
		TutorialPlayed = true;
        SaveGameDefault();
    }

	private void addDefaultScores(int count)
	{
		if (Scores == null)
			Scores = new List<int>();
		for (int i = 0; i < count; i++)
		{
			Scores.Add(0);
		} 
	}

    public void SetAdsDisabled(bool set)
    {
        AdsDisabled = set;
        SaveGameDefault();
    }

    public void SetLoginSetting(bool ask)
    {
        AskToLogin = ask;
        SaveGameDefault();
    }
}
