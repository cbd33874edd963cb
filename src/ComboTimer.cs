using UnityEngine;
using UnityEngine.UI;

public class ComboTimer : MonoBehaviour {

	public Image LightCombo;

	float timeLeft;

	// Use this for initialization
	void Start () {
		
	}

	public void SetTime(float timePercent) {
		// Once exactly 0, the value stays frozen until a full 1.0 arrives; the starting value is
		// also 0.
		if (timeLeft != 0 || (timeLeft == 0 && timePercent == 1.0f)) {
			timeLeft = timePercent;
		}

	}
	// Update is called once per frame
	void Update () {
		LightCombo.fillAmount = timeLeft;
	}
}
