/*
 * Moves a pooled sprite toward GoalPosition each frame. While it is within range, it enables easy
 * mode, shows Burst and schedules its return to Pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintSpriteMove : MonoBehaviour
{
    public EasyMode EnablingObject;
    public Vector3 GoalPosition;
    public float Velocity;
    /// <summary>
    /// Squared arrival distance, compared against sqrMagnitude so no square root is needed; 0.01
    /// means 0.1 units.
    /// </summary>
    public float GoalDistSqr;
    public ObjectPool Pool;
    public GameObject Burst;

    // Use this for initialization
    void Start()
    {

    }

    void moveCloser()
    {
        Vector3 curPos = transform.position;
        // ClampMagnitude caps each step at Velocity units and lands exactly on the goal when the
        // goal is closer than that.
        transform.position = curPos + Vector3.ClampMagnitude(GoalPosition - curPos, Velocity);
    }

    void reachedGoal()
    {
        EnablingObject.EnableEasyMode();
        Burst.SetActive(true);
        StartCoroutine(ReturnToPool());
    }

    IEnumerator ReturnToPool(){
        // Keeps the burst visible for a quarter second before the object goes back to the pool.
        yield return new WaitForSeconds(0.25f);
        Burst.SetActive(false);
        Pool.returnObject(this.gameObject);
    }


    // Update is called once per frame
    void Update()
    {
        if ((transform.position - GoalPosition).sqrMagnitude > GoalDistSqr)
            moveCloser();
        else
            reachedGoal();
    }
}
