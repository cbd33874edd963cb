/*
 * A node that, when the player on it clicks exit, captures NextPath for GetPath and runs a
 * one-time leaving sequence. The helper sprite flies to the player's hint object and grants a hint
 * on arrival. The node then counts as completed, exit effects and sound play, and a combo check
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Inductor : BaseNode
{
	public Transform EntryPoint;
	public Transform ExitPoint;
	/// <summary>
	/// Null until exit is clicked, so GetPath returns null before then.
	/// </summary>
	private PathObject passedNextPath;
    public GameObject HelperSprite;
    public AudioSource LeavingSound;
	public ParticleSystem exitBurst;

	/// <summary>
	/// Keeps the leaving effects and the hint to one run, even if exit is clicked again.
	/// </summary>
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
		// Runs before the loss check, so it still happens after the player has lost.
		CheckIfShouldDie();

		if (player.Lost())
			return;

		foreach (GameObject g in highlights)
			g.SetActive(PlayerIsOn);

		if (PlayerIsOn)
		{
			ComboUpdate();

			if (ExitClicked())
			{
				passedNextPath = NextPath;
				if (!left)
				{
                    
                    SendHintToUI();
					player.CompletedNode();
					exitButton.ExitBurst();
					exitBurst.Play();

					LeavingSound.Play();
					ExitComboCheck();
					left = true;
				}
			}
		}		
	}

    public void SendHintToUI(){
        Animator anim = HelperSprite.GetComponent<Animator>();
        // Stops the Animator before the coroutine takes over the sprite's position.
        anim.enabled = false;
        StartCoroutine(GetToPlayer());
    }

    IEnumerator GetToPlayer()
    {
        while(true){
            Vector3 position = HelperSprite.transform.position;
            Vector3 target = player.HintObject.transform.position;
            // Moves up to 0.4 units per physics step and rereads the target each step, so the
            // sprite follows a moving hint object.
            HelperSprite.transform.position = position + Vector3.ClampMagnitude(target - position, 0.4f);
            // A squared distance of 0.0005 is about 0.022 units.
            if ((HelperSprite.transform.position - target).sqrMagnitude < 0.0005f)
            {
                HelperSprite.SetActive(false);
                player.AddHint();
                break;
            }
            yield return new WaitForFixedUpdate();
        }
    }

	public override PathObject GetPath()
	{
		return passedNextPath;
	}
}
