using UnityEngine;

/// <summary>
/// The node the spark waits on when a level starts; taking its exit starts the run.
/// </summary>
public class StartNode : BaseNode {
	public Transform ExitPoint;

	private bool left = false;

	void Start () {
		player = FindObjectOfType<ElectricSprite>();
		SetupExit();
	}

	/// <summary>
	/// Shows the exit open in easy mode once the exit is set up.
	/// </summary>
	public void SetEasyMode(bool easy) {
		EasyMode = easy;
		if (exitButton != null) {
			exitButton.setEasyOutputs(EasyMode, true);
		}
	}

	void Update () {
		CheckIfShouldDie();

		if (player.Lost()) return;

		foreach (GameObject obj in highlights) {
			obj.SetActive(PlayerIsOn);
		}

		if (PlayerIsOn && !left && ExitClicked()) {
			left = true;
			player.Started();
			exitButton.ExitBurst();
		}
	}

	/// <summary>
	/// Null until the exit is taken.
	/// </summary>
	public override PathObject GetPath() {
		if (left) {
			return NextPath;
		}
		return null;
	}
}
