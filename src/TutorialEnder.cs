/*
 * Loads "Scene2" on a click inside this object's collider. It also loads it when a key is held
 * more than two seconds after the player was last on end1 or end2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialEnder : MonoBehaviour {

	public ElectricSprite player;
	public PathObject end1;
	public PathObject end2;

	float waitTime;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		var mousePos2D = (Vector2)Input.mousePosition;
		var worldPos = (Vector2)Camera.main.ScreenToWorldPoint(mousePos2D);

		if (player.currentPath == end1 || player.currentPath == end2) {
			waitTime = Time.time;
		}
		// waitTime stays 0 until an end path is first reached, which keeps the key branch off
		// until then.
		if ((Time.time - waitTime > 2 && waitTime != 0 && Input.anyKey) || Input.GetMouseButtonDown(0) && GetComponent<Collider2D>().OverlapPoint(worldPos)) {
			SceneManager.LoadScene ("Scene2");
		}
	}
}
