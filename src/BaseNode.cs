/*
 * Abstract MonoBehaviour base for nodes the player passes through; it tracks a per-node combo
 * timer, detects clicks on a node's exit button and destroys path pieces the player has left
 * behind. SetPlayerIsOn records the start time when the player arrives. ComboUpdate then reports
 * the remaining time fraction to the player each call and plays the alert once under 1.5 seconds.
 * ExitComboCheck gives the final verdict on leaving. SetupExit must run before ExitClicked, since
 * it assigns exitButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base node.
/// This is a base class that descends from MonoBehaviour.
/// This base class contains a basic instantiation of how to check input for a UI element
/// </summary>

public abstract class BaseNode : MonoBehaviour {

	public PathObject NextPath;
	public ElectricSprite player;
	public GameObject[] highlights;
	public PrefabWrapper ExitWrapper;
    protected ExitButton exitButton;
	public AudioSource TimerAlert;
	public float ComboTime;
	private float nodeStartTime;

	public bool EasyMode;

	HintSystem Hints;

	protected bool failed = false;
	public abstract PathObject GetPath ();

	protected bool PlayerIsOn = false;

	public PathObject LastPath;

	bool TickingPlayed = false;

	/// <summary>
	/// Inputs the check.
	/// This makes sure the player is not touching any UI elements
	/// </summary>
	public static bool InputCheck() {
		// Any pointer over an EventSystem object or any selected UI object counts as UI input, so
		// the game ignores it.
		if (EventSystem.current.IsPointerOverGameObject () || EventSystem.current.currentSelectedGameObject != null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Exits the clicked.
	/// checks if the player has clicked an exit button for a node
	/// </summary>
	public bool ExitClicked() {
		if (Input.GetMouseButton (0) && InputCheck ()) {
			Vector2 pos = Input.mousePosition;
			Vector2 p = Camera.main.ScreenToWorldPoint(pos);
			// GetMouseButton reports the button as held, so this returns true on every frame the
			// button stays down over the exit collider, not only the first.
			if (exitButton.gameObject.GetComponentInChildren<Collider2D>().OverlapPoint(p)) {
                HintSystem hints = HintSystem.GetHintSystem();
                if (hints != null)
                    hints.InputDetected();
				return true;
			}
		}
		return false;
	}

	public void ExitComboCheck() {
		if (TimerAlert != null) {
			TimerAlert.Stop ();
		}
		// The combo holds only if the node was finished within ComboTime and not failed; e.g.
		// ComboTime 5 left after 3 seconds gives true and a remaining fraction of 0.4.
		player.ComboUpdate (Time.time - nodeStartTime <= ComboTime && !failed);

		player.SetComboTime (1.0f - (Time.time - nodeStartTime) / ComboTime);
	}

	public void ComboUpdate() {
		// While the player's StopTime is set, the start is pushed forward each call, which freezes
		// the elapsed time at zero.
		if (player.StopTime) {
			nodeStartTime = Time.time;
		}

		float timePercent = 1.0f - (Time.time - nodeStartTime) / ComboTime;
		float timeLeft = ComboTime - (Time.time - nodeStartTime);
		// TickingPlayed is never cleared in this class, so the alert plays at most once per node.
		if (timeLeft < 1.5 && !TickingPlayed && TimerAlert != null) {
			TimerAlert.Play();
			TickingPlayed = true;
		}

		// Once past ComboTime the combo is reported lost on every call, and timePercent goes
		// negative.
		if (Time.time - nodeStartTime > ComboTime) {
			player.ComboUpdate(false);
		} 
		player.SetComboTime (timePercent);
	}

    protected void SetupExit()
    {
        if (ExitWrapper == null) return;
        // The unwrapped object must carry an ExitButton component, which receives the EasyMode
        // setting.
        exitButton = ExitWrapper.Unwrap().GetComponent<ExitButton>();
        exitButton.setEasyOutputs(EasyMode, true);
    }

	protected void HighlightOff() {
		foreach (GameObject g in highlights) {
			g.SetActive (false);
		}
	}

	public virtual void DestroyBehind() {
		// Path pieces behind are destroyed first, then this node is hidden and destroyed.
		if (LastPath != null && LastPath.gameObject != null) {
			LastPath.DestroyBehind ();
		}

		gameObject.SetActive (false);
		Destroy (gameObject);	
	}

	protected virtual void CheckIfShouldDie() {
		if (player == null) {
			return;
		}

		// The node and its next path are removed only once the player is more than 50 units to the
		// right of it.
		if (player.transform.position.x > transform.position.x + 50.0f) {
			if (NextPath != null && NextPath.gameObject != null) {
				Destroy (NextPath.gameObject);
			}
			DestroyBehind();
		}
	}

	public virtual void SetPlayerIsOn(bool isOn, ElectricSprite player) {
		// The start time is set only on the change from off to on, so repeated true calls do not
		// restart the timer.
		if (!PlayerIsOn && isOn) {
			nodeStartTime = Time.time;
		}
		PlayerIsOn = isOn;
		this.player = player;
		// On leaving, the path behind the previous node is destroyed, which keeps only the most
		// recent pieces alive.
		if (!PlayerIsOn && LastPath != null && LastPath.lastNode != null) {
			BaseNode lastNode = LastPath.lastNode.GetComponent<BaseNode>();
			if (lastNode != null && lastNode.LastPath != null) {
				lastNode.LastPath.DestroyBehind();
			}
		}
	}
}
