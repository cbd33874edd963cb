using UnityEngine;

/// <summary>
/// A fork: while the player is on it, a click above the node picks the top branch and a click
/// below it the bottom one.
/// </summary>
public class SwitchNode : BaseNode {
	public Transform entry;
	public PathObject TopPath;
	public PathObject BottomPath;

	private PathObject picked;

	void Start () {
		player = FindObjectOfType<ElectricSprite>();
	}

	void Update () {
		CheckIfShouldDie();

		if (player.Lost()) return;

		if (PlayerIsOn && Input.GetMouseButtonDown(0) && InputCheck()) {
			Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			picked = p.y > transform.position.y ? TopPath : BottomPath;
		}
	}

	public override PathObject GetPath() {
		return picked;
	}
}
