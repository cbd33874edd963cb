/*
 * Guides the player through a sequence of nodes. Each PassedThroughNode call marks the current
 * highlight, hides its label and blinks the next one, showing the next label a second later. The
 * panel fades out once PassThroughTotal passes are counted, and input is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GateHintPanel : HintPanel
{
    public int PassThroughTotal;
    private int passThroughCount;
    public List<HintHighlight> highlights;
    public List<GameObject> Lables;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        highlights[0].Blink();
        Lables[0].active = true;
    }

    public override void InputDetected()
    {

    }

    IEnumerator ActivateLater (GameObject activate)
    {
        yield return new WaitForSeconds(1);
        activate.active = true;
    }

    void AdvanceHint()
    {
        highlights[passThroughCount].Highlight();
        Lables[passThroughCount].active = false;

        // This check stops at the last highlight, so no entry past the list's end is read.
        if (highlights.Count > passThroughCount + 1)
        {
            highlights[passThroughCount+1].Blink();
            StartCoroutine(ActivateLater(Lables[passThroughCount+1]));
        }
    }

    public override void PassedThroughNode()
    {
        AdvanceHint();

        passThroughCount++;

        if (passThroughCount >= PassThroughTotal)
        {
            FadeOut();
        }
    }

}
