using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text that shows a scored amount for a while, then hides.
/// </summary>
public class ScoreFlourish : MonoBehaviour
{
	public Text Text;

	private float hideTime;

	public void Show(int score, float seconds)
	{
		Text.text = "+" + score;
		hideTime = Time.time + seconds;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.time >= hideTime)
			gameObject.SetActive(false);
	}
}
