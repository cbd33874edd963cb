using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboTimerVert : MonoBehaviour
{
    public Color LEDOn;
    public Color LEDOff;
    public List<Image> LEDS;
    // between ~1 and 0
    private float timeLeft;

    public void SetTime(float timePercent)
    {
        // Once 0 is reached, it stays at 0 until a full value of 1 arrives.
        if ((timeLeft != 0) || ((timeLeft == 0) && (timePercent == 1))) // Don't try and diplay 0 after it has? 
            timeLeft = timePercent;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < LEDS.Count; i++)
        {
            // LED i is lit only while timeLeft is above i/Count; with 4 LEDs, 0.5 lights LEDs 0
            // and 1.
            if (timeLeft <= (float)i / LEDS.Count)
            {
                LEDS[i].color = LEDOff;
            }
            else
            {
                LEDS[i].color = LEDOn;
            }
        }
    }
}
