/*
 * Follows the same leaving pattern as the other nodes, except that exiting inverts the player
 * before the node counts as completed; GetPath returns the path captured at exit.
 */
using UnityEngine;

public class Inverter : BaseNode
{
	public Transform EntryPoint;
	public Transform ExitPoint;
	private PathObject passedNextPath;
	public AudioSource LeavingSound;
	public ParticleSystem exitBurst;

	private bool left;

	// Use this for initialization
	void Start()
	{
		player = FindObjectOfType<ElectricSprite>();
		SetupExit();
	}

	// Update is called once per frame
	void Update()
	{
		CheckIfShouldDie();

		if (player.Lost())
			return;

		foreach (GameObject g in highlights)
			g.SetActive(PlayerIsOn);

		if (PlayerIsOn)
		{
			if (ExitClicked())
			{

				passedNextPath = NextPath;
				// left limits the inversion to one per node, since a second inversion would undo
				// the first.
				if (!left)
				{
					player.Invert();
					player.CompletedNode();
					exitButton.ExitBurst();
					exitBurst.Play();

					LeavingSound.Play();
					left = true;
				}
			}
		}		
	}

	public override PathObject GetPath()
	{
		return passedNextPath;
	}
}
