/*
 * Runs hint panels in list order: Start shows the first one, registers the static instance and
 * gives every panel a back-reference. Panels call AdvanceToNextHint as they close. InputDetected
 * and PassedThroughNode forward to the current panel, which decides whether to close. The Old*
 * methods and the fade coroutines form a separate flow that fades the panel image's alpha itself,
 * pauses or resumes the player's time and advances the index after fading out, guarded by the
 * Break and FadingOut flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintSystem : MonoBehaviour
{
    public List<HintPanel> Hints;

	/// <summary>
	/// Index of the hint on screen; once it reaches Hints.Count, every forwarding method does
	/// nothing.
	/// </summary>
	private int currentImage = 0;
	public float FadeSpeed;
	public float StartDelay;
	public float FadeIter;
	public float FadeEnd;
	private ElectricSprite player;
	public float BetweenDelay;
	/// <summary>
	/// Set when a fade-out starts so that a running fade-in loop stops.
	/// </summary>
	bool Break = false;
	/// <summary>
	/// Blocks a second fade-out of the same hint while one is running.
	/// </summary>
	bool FadingOut = false;

    /// <summary>
    /// Null until Start runs.
    /// </summary>
    private static HintSystem singleton = null;
    public static HintSystem GetHintSystem() {
        return singleton;
    }

    // Use this for initialization
    void Start()
	{
        Hints[currentImage].FadeIn();
        singleton = this;
        player = FindObjectOfType<ElectricSprite>();
        // Panels need this reference before they close, since FadeOut calls
        // hintSystem.AdvanceToNextHint.
        foreach(HintPanel h in Hints){
            h.hintSystem = this;
        }
	}

    public void AdvanceToNextHint()
    {
        // A null entry gets no FadeIn, so nothing calls this again and the sequence stops there.
        currentImage++;
        if (Hints.Count > currentImage && Hints[currentImage] != null)
            Hints[currentImage].FadeIn();
    }

    public void InputDetected()
    {
        if (Hints.Count > currentImage && Hints[currentImage] != null)
            Hints[currentImage].InputDetected();
    }

	public void OldInputDetected()
	{
		if (currentImage >= Hints.Count || FadingOut)
			return;
		// In the old flow, plain input ends only hints that do not require a solution.
		HintPanel h = Hints[currentImage].GetComponent<HintPanel>();
		if (h.RequireSolution)
			return;
		// Stops FadeImageIn, resumes time and fades the hint out.
		Break = true;
		player.SetStopTime(false);
		StartCoroutine(FadeImageOut());
	}

    public void PassedThroughNode(){
        if (Hints.Count > currentImage && Hints[currentImage] != null)
            Hints[currentImage].PassedThroughNode();
    }

	public void OldPassedThroughNode()
	{
		if (currentImage >= Hints.Count || FadingOut)
			return;
		HintPanel h = Hints[currentImage].GetComponent<HintPanel>();
		if (!h.RequireSolution)
			return;
		Break = true;
		player.SetStopTime(false);
		StartCoroutine(FadeImageOut());
	}

	IEnumerator StartAfterDelay(float Delay)
	{
		yield return new WaitForSeconds(Delay);
		StartCoroutine(FadeImageIn());
	}

	IEnumerator FadeImageIn()
	{
		if (currentImage >= Hints.Count)
			yield break;
		Hints[currentImage].gameObject.SetActive(true);
		float FadeOpacity = FadeEnd;
		float FadeInIteration = FadeIter;
		float FadeInSpeed = FadeSpeed;
		HintPanel hp = Hints[currentImage].GetComponent<HintPanel>();
		// Time stops while the hint is shown unless the panel has ContinueTime.
		player.SetStopTime(!hp.ContinueTime);
		if (hp != null)
		{
			FadeOpacity = hp.FadeEndOpacity;
			FadeInIteration = hp.FadeInIter;
			FadeInSpeed = hp.FadeInSpeed;
		}
		// Alpha rises by FadeInIteration every FadeInSpeed seconds and is clamped to FadeOpacity,
		// so the loop condition stays true. After reaching full opacity, the loop keeps reapplying
		// that alpha until Break is set, the panel has no image, or the panel uses NoFade.
		for (float i = 0; i <= FadeOpacity && !Break; )
		{
			i += FadeInIteration;
			i = Mathf.Clamp(i, 0, FadeOpacity);
            if (!hp.NoFade && Hints[currentImage] != null && Hints[currentImage].GetComponentInChildren<Image>() != null)
            {
                Color c = Hints[currentImage].GetComponentInChildren<Image>().color;
                c.a = i;
                Hints[currentImage].GetComponentInChildren<Image>().color = c;
                yield return new WaitForSeconds(FadeInSpeed);
            }
            else
				break;
		}
	}

	IEnumerator FadeImageOut()
	{
		if (currentImage >= Hints.Count)
			yield break;
		FadingOut = true;
		float FadeOutIteration = FadeIter;
		float FadeOutSpeed = FadeSpeed;
		float afterDelay = BetweenDelay;
		HintPanel hp = Hints[currentImage].GetComponent<HintPanel>();
		if (hp != null)
		{
			FadeOutIteration = hp.FadeOutIter;
			FadeOutSpeed = hp.FadeOutSpeed;
			afterDelay = hp.DelayAfter;
		}
        if (!hp.NoFade && Hints[currentImage] != null && Hints[currentImage].GetComponentInChildren<Image>() != null)
		{
			Color c = Hints[currentImage].GetComponentInChildren<Image>().color;	
			float a = c.a;
			// Example: alpha 0.8 with FadeOutIter 0.3 steps to 0.5, then 0.2, then 0, waiting
			// FadeOutSpeed seconds after each step.
			while (a > 0)
			{
				a -= FadeOutIteration;
				a = Mathf.Clamp(a, 0, 1);
				c = Hints[currentImage].GetComponentInChildren<Image>().color;
				c.a = a;
				Hints[currentImage].GetComponentInChildren<Image>().color = c;
				yield return new WaitForSeconds(FadeOutSpeed);						
			}
		}
		
		Hints[currentImage].gameObject.SetActive(false);
		
		// Advances the index and clears the flags before scheduling the next fade-in after the
		// panel's DelayAfter.
		currentImage++;
		Break = false;
		FadingOut = false;
		StartCoroutine(StartAfterDelay(afterDelay));
	}

	// Update is called once per frame
	void Update()
	{

	}
}
