using UnityEngine;

/// <summary>
/// One per game scene; shows the points a node just gave.
/// </summary>
public class ScoreFlourishManager : MonoBehaviour
{
	public ScoreFlourish Flourish;

	private static ScoreFlourishManager manager = null;

	public static ScoreFlourishManager GetManager()
	{
		return manager;
	}

	void Start()
	{
		manager = this;
	}

	public void CelebrateScore(int score, int seconds)
	{
		Flourish.Show(score, seconds);
	}
}
