/*
 * A path segment that holds waypoints and links to the nodes before and after it. A follower walks
 * it through AdvancePosition and GetNextPosition. DestroyBehind asks the previous node to destroy
 * what lies behind it and then removes this segment.
 */
using UnityEngine;

public class PathObject : MonoBehaviour {

    public Transform[] NewPositions;
    /// <summary>
    /// The last waypoint returned; it is returned again once the index passes the end of the array.
    /// </summary>
    private Vector2 currentPosition = Vector2.zero;
    private int currentPositionIndex = 0;

    public GameObject nextNode;
    public GameObject lastNode;

    public Transform nextPosition;
    public Transform startPosition;
    public bool VictoryLap;

    void Start () {
        if (NewPositions.Length > 0) {
            currentPosition = new Vector2(NewPositions[0].position.x, NewPositions[0].position.y);
        }
    }

    public void DestroyBehind() {
        if (lastNode != null) {
            BaseNode node = lastNode.GetComponent<BaseNode>();

            if (node != null) {
                node.DestroyBehind();
            }
        }
        // Deactivated first, so it is hidden for the rest of the frame before the deferred Destroy
        // takes effect.
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
    // Update is called once per frame
    void Update () {
		
	}

    public GameObject getNextNode() {
        return nextNode;
    }

    public bool AdvancePosition() {
        ++currentPositionIndex;
        // Returns true up to one step beyond the last waypoint. Example: with 3 waypoints, indices
        // 1, 2 and 3 give true and 4 gives false.
        return (currentPositionIndex <= NewPositions.Length);
    }

    public Vector2 GetNextPosition() {
        if (currentPositionIndex < NewPositions.Length) {
            currentPosition = new Vector2(NewPositions[currentPositionIndex].position.x, NewPositions[currentPositionIndex].position.y);
            return currentPosition;
        }
        // Past the end, it keeps returning the final waypoint.
        return currentPosition;
    }

    public bool AtLastPosition() {
        // With zero waypoints this is never true, since the index starts at 0 and only grows.
        return currentPositionIndex == NewPositions.Length - 1;
    }
}
