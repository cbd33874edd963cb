/*
 * Drives an exit point's feedback: bursts on exit and on failure, and in easy mode on/off output
 * markers and highlights that follow the node's output. A burst and a sound play when that output
 * flips while the player is on the node. After ExitBurst has run, setEasyOutputs stops changing
 * anything.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour
{
	public ParticleSystem exitIdle;
	public ParticleSystem exitBurst;
	public ParticleSystem failBurst;
	public GameObject OutputOnEasy;
	public GameObject OutputOffEasy;
	public GameObject NodeHighlight;
	public GameObject BlackHighlight;
	public GameObject GreyHighlight;
	public AudioSource OnAudio;
	public AudioSource OffAudio;

	private bool playerIsOn = false;
	private bool exited = false;

	/// <summary>
	/// Starts true, so a first report of false output counts as a change.
	/// </summary>
	private bool currentOutput = true;

	// Use this for initialization
	void Start()
	{
	}
	
	public void UpdateIdle(bool playerIsOn)
	{
		this.playerIsOn = playerIsOn;
	}

	public void ExitBurst()
	{
		exitBurst.Play();
		NodeHighlight.SetActive(false);
		exited = true;

		NodeHighlight.active = false;
		BlackHighlight.active = false;
		GreyHighlight.active = false;
	}

	public void FailBurst()
	{
		failBurst.Play();
	}

	public void setEasyOutputs(bool EasyMode, bool output)
	{
		if (exited)
			return;
		// Returns without touching the highlights when either easy output object is unassigned.
		if (OutputOnEasy == null || OutputOffEasy == null)
			return;
		OutputOnEasy.SetActive(EasyMode && output);
		OutputOffEasy.SetActive(EasyMode && !output);

		NodeHighlight.active = output && EasyMode;
		BlackHighlight.active = !output && EasyMode;
		// Outside easy mode only the grey highlight is shown.
		GreyHighlight.active = !EasyMode;

		// The new output is recorded even when no effect plays, so a flip that happens while the
		// player is away stays silent.
		if (currentOutput != output)
		{
			if (EasyMode && playerIsOn)
			{
				if (output)
				{
					exitBurst.Play();
					OnAudio.Play();
				}
				else
				{
					FailBurst();
					OffAudio.Play();
				}
			}
			currentOutput = output;
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}
