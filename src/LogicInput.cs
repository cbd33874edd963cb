/*
 * Drives the visuals and sounds of an input button from the LogicGate on the same object. Each
 * Update compares that gate's output and fused state with cached copies. On an output change it
 * plays the burst and sound once the player has entered. It starts the burn animation when the
 * gate becomes fused or changes while fused. LogicNode calls updatePlayerActive each frame to
 * report whether the player is on the node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogicInput : MonoBehaviour
{
    public GameObject OnViz;
    public GameObject OffViz;
    public ParticleSystem burst;
    public Transform EntryPosition;
    public AudioSource input;

    public GameObject OnObject;
    public GameObject OnHighlight;
    public GameObject OffHighlight;

    public AudioSource Spark;

    public SpriteRenderer OutlineSprite;
    public ParticleSystem Sparks;

    private bool onBool;
    public GameObject Burn;

    private bool playedOnce;
    private bool PlayerEntered;
    private bool PlayerLeft;

    public bool Example;

    private bool fused;

    void ToggleOn()
    {
        if (PlayerEntered)
        {
            burst.Play();
            input.Play();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        onBool = GetComponent<LogicGate>().GetOutput();
        OnHighlight.SetActive(false);
        OffHighlight.SetActive(false);
    }

    public void updatePlayerActive(bool active)
    {
        // PlayerEntered and PlayerLeft only ever become true, so once the player has been on and
        // then off, the highlights stay hidden for good.
        if (active) {
            PlayerEntered = true;
        }
        if (PlayerEntered && !active) {
            PlayerLeft = true;
        }
        // The first call plays a burst whether or not the player is active.
        if (!playedOnce) {
            burst.Play();
            playedOnce = true;
        }
    }

    IEnumerator fuseAnimation()
    {
        // sometimes the burn animation plays too fast
        // this seems to fix it
        yield return new WaitForSeconds(.1f);
        Sparks.Play();
        OutlineSprite.enabled = false;
        // The burn is rotated only the first time it appears, so repeated fuse animations keep the
        // same random angle.
        if (!Burn.active)
        {
            Burn.transform.Rotate(Vector3.forward, Random.Range(0, 360));
        }
        Burn.SetActive(true);
        Spark.Play();
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        bool newIsOn = GetComponent<LogicGate>().GetOutput();
        bool fuseUpdate = GetComponent<LogicGate>().GetFused();

        // onBool is updated only after these checks, so each change is acted on in exactly one
        // frame.
        if (newIsOn != onBool)
        {
            ToggleOn();

            if (fused)
            {
                StartCoroutine(fuseAnimation());
            }
        }
        // A change in the fused state starts the burn animation once, and fused is then synced.
        if (fused != fuseUpdate)
        {
            StartCoroutine(fuseAnimation());
            fused = fuseUpdate;
        }

        onBool = newIsOn;

        if (PlayerEntered)
        {
            OnHighlight.SetActive(onBool && !PlayerLeft);
            OffHighlight.SetActive(!onBool && !PlayerLeft);
        }

        OnViz.SetActive(onBool);
        OffViz.SetActive(!onBool);

    }
}
