using System.Collections;
using UnityEngine;

/// <summary>
/// A tutorial highlight that blinks until it is marked, then stays on.
/// </summary>
public class HintHighlight : MonoBehaviour
{
	public GameObject HighlightObject;
	public float BlinkTime = 0.5f;

	public void Blink()
	{
		StopAllCoroutines();
		StartCoroutine(blinkRoutine());
	}

	public void Highlight()
	{
		StopAllCoroutines();
		HighlightObject.SetActive(true);
	}

	IEnumerator blinkRoutine()
	{
		while (true)
		{
			HighlightObject.SetActive(!HighlightObject.active);
			yield return new WaitForSeconds(BlinkTime);
		}
	}
}
