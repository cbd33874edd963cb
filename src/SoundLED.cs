using UnityEngine;

/// <summary>
/// Lights the sound indicator while sound is on.
/// </summary>
public class SoundLED : MonoBehaviour {

	public LEDScore score;
	bool LastValue;

	// Use this for initialization
	void Start () {
		LastValue = GameSaveState.SingleGameState.Sound;	
	}
	
	// Update is called once per frame
	void Update () {
		if (GameSaveState.SingleGameState.Sound) {
			// Replays the LED animation only when sound has just been switched back on.
			if (LastValue != GameSaveState.SingleGameState.Sound) {
			score.ClearPlay ();
		}
			score.SetPercent(1);
		} else {
			score.SetPercent(0);
		}
		LastValue = GameSaveState.SingleGameState.Sound;
	}
}
