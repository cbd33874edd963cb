/*
 * Plays an intro track, then loops a main and a dark track and crossfades their volumes between
 * them. The first instance becomes the singleton and survives scene loads, while later instances
 * remove their own component. FadeToDark and FadeToLight start waitForFade, which waits until no
 * crossfade is running before crossFade ramps the volumes over CrossfadeTime. The shared fading
 * flag keeps crossfades from overlapping, playingDark records the requested target, and these
 * paths are skipped when the saved Sound setting is off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource IntroMusic;
    public AudioSource MainMusic;
    public AudioSource DarkMusic;

    public float CrossfadeTime;
    public float MaxVolume;
    private bool playingDark;
    private bool fading;
    private static AudioManager Singleton = null;

    void Awake()
    {
        Application.targetFrameRate = 60;
        GameSaveState.SingleGameState.LoadDefault(); // Make sure save state is loaded
    }

    public void FadeToLight()
    {
        if (!GameSaveState.SingleGameState.Sound)
            return;

        // playingDark is set at once, before the fade finishes, so repeated calls in the same
        // direction do not queue a second fade.
        if (!playingDark)
            return;
        StartCoroutine(waitForFade(false));
        playingDark = false;
    }

    public void FadeToDark()
    {
        if (!GameSaveState.SingleGameState.Sound)
            return;

        if (playingDark)
            return;

        StartCoroutine(waitForFade(true));
        playingDark = true;
    }

    IEnumerator MusicCoroutine()
    {
        yield return new WaitForSeconds(.2f);
        PlayMusic();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (Singleton == null) //If no res Singleton
        {
            Singleton = this;
            StartCoroutine(MusicCoroutine());
        }
        else //We have Singleton
        {
            Destroy(this); //Destroy this new singleton
        }
    }

    void PlayMusic()
    {
            IntroMusic.Play();
            // Both loops are scheduled on the audio DSP clock to start when the intro clip ends;
            // the dark track starts silent so it can be faded in later.
            MainMusic.PlayScheduled(AudioSettings.dspTime + IntroMusic.clip.length);
            DarkMusic.PlayScheduled(AudioSettings.dspTime + IntroMusic.clip.length);
            DarkMusic.volume = 0;
            DontDestroyOnLoad(gameObject);
    }

    IEnumerator waitForFade(bool dark)
    {
        if (!GameSaveState.SingleGameState.Sound)
            yield break; 
        while (fading)
        {
            yield return null;
        }
        fading = true;
        
        StartCoroutine(crossFade(dark));
    }

    IEnumerator crossFade(bool dark)
    {
        if (!GameSaveState.SingleGameState.Sound)
            yield break;

        var startTime = Time.time;

        while (Time.time - startTime <= CrossfadeTime)
        {

            // percent runs from 0 toward 1; e.g. with CrossfadeTime 2 and 0.5 seconds elapsed, the
            // rising track is at a quarter of MaxVolume and the falling one at three quarters.
            float percent = (Time.time - startTime) / CrossfadeTime;

            if (dark)
            {
                DarkMusic.volume = (MaxVolume * percent);
                MainMusic.volume = (MaxVolume * (1 - percent));
            } else
            {
                MainMusic.volume = (MaxVolume * percent);
                DarkMusic.volume = (MaxVolume * (1 - percent));
            }


            yield return null;
        }
        fading = false;

        if (dark)
        {
            DarkMusic.volume = MaxVolume;
            MainMusic.volume = 0;
        } else
        {
            MainMusic.volume = MaxVolume;
            DarkMusic.volume = 0;
        }

        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameSaveState.SingleGameState.Sound)
        {
            MainMusic.volume = 0;
            IntroMusic.volume = 0;
        } else
        {
            // While dark, the crossfade owns the main track's volume.
            if (!playingDark)
                MainMusic.volume = MaxVolume;
            IntroMusic.volume = MaxVolume;
        }
    }
}
