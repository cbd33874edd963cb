/*
 * Drives the in-game HUD and the session's start and end. Start loads save data and plays the
 * intro. The game pushes score, power, combo and timer values through the Set methods, and score
 * is drawn as bubbles and LED strips against goals read lazily from the PathGenerator. WinGame or
 * LoseGame fades the HUD, counts the final score up and shows buttons. QuitGame reports scores,
 * slides the panels out and loads the next scene, possibly after an ad. The uiCleared, quitting
 * and blinking flags stop late or repeated calls from undoing these sequences.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using GooglePlayGames;
using UnityEngine.Advertisements;

public class UIController : MonoBehaviour {

	public Text Resistance;
	public Text Score;
	public Text ScoreLabel;
	public Text Power;

	public Text EndScoreLabel;
	public Text EndScore;

	public Text WinText;
	public Text HintCount;

	public Text Combo;

	public Button Restart;
	public Button Win;
	public Button help;
	public ScoreFlourish ComboDrop;

	public GameObject ComboError;
    public GameObject ComboError2;
    public GameObject ComboLabel;
    public GameObject QuitFlip;

	public Button Restart2;
	public Button Continue;

	public Image BlackOverlay;

	public Image StartFade;

	public PaperScreen EndPaper;

	public AudioSource Motor;

	public ComboTimer comboTimer;
	public ComboTimerVert comboTimerVert;

	public Image ScoreFade;

	public List<ScoreBubble> ScoreBubbles;
	public List<LEDScore> LEDScoreBubbles;

	public List<ScoreBubble> EndScoreBubbles;
	public List<LEDScore> EndLEDScoreBubbles;

	/// <summary>
	/// These are ascending score thresholds, one per bubble, and the bubble code assumes each goal
	/// is above the previous one. The list is filled on the first Update that finds a non-endless
	/// PathGenerator and stays empty until then.
	/// </summary>
	List<float> ScoreGoals = new List<float>();

	float score;
	bool Lost;
	bool Endless;

	AudioListener gameAudio;

	public GameObject UpperLeftUI;
	public GameObject UpperRightUI;
	public GameObject LowerLeftUI;

	public Animator Flicker;
    private int movingCount;

    // Use this for initialization
    void Start () {
        GameSaveState.SingleGameState.LoadDefault();
        BlackOverlay.color = new Color(0,0,0,0);
		BlackOverlay.gameObject.SetActive(false);
		gameAudio = FindObjectOfType<AudioListener>();
		Flicker.gameObject.SetActive(true);
		Flicker.SetTrigger("Play");
		StartCoroutine(startAnimation ());
		Motor.PlayDelayed (0.4f);
		// Each panel eases from where it currently is to its on-screen spot. Passing true lets a
		// quit during the intro end the slide at once, snapping the panel to that spot.
		StartCoroutine (MoveUIPart(Vector3.zero,new Vector3(-12,18,0), UpperLeftUI,true));
		StartCoroutine (MoveUIPart(new Vector3(532,0,0),Vector3.zero, UpperRightUI,true));
		StartCoroutine (MoveUIPart(new Vector3(-1101,-411,0),new Vector3(-849,-411,0), LowerLeftUI, true));
    }

    IEnumerator MoveUIPart(Vector3 startPos, Vector3 endPos, GameObject obj, bool exitOnQuit) {
        movingCount++;
        float minDelta = 0.1f;
		yield return new WaitForSeconds (0.5f);
		// Each frame moves a tenth of the remaining offset, scaled by 60 * deltaTime to match 60
		// fps, with a 0.1-unit floor so it does not stall. It stops within 0.4 units. Example: x
		// from 532 to 0 at 60 fps goes 478.8, then 430.9, and so on.
		while ((obj.transform.localPosition - endPos).magnitude > minDelta*4) {
			if (exitOnQuit && quitting) {
				break;
			}
            Vector3 delta = (endPos - obj.transform.localPosition) * 0.1f;
            if (delta.magnitude < minDelta) {
                delta = delta.normalized * minDelta;
            }
			obj.transform.localPosition = obj.transform.localPosition + delta * 60 * Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		// This snap also covers the early break on quit, so the panel ends exactly at endPos.
		obj.transform.localPosition = endPos;
        movingCount--;
    }

	/// <summary>
	/// This is a static, delayed variant with a 4% step, a 2-unit floor and an 8-unit stop
	/// distance. It has no quit check.
	/// </summary>
	public static IEnumerator MoveUIPartSlow(Vector3 startPos, Vector3 endPos, float delay, GameObject obj) {
		float minDelta = 2f;
		yield return new WaitForSeconds (delay);
		while ((obj.transform.localPosition - endPos).magnitude > minDelta*4) {
			Vector3 delta = (endPos - obj.transform.localPosition) * 0.04f;
			if (delta.magnitude < minDelta) {
				delta = delta.normalized * minDelta;
			}
			obj.transform.localPosition = obj.transform.localPosition + delta * 60 * Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		obj.transform.localPosition = endPos;
	}

	IEnumerator stopAnimation() {
		Color tempFade = StartFade.color;
		StartFade.gameObject.SetActive (true);
		// The fade rises by 0.1 per frame, so it covers the screen in about ten frames whatever
		// the frame rate. The flicker is then replayed over it.
		while (tempFade.a < 1) {
			tempFade = StartFade.color;
			tempFade.a += 0.1f;
			StartFade.color = tempFade;
			yield return null;
		}
		Flicker.gameObject.SetActive (true);
		Flicker.SetTrigger ("Play");
		// One frame is waited so the Play trigger has moved the animator into the activation state
		// before the loop polls it.
		yield return new WaitForEndOfFrame ();
		while (Flicker.GetCurrentAnimatorStateInfo (0).IsName ("NewActivationAnimation")) {
			yield return null;
		}
	}

	IEnumerator startAnimation() {
		// The 0.2 s wait gives Start's Play trigger time to enter the activation state, so the
		// loop below does not exit at once.
		yield return new WaitForSeconds (0.2f);
		while (Flicker.GetCurrentAnimatorStateInfo (0).IsName ("NewActivationAnimation")) {
			yield return null;
		}
		Flicker.gameObject.SetActive (false);
		Color tempFade = StartFade.color;
		// The cover fades at 0.9 alpha per second, about 1.1 s from opaque.
		while (tempFade.a > 0) {
			tempFade = StartFade.color;
			tempFade.a -= 0.9f * Time.deltaTime;
			StartFade.color = tempFade;
			yield return null;
		}
		StartFade.gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		// In endless mode the goal list stays empty, so this lookup repeats every frame and the
		// score bubbles stay hidden.
		if (ScoreGoals.Count == 0) {
			PathGenerator path = FindObjectOfType<PathGenerator> ();
			if (path != null) {
				if (path.Difficulty == PathGenerator.LevelDifficulty.ENDLESS) {
					Endless = true;
					foreach (ScoreBubble score in ScoreBubbles) {
						score.SetActive (false);
					}
				} else {
					ScoreGoals = path.ScoreGoals;
				}
			}
		}
		// Unity also reports the Android back button as Escape.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			QuitGame ();
		}
	}

	public void DropCombo() {
		if (!blinking) {
			blinking = true;
			StartCoroutine (BlinkError());
		}
	}

	bool blinking;
	IEnumerator BlinkError() {
		// This records whether the combo label was visible, so it is restored only in that case.
		bool endActive = false;
		if (ComboLabel.gameObject.active)
			endActive = true;
		var startTime = Time.time;
		ComboLabel.SetActive (false);
		Combo.gameObject.SetActive (false);

		yield return new WaitForSeconds (0.1f);
		// Each pass takes 1.6 s, and the 3 s check runs only at the top. So it passes twice and
		// the blink lasts about 3.3 s in all.
		while (Time.time - startTime < 3) {
			ComboError2.SetActive (true);
			yield return new WaitForSeconds (0.5f);
			ComboError2.SetActive (false);
			yield return new WaitForSeconds (0.3f);
			ComboError.SetActive (true);
			yield return new WaitForSeconds (0.5f);
			ComboError.SetActive (false);
			yield return new WaitForSeconds (0.3f);
		}
		ComboError2.SetActive (false);
		ComboError.SetActive (false);
		if (endActive)
			ComboLabel.SetActive (true);
		Combo.gameObject.SetActive (true);
		blinking = false;
	}

	public void SetPower(float power) {
		if (uiCleared)
			return;
		// The "00" format pads to two digits and rounds, so 7.6 shows as 08.
		Power.text = string.Format("{0:00}", power);
	}

	public void FlickerScores(float time, float speed) {
		StartCoroutine (FlickerRoutine(time, speed));
	}

	/// <summary>
	/// Returns the index of the first goal not yet reached, or -1 when all are reached or none are
	/// loaded. Example: goals 100, 250, 500 and score 180 give 1.
	/// </summary>
	int GetLatestScoreLEDS() {
		for (int i = 0; i < ScoreGoals.Count; i++) {
			if (score < ScoreGoals [i])
				return i;
		}
		return -1;
	}

	/// <summary>
	/// For time seconds, this toggles the currently filling LED of the active bubble every speed
	/// seconds. When the active bubble changes, the previous one is set full. When the filling LED
	/// moves on, the old one is left lit. It ends early once every goal is reached.
	/// </summary>
	IEnumerator FlickerRoutine(float time, float speed) {
		var startTime = Time.time;
		bool off = true;
		int last = -1;
		int lastInternalIndex = -1;
		while (Time.time - startTime < time) {
			int latest = GetLatestScoreLEDS ();
			if (last != -1 && latest != last) {
				LEDScoreBubbles [last].SetPercent (1);
				off = true;
				lastInternalIndex = -1;
			}
			last = latest;
			if (latest == -1) {
				break;
			}
			int currentInternal = LEDScoreBubbles [latest].GetLatestIndex ();
			if (lastInternalIndex != -1 && currentInternal != lastInternalIndex) {
				off = true;
				LEDScoreBubbles [latest].LEDS [lastInternalIndex].color = LEDScoreBubbles [latest].OnColor;
			}
			lastInternalIndex = currentInternal;
			// While off is true the next tick lights the LED, so a newly active LED starts lit.
			if (off) {
				LEDScoreBubbles [latest].LEDS [lastInternalIndex].color = LEDScoreBubbles [latest].OnColor;
				off = false;
			} else {
				LEDScoreBubbles [latest].LEDS [lastInternalIndex].color = LEDScoreBubbles [latest].OffColor;
				off = true;
			}
			yield return new WaitForSeconds (speed);
		}
	}

	/// <summary>
	/// The bubble being filled shows progress between the previous goal and its own. Passed goals
	/// show full and later ones are hidden. Example: goals 100, 250, 500 and score 180 give full,
	/// (180-100)/(250-100)=0.53, hidden.
	/// </summary>
	public void setScoreBubbles() {
		for (int i = 0; i < ScoreGoals.Count; i++) {
			if ((score < ScoreGoals [i]) && (i==0 || (score > ScoreGoals[i-1]))) {
				if (i == 0) {
					ScoreBubbles [i].SetPercent (score / ScoreGoals [i]);
					LEDScoreBubbles [i].SetPercent (score / ScoreGoals [i]);
				} else {
					LEDScoreBubbles [i].SetPercent ((score - ScoreGoals [i - 1]) / (ScoreGoals [i] - ScoreGoals [i - 1]));
					// The LED strip updates at once, but the bubble waits for the previous
					// bubble's animation. The break leaves this and later bubbles unchanged until
					// a later call.
					if (ScoreBubbles [i - 1].AnimationFinished ()) {
						ScoreBubbles [i].SetPercent ((score - ScoreGoals [i - 1]) / (ScoreGoals [i] - ScoreGoals [i - 1]));
					} else {
						break;
					}
				}
				ScoreBubbles [i].SetActive (true);
			} else if (score >= ScoreGoals [i]) {
				ScoreBubbles [i].SetPercent (1);
				LEDScoreBubbles [i].SetPercent (1);
				ScoreBubbles [i].SetActive (true);
			} else {
				ScoreBubbles [i].SetActive (false);
			}
		}
	}

	public void SetScore(float score) {
		if (uiCleared)
			return;
		this.score = score;
		Score.text = ""+score;
		if (Endless)
			return;
		setScoreBubbles ();
	}

    bool setCombo = false;
	public void SetCombo(float combo){
		// The combo achievement unlocks once per controller at 100, except in the Casual scene,
		// where nothing is unlocked.
		if (combo>=100 && !setCombo){
			if (!SceneManager.GetActiveScene ().name.Equals ("Casual")) {
                PlayGamesSignin.UnlockAchivement (GetComboAchivement ());
                setCombo = true;
            }
		}
		Combo.text = combo + "";
	}

	public void SetResistance(float res) {
		Resistance.text = "Ω: "+res;
	}

	public void SetComboTime(float timePercent) {
		// After ClearUI only the vertical timer is zeroed; the horizontal one keeps its last
		// value.
		if (uiCleared) {
			if (comboTimerVert != null) {
				comboTimerVert.SetTime(0);
			}
			return;
		}
		comboTimer.SetTime(timePercent);
		if (comboTimerVert != null) {
			comboTimerVert.SetTime(timePercent);
		}
	}

	public void SetHintCount(int count) {
		if (count == 0) {
			HintCount.text = "";
			return;
		}
		HintCount.text = "" + count;
	}

    public void ShowAd () {
        // If an ad is ready, the quit finishes in HandleShowResult. Otherwise it completes now, to
        // Menu3.
        if (Advertisement.IsReady()) {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(options);
			if (AddSystem.Singleton != null)	
				AddSystem.Singleton.ShowedAd ();
        } else { 
			finishQuit ("");
        }
    }

    private void ScoreAchivements () {
		// At least three goals are needed. The three-LED achievement uses the third goal and the
		// one-LED achievement the first, both strictly exceeded. Scenes outside the id lists
		// unlock nothing.
		if (ScoreGoals == null || ScoreGoals.Count < 3)
			return;
        if (score > ScoreGoals[2]) {
            var achivement = GetThreeLEDAchievementForScene();
            if (achivement.Equals(""))
                return;
            PlayGamesSignin.UnlockAchivement(achivement);
        }
        if (score > ScoreGoals[0]) {
            var achivement = GetOneLEDAchievementForScene();
            if (achivement.Equals(""))
                return;
            PlayGamesSignin.UnlockAchivement(achivement);
        }
    }

    public bool Quitting() {
        return quitting;
    }

    private void QuitAniationOnly () {
        // This plays the intro in reverse. Passing false keeps these slides running even while
        // quitting is set.
        QuitFlip.SetActive(true);
        StartCoroutine(stopAnimation());
        Motor.PlayDelayed(0.4f);
        StartCoroutine(MoveUIPart(new Vector3(-12, 18, 0), new Vector3(-319, 18, 0), UpperLeftUI, false));
        StartCoroutine(MoveUIPart(Vector3.zero, new Vector3(532, 0, 0), UpperRightUI, false));
        StartCoroutine(MoveUIPart(new Vector3(-849, -411, 0), new Vector3(-1101, -411, 0), LowerLeftUI, false));
    }

    IEnumerator QuitGameAnimation(string nextScene) {
        // When ClearPaperMenu returns true, the exit slides are replaced by a one-second wait. An
        // ad is considered only for the default destination and only if AddSystem allows it.
        if (EndPaper.ClearPaperMenu ()) {
            yield return new WaitForSeconds(1);
        } else {
            QuitAniationOnly();
        }
        yield return new WaitForSeconds(1);
        if (nextScene.Equals("") && AddSystem.Singleton != null && AddSystem.Singleton.OkToShowAd()) {
            ShowAd();
        } else {
            finishQuit(nextScene);
        }
    }

    /// <summary>
    /// Only this quit checks score achievements. SpeicalQuit goes straight to Menu3 and never shows
    /// an ad.
    /// </summary>
    public void QuitGame () {
        ScoreAchivements ();
        QuitGame ("");
    }

    public void SpeicalQuit () {
        QuitGame ("Menu3");
    }

    bool quitting = false;
    public void QuitGame (string nextScene) {
        // The quitting flag blocks repeated quits, such as Escape pressed twice, and stops the
        // intro slides. finishQuit clears it just before loading.
        if (quitting)
            return;
        quitting = true;
        ElectricSprite player = FindObjectOfType<ElectricSprite> ();
        UploadToLeaderboard ();
        if (player != null) {
            player.QuitLose ();
            player.SaveGameScore ();
        }
        StartCoroutine (QuitGameAnimation (nextScene));
    }

    public static string GetComboAchivement () {
        return "YOUR_COMBO_ACHIEVEMENT_ID";
    }

    public string GetThreeLEDAchievementForScene () {
        var achievement = "";
        if (SceneManager.GetActiveScene().name.Equals("Easy")) {
            achievement = "YOUR_EASY_THREE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Medium")) {
            achievement = "YOUR_MEDIUM_THREE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Hard")) {
            achievement = "YOUR_HARD_THREE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Master")) {
            achievement = "YOUR_MASTER_THREE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("HardEndless")) {
            achievement = "YOUR_HARD_ENDLESS_THREE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("EndlessMaster")) {
            achievement = "YOUR_ENDLESS_MASTER_THREE_LED_ACHIEVEMENT_ID";
        }
        return achievement;
    }

    public string GetOneLEDAchievementForScene () {
        var achievement = "";
        if (SceneManager.GetActiveScene().name.Equals("Easy")) {
            achievement = "YOUR_EASY_ONE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Medium")) {
            achievement = "YOUR_MEDIUM_ONE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Hard")) {
            achievement = "YOUR_HARD_ONE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Master")) {
            achievement = "YOUR_MASTER_ONE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("HardEndless")) {
            achievement = "YOUR_HARD_ENDLESS_ONE_LED_ACHIEVEMENT_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("EndlessMaster")) {
            achievement = "YOUR_ENDLESS_MASTER_ONE_LED_ACHIEVEMENT_ID";
        }
        return achievement;
    }

    /// <summary>
    /// Scenes not listed here get an empty id, which callers treat as nothing to report or unlock;
    /// the achievement lookups work the same way.
    /// </summary>
    public string GetStringForScene () {
        var id = "";
        if (SceneManager.GetActiveScene().name.Equals("Easy")) {
            id = "YOUR_EASY_LEADERBOARD_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Medium")) {
            id = "YOUR_MEDIUM_LEADERBOARD_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Hard")) {
            id = "YOUR_HARD_LEADERBOARD_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("Master")) {
            id = "YOUR_MASTER_LEADERBOARD_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("HardEndless")) {
            id = "YOUR_HARD_ENDLESS_LEADERBOARD_ID";
        } else if (SceneManager.GetActiveScene().name.Equals("EndlessMaster")) {
            id = "YOUR_ENDLESS_MASTER_LEADERBOARD_ID";
        }
        return id;
    }

    bool alreadyUploadedToLeaderboard = false;
    private void UploadToLeaderboard () {
        if (alreadyUploadedToLeaderboard)
            return;
        // A score is reported only when the user is signed in, and it is truncated to a whole
        // number. The flag is set only by a successful callback, so a later call such as QuitGame
        // after endGame can retry.
        if (Social.localUser.authenticated) {
            var id = GetStringForScene();
            if (id.Equals(""))
                return;
            Social.ReportScore((long)score, id, (bool success) => {
                if (success) {
                    alreadyUploadedToLeaderboard = true;
                }
            });
        }
    }

    public void ShowLeaderboard () {
        PlayGamesSignin.ShowLeaderboards(GetStringForScene());
    }

    void HandleShowResult (ShowResult result) {
        switch (result) {
		case ShowResult.Finished:
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
        finishQuit("");
    }

    void finishQuit(string nextScene) {
        if (nextScene.Equals(""))
            nextScene = "Menu3";
        quitting = false;
        SceneManager.LoadScene(nextScene);
    }

    static void SetTextAlpha(Text text, float alpha) {
        var color = text.color;
        color.a = alpha;
        text.color = color;
    }

    IEnumerator FadeUIAnimtaion() {
        // The LED strips zero at once and the four texts fade over 0.5 s. The texts are then
        // blanked, because their alpha may not reach zero.
        var fadeStart = Time.time;
        var fadeTime = 0.5f;
        foreach (var led in LEDScoreBubbles) {
            led.HardSetPerc(0);
        }

        while (Time.time - fadeStart < fadeTime) {
            float alpha = 1f - (Time.time - fadeStart) / fadeTime;
            SetTextAlpha(Score, alpha);
            SetTextAlpha(Power, alpha);
            SetTextAlpha(Combo, alpha);
            SetTextAlpha(ScoreLabel, alpha);
            yield return null;
        }
        Score.text = "";
        Power.text = "";
        Combo.text = "";
        ScoreLabel.text = "";
        yield return null;
    }

    bool uiCleared = false;

    public void ClearUI() {
        // The flag is set before the fade so the Set methods stop writing to the HUD during it.
        uiCleared = true;
        StartCoroutine(FadeUIAnimtaion());
    }

    IEnumerator EndGameAnimation() {
        float alpha = 0;
        float dAlpha = .1f;
        BlackOverlay.gameObject.SetActive(true);
        // The overlay rises 0.1 every 0.1 s, about one second. It is then set to exactly 1,
        // because the loop exits only once alpha passes 1.
        while (alpha <= 1) {
            yield return new WaitForSeconds(0.1f);
            alpha += dAlpha;
            BlackOverlay.color = new Color(0, 0, 0, alpha);
        }
        BlackOverlay.color = new Color(0, 0, 0, 1);

        endScoreHandling();
        foreach (var bubble in EndScoreBubbles) {
            bubble.gameObject.SetActive(true);
        }
        float tempScore = 0;
        float scoreDt = 20;
        EndScore.text = "" + tempScore;
        // The score counts up by 20 per tick and lands exactly on the final value. Example: score
        // 45 shows 0, 20, 40, 45.
        while (tempScore < score) {
            if (score - tempScore > scoreDt) {
                tempScore+= scoreDt;
            }
            else {
                tempScore = score;
            }
            EndScore.text = "" + tempScore;
            endScoreBubbles(tempScore);
            yield return new WaitForSeconds(0.01f);
        }

        if (Lost) {
            LoseGameAnimation();
        } else {
            winGameAnimation();
        }
    }

    /// <summary>
    /// This walks the goals like setScoreBubbles, but for the end-screen bubbles, using HardSetPerc
    /// and the counted-up score.
    /// </summary>
    void endScoreBubbles(float curScore) {
        for (int i = 0; i < ScoreGoals.Count; i++) {
            if ((curScore < ScoreGoals[i]) && (i == 0 || (curScore > ScoreGoals[i - 1]))) {
                if (i == 0) {
                    EndScoreBubbles[i].HardSetPerc(curScore / ScoreGoals[i]);
                } else {
                    if (EndScoreBubbles[i - 1].AnimationFinished()) {
                        EndScoreBubbles[i].HardSetPerc((curScore - ScoreGoals[i - 1]) / (ScoreGoals[i] - ScoreGoals[i - 1]));
                    } else {
                        break;
                    }
                }
                EndScoreBubbles[i].SetActive(true);
            } else if (curScore >= ScoreGoals[i]) {
                EndScoreBubbles[i].HardSetPerc(1);
                EndScoreBubbles[i].SetActive(true);
            } else {
                EndScoreBubbles[i].SetActive(false);
            }
        }
    }

    private void endScoreHandling() {
        EndScore.gameObject.SetActive(true);
        EndScoreLabel.gameObject.SetActive(true);
    }

    private void winGameAnimation() {
        Score.gameObject.SetActive(false);
        Restart2.gameObject.SetActive(true);
        Continue.gameObject.SetActive(true);
    }

    private void LoseGameAnimation() {
        Restart.gameObject.SetActive(true);
        // In HelpScene the live score stays visible.
        if ("HelpScene" != SceneManager.GetActiveScene().name) {
            Score.gameObject.SetActive(false);
            EndScore.gameObject.SetActive(true);
        }
    }

    int getLEDCount() {
        // Counts the goals the score strictly exceeds. Example: goals 100, 250, 500 with score 300
        // give 2, and score 100 gives 0.
        for (int i = ScoreGoals.Count - 1; i >= 0; i--) {
            if (score > ScoreGoals[i]) {
                return i + 1;
            }
        }
        return 0;
    }
   
    public bool NewHighScore = false;
    /// <summary>
    /// Achievements and the leaderboard come first, then the exit slides, end paper setup and the
    /// HUD fade. Tutorial2 skips SetEndScore.
    /// </summary>
    private void endGame(bool newLevel) {
        ScoreAchivements();
        UploadToLeaderboard();
        QuitAniationOnly();
        if (NewHighScore)
            EndPaper.NewHighScore();
        if (SceneManager.GetActiveScene().name != "Tutorial2") {
            EndPaper.SetEndScore(score, getLEDCount());
        }
        ClearUI();
        EndPaper.PlayEndgameAnimation(newLevel);
        StartCoroutine(EndGameAnimation());
    }

    /// <summary>
    /// Lost must be set before endGame, because EndGameAnimation reads it at its end to pick the
    /// buttons.
    /// </summary>
    public void WinGame(bool newLevel) {
        Lost = false;
        endGame(newLevel);
    }

    public void LoseGame() {
        Lost = true;
        endGame(false);
    }

    public void RestartGame() {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
