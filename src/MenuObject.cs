/*
 * Shows one level entry on the menu. Clear hides its button, score and sparks and zeroes its LED
 * bars. Activate shows the button and, when a score display is assigned, shows one of two things:
 * a blinking new marker for a zero high score, or LED bars filled by the score's progress between
 * the goals listed for LevelName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObject : MonoBehaviour {

	public GameObject SelectButton;
	public GameObject HighScoreDisp;

	public GameObject Sparks;

	public List<LEDScore> Leds;

	public int LevelIndex;

	public string LevelName;

	/// <summary>
	/// Guards blinkScore so that only one blink loop runs per object.
	/// </summary>
	private bool blinking = false;

	public void Activate(bool spark) {
		if (spark)
			Sparks.SetActive(true);

		Activate();
	}

	IEnumerator blinkScore() {
		if (!blinking)
		{
			blinking = true;
			Text score = HighScoreDisp.GetComponent<Text>();
			while (true) {
				// The text is hidden during the second half of each second of game time.
				if ( Time.time % 1f > 0.5f) {
					score.enabled = false;
				} else {
					score.enabled = true;
				}
				yield return null;
			}
		}
	}

	public void Activate() {
		
		
		SelectButton.SetActive(true);

		if (HighScoreDisp != null)
		{
			HighScoreDisp.SetActive(true);
			int highscore = GameSaveState.SingleGameState.HighscoreFromLevel(this.LevelName);
			HighScoreDisp.GetComponent<Text>().text = highscore + string.Empty;

			if (highscore == 0)
			{
				if (this.LevelName.Contains("Endless")) {
					HighScoreDisp.GetComponent<Text>().text = "-NEW- ";
				} else {
					HighScoreDisp.GetComponent<Text>().text = "-NEW-";
				}

				StartCoroutine(blinkScore());
			}
			else
			{
				Dictionary<string, List<int>> chart = LevelGoals.GetGoalChart();
				if (chart.ContainsKey(this.LevelName))
				{
					List<int> goals = chart[this.LevelName];

					// LED i shows progress from goal i-1 to goal i, and LED 0 shows progress from
					// zero. Example: goals 100 and 200 with a score of 150 give LED 0 = 1.5,
					// clamped to 1, and LED 1 = (150-100)/100 = 0.5. The goal list must be at
					// least as long as Leds.
					for (int i = 0; i < Leds.Count; ++i)
					{
						Leds[i].MenuItem();
						float percent = ((float)highscore) / goals[i];
						if (i > 0) {
							percent = (highscore - goals[i - 1]) / ((float)goals[i] - goals[i - 1]);
						}

						Leds[i].SetPercent(Mathf.Clamp01(percent));
					}
				}
			}
		}
	}

	public void Clear() {
		SelectButton.SetActive(false);

		if (HighScoreDisp != null)
			HighScoreDisp.SetActive(false);

		Sparks.SetActive(false);

		for (int i = 0; i < Leds.Count; ++i) {
			Leds[i].SetPercent(0);
		}
	}

	// Use this for initialization
	void Start () {
		if (HighScoreDisp != null)
			HighScoreDisp.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
