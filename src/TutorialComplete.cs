using UnityEngine;

public class TutorialComplete : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Marks the tutorial as played and saves at once when this object starts.
		GameSaveState.SingleGameState.TutorialPlayed = true;
		GameSaveState.SingleGameState.SaveGameDefault ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
