/*
 * Represents one hint in the HintSystem sequence. FadeIn activates it and shows its container
 * after DelayAfter seconds. Plain input closes it unless RequireSolution is set, in which case
 * only passing through a node does. Closing deactivates the panel and asks hintSystem to show the
 * next hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintPanel : MonoBehaviour
{
    public float FadeEndOpacity;
    public float FadeInSpeed;
    public float FadeOutSpeed;
    public float FadeInIter;
    public float FadeOutIter;
    public float DelayAfter;
    public bool RequireSolution;
    public bool ContinueTime;
    public bool NoFade;

    public HintSystem hintSystem;
    public GameObject HintContainer;

    // Use this for initialization
    protected virtual void Start()
    {
        HintContainer.SetActive(false);
    }

    public virtual void InputDetected()
    {
        if (RequireSolution)
            return;
        FadeOut();
    }

    public virtual void PassedThroughNode()
    {
        if (!RequireSolution)
            return;
        FadeOut();
    }

    public virtual void FadeIn()
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);
        StartCoroutine(FadeInRoutine());
    }

    IEnumerator FadeInRoutine()
    {
        yield return new WaitForSeconds(DelayAfter);
        HintContainer.SetActive(true);
    }

	public virtual void FadeOut()
	{
		// Deactivating also stops a FadeInRoutine that is still waiting.
		gameObject.SetActive(false);
		hintSystem.AdvanceToNextHint();
	}
}
