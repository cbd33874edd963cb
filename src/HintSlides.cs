/*
 * Shows Slides one at a time; once advanced past the last slide, it hands control to the hint
 * system as if input were detected.
 */
using System.Collections.Generic;
using UnityEngine;

public class HintSlides : MonoBehaviour
{

    public List<GameObject> Slides;

    public HintSystem HS;

    int index = 0;

    // Use this for initialization
    void Start()
    {
        foreach(GameObject s in Slides){
            s.SetActive(false);
        }
        // Needs at least one slide.
        Slides[0].SetActive(true);
    }

    public void Advance() {
        index++;
        if (index - 1 < Slides.Count) 
            Slides[index - 1].SetActive(false);
        // Example: with three slides, advancing from index 2 hides slide 2, finds 3 not below the
        // count and calls HS.InputDetected; any later call does the same.
        if (index < Slides.Count)
            Slides[index].SetActive(true);
        else
            HS.InputDetected();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
