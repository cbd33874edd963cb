using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end-of-run paper: slides in with the score, its goal LEDs and the new level and high score
/// marks, and slides away again on quitting.
/// </summary>
public class PaperScreen : MonoBehaviour
{
	public GameObject Paper;
	public Text ScoreText;
	public List<LEDScore> Leds;
	public GameObject NewLevelMark;
	public GameObject HighScoreMark;
	public Vector3 ShownPosition;
	public Vector3 HiddenPosition;
	public float Delay = 1.0f;

	private bool up = false;

	public void PlayEndgameAnimation(bool newLevel)
	{
		up = true;
		Paper.SetActive(true);
		NewLevelMark.SetActive(newLevel);
		StartCoroutine(UIController.MoveUIPartSlow(HiddenPosition, ShownPosition, Delay, Paper));
	}

	public void SetEndScore(float score, int leds)
	{
		ScoreText.text = "" + score;
		for (int i = 0; i < Leds.Count; i++)
		{
			Leds[i].HardSetPerc(i < leds ? 1 : 0);
		}
	}

	public void NewHighScore()
	{
		HighScoreMark.SetActive(true);
	}

	/// <summary>
	/// Slides a paper that is up away and returns true; returns false when none is up.
	/// </summary>
	public bool ClearPaperMenu()
	{
		if (!up)
			return false;
		up = false;
		StopAllCoroutines();
		StartCoroutine(UIController.MoveUIPartSlow(ShownPosition, HiddenPosition, 0, Paper));
		return true;
	}
}
