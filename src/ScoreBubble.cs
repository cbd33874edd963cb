using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bubble whose fill image moves toward one goal's percent over a few frames.
/// </summary>
public class ScoreBubble : MonoBehaviour
{
	public Image Fill;
	public float Speed = 0.05f;

	private float target;

	public void SetPercent(float percent)
	{
		target = percent;
	}

	public void HardSetPerc(float percent)
	{
		target = percent;
		Fill.fillAmount = percent;
	}

	public bool AnimationFinished()
	{
		return Fill.fillAmount == target;
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	void Update()
	{
		if (Mathf.Abs(target - Fill.fillAmount) <= Speed)
			Fill.fillAmount = target;
		else
			Fill.fillAmount += Mathf.Sign(target - Fill.fillAmount) * Speed;
	}
}
