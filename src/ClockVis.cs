/*
 * Moves this UI element up and down between BottomY and TopY by Speed units per frame, pausing for
 * BeatTime seconds at each end before reversing.
 */
using UnityEngine;

public class ClockVis : MonoBehaviour
{
    public float TopY;
    public float BottomY;
    public float Speed;
    public float BeatTime;
    private bool movingUp;
    private float lastGoalTime;

    private RectTransform trans;

    // Start is called before the first frame update
    void Start()
    {
        trans = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        updatePos();
    }

    void updatePos()
    {
        // lastGoalTime is only set on reaching an end, so the pause happens there; it starts at 0,
        // so movement begins once BeatTime has passed.
        if (Time.time < (lastGoalTime + BeatTime))
            return;

        var y_pos = trans.localPosition.y;

        if (movingUp)
        {
            // go up
            y_pos += Speed;
            if (y_pos > TopY)
            { //Top
                lastGoalTime = Time.time;
                movingUp = false;
                // Clamping to the end drops any overshoot.
                y_pos = TopY; // TOP
            }

        }
        else
        {
            y_pos -= Speed;
            if (y_pos < BottomY) //Bottom
            {
                lastGoalTime = Time.time;
                movingUp = true;
                y_pos = BottomY; // BOTTOM
            }

        }

        trans.localPosition = new Vector3(trans.localPosition.x, y_pos, trans.localPosition.z);


    }
}
