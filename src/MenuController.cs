/*
 * Drives a main menu that slides one container (MenuMovement) between stored screen offsets, marks
 * level entries as available from the save state, and loads a chosen scene after sliding the
 * container off screen. MoveToMenu starts every slide: it records menuIndex, stops every
 * coroutine, hides both blinking messages and restarts MoveToPosition along with any pending spark
 * coroutines. The moving flag is set while a slide runs and holds back SparkMenuItem, so items
 * spark only once the menu has stopped. InitMenu reads the save, clears each MenuObject and then
 * activates or queues it. ClearSave calls InitMenu at once, while UnlockAllLevels defers it until
 * a slide ends on index 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuController : MonoBehaviour {
    public GameObject  MusicDisplayON;
    public GameObject  MusicDisplayOFF;
    public GameObject  MenuMovement;
    public GameObject  SaveClearMessage;
    /// <summary>
    /// Static, so it survives scene loads. The first Start in the process skips the slide-in; every
    /// later Start places the container below the screen and slides it up.
    /// </summary>
    private static bool firstStart =true;

    public List<Vector2> MenuPositions;
    public Animator startAnimation;



    /// <summary>
    /// An index into MenuPositions, or -1 while sliding out to load NextScene, or -2 while sliding
    /// in after a return. The Play methods act only when it is 0.
    /// </summary>
    private int menuIndex;

    public List<MenuObject> LevelObjects;

    /// <summary>
    /// True while MoveToPosition runs; SparkMenuItem waits for it to clear.
    /// </summary>
    private bool moving = false;

    public AudioSource SparkAudio;
    public AudioSource ClearSaveSound;

    public GameObject LvlUnlockMessage;
    public AudioSource LvlUnlockSound;

    bool ClearShowing = false;
    bool LvlShowing = false;

    /// <summary>
    /// A scene path stored by a Play method before it calls MoveToMenu(-1). It is loaded when the
    /// outward slide finishes.
    /// </summary>
    private string NextScene;
    /// <summary>
    /// Set by UnlockAllLevels, so InitMenu runs again the next time a slide ends on index 0.
    /// </summary>
    private bool levelsUnlocked;
    /// <summary>
    /// Items whose spark coroutine has not finished. They are kept so MoveToMenu can restart them
    /// after StopAllCoroutines.
    /// </summary>
    private List<MenuObject> pendingSparks = new List<MenuObject>();

    /// <summary>
    /// Accepts -1 (load scene) besides valid indices; -2 is only set from Start. Stopping all
    /// coroutines also cancels message blinks, so both flags are reset here, and pending sparks,
    /// so they are started again.
    /// </summary>
    public void MoveToMenu(int i) {
        // The check has no lower bound, so only -1 or a valid index should be passed. Escape
        // handling in Update never goes below 0.
        if (i < MenuPositions.Count || i == -1) {
            menuIndex = i;
            StopAllCoroutines();

            ClearShowing = false;
            SaveClearMessage.SetActive(false);

            LvlShowing = false;
            LvlUnlockMessage.SetActive(false);


            StartCoroutine(MoveToPosition());
            // A copy is iterated because SparkMenuItem removes its item from the list when it
            // finishes.
            foreach (MenuObject o in pendingSparks.ToArray())
                StartCoroutine(SparkMenuItem(o));

        }
    }

    /// <summary>
    /// Eases the container toward the target for menuIndex. Each step is a fraction of the
    /// remaining distance, floored at a minimum. It is scaled by Time.deltaTime * 60, so the rate
    /// is set per 60 Hz frame at any frame rate. At the end the container snaps to the exact
    /// target.
    /// </summary>
    IEnumerator MoveToPosition() {

        moving = true;
        if(menuIndex == -1) {
            Vector3 goalPos = new Vector3(0, -1600, 0);
            Vector3 pos = MenuMovement.transform.localPosition;

            // Branch -1 moves 2.5% of the remaining vector per 60 Hz frame, and at least 20 units.
            // From the origin the first step is 1600 * 0.025 = 40. Below 800 units of distance the
            // floor of 20 applies. The loop stops within 200 units and then snaps.
            while (Mathf.Abs((goalPos - pos).magnitude)  > 200 ) {
                Vector3 add = (goalPos - pos) * 0.025f;
                float minAdd = 20f;
                if (add.magnitude < minAdd) add = minAdd * add.normalized;
                pos += add * Time.deltaTime * 60.0f;
                MenuMovement.transform.localPosition = pos;
                yield return new WaitForEndOfFrame();
            }

            pos = goalPos;
            MenuMovement.transform.localPosition = pos;
           


            SceneManager.LoadScene(NextScene);
            moving = false;
        }
        else
        if (menuIndex == -2) {

            float goalPos = 0.0f;
            Vector3 pos = MenuMovement.transform.localPosition;

            // Branch -2 moves only along y, upward from -1600 toward 0. It tests the signed
            // difference, so it ends once it is within 20 units below 0. It then snaps and sets
            // menuIndex to 0.
            while ((goalPos - pos.y) > 20) {
                float add = (goalPos - pos.y) * 0.025f;
                float minAdd = 20f;
                if (Mathf.Abs(add) < minAdd) add = minAdd * Mathf.Sign(add);
                pos.y += add * Time.deltaTime * 60.0f;
                MenuMovement.transform.localPosition = pos;
                yield return new WaitForEndOfFrame();
            }

            pos.y = goalPos;
            MenuMovement.transform.localPosition = pos;
            menuIndex = 0;
            moving = false;

        } else {

            Vector3 pos = MenuMovement.transform.localPosition;

            // Loops until both axes are within 2 units of MenuPositions[menuIndex]. Each axis
            // steps 10% of its own gap per 60 Hz frame.
            while (Mathf.Abs(MenuPositions[menuIndex].x - pos.x) > 2 ||
                   Mathf.Abs(MenuPositions[menuIndex].y - pos.y) > 2 ) {
                float add = (MenuPositions[menuIndex].x - pos.x) * 0.1f;
                float minAdd = 2f;
                // The 2-unit floor applies only to positive gaps (add > 0.001). Movement in the
                // negative direction slows steadily and relies on the 2-unit tolerance to end.
                // Example: a gap of 10 gives add 1, raised to 2; a gap of -10 stays at -1.
                if (Mathf.Abs(add) < minAdd && add > 0.001f) add = minAdd * Mathf.Sign(add);
                pos.x += add * Time.deltaTime * 60.0f;
                MenuMovement.transform.localPosition = pos;
                
                add = (MenuPositions[menuIndex].y - pos.y) * 0.1f;
                if (Mathf.Abs(add) < minAdd && add > 0.001f) add = minAdd * Mathf.Sign(add); 
                pos.y += add * Time.deltaTime * 60.0f;
                MenuMovement.transform.localPosition = pos;

                yield return new WaitForEndOfFrame();
            }

            pos.x = MenuPositions[menuIndex].x;
            pos.y = MenuPositions[menuIndex].y;
            MenuMovement.transform.localPosition = pos;

            moving = false;
        }

        // This is the deferred refresh after UnlockAllLevels. Entries are rebuilt only when a
        // slide ends on index 0. The -2 branch also qualifies, because it sets menuIndex to 0
        // first.
        if (menuIndex == 0 && levelsUnlocked)
        {
            InitMenu();
            levelsUnlocked = false;
        }
    }

    // Use this for initialization
    void Start() {
        NextScene = string.Empty;
        if (firstStart) {
            firstStart = false;
        } else {

            // Returning to the menu: the container starts 1600 units below and slides up through
            // the -2 branch.
            MenuMovement.transform.localPosition = new Vector3(0, -1600, 0);
            menuIndex = -2;
            moving = true;
            StartCoroutine(MoveToPosition());
        }
        // Runs after the slide has started, so sparks queued by InitMenu wait for moving to clear.
        InitMenu();
    }

    /// <summary>
    /// Yields each frame until no slide runs, then activates the item with sparks and removes it
    /// from pendingSparks. SparkAudio restarts only when it is not already playing, so sparks that
    /// land together make one sound.
    /// </summary>
    IEnumerator SparkMenuItem(MenuObject obj) {
        while (moving) {
            yield return null;
        }
        obj.Activate(true);
        pendingSparks.Remove(obj);
        if (!SparkAudio.isPlaying) SparkAudio.Play();

    }



    /// <summary>
    /// Rebuilds the entries from the save. Every entry is cleared first, and nothing is shown until
    /// the tutorial has been played.
    /// </summary>
    private void InitMenu() {
        GameSaveState save = GameSaveState.SingleGameState;
        save.LoadDefault();
        int currentLevel = save.CurrentLevel;
        int lastLevel = save.LastLevel;
       

        foreach (MenuObject o in LevelObjects) {
            o.Clear();
        }
        pendingSparks.Clear();

        if (!(save.TutorialPlayed)) {
            return;
        }

        foreach( MenuObject obj in LevelObjects) {

            // Level 0 is always shown and sparks until EasySparked is set. Other levels spark if
            // newly reached (above LastLevel and at most CurrentLevel), and they appear without
            // sparks if at or below LastLevel. Example: lastLevel 2 and currentLevel 4 give levels
            // 1–2 without sparks, 3–4 with sparks, and 5 and up hidden.
            if( obj.LevelIndex == 0)
            {

                if (save.EasySparked) obj.Activate();
                else
                {
                    pendingSparks.Add(obj);
                    StartCoroutine(SparkMenuItem(obj));
                }
            }
            else if (obj.LevelIndex <= currentLevel && obj.LevelIndex > lastLevel ) {
                pendingSparks.Add(obj);
                StartCoroutine(SparkMenuItem(obj));
                
            } else
            if (obj.LevelIndex <= lastLevel) {
                obj.Activate();
            }
        }

        // The loop above used CurrentLevel and LastLevel as read into locals before this call.
        save.ClearNewLevels();
        save.SaveGameDefault();

    }








    /// <summary>
    /// Escape steps back: index 3 goes to 1, index 4 goes to 0, and others go to index - 1. At 0,
    /// or at a negative index during a slide, the app quits. Both music indicators follow the saved
    /// Sound flag every frame.
    /// </summary>
    void Update() {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuIndex > 0)
            {
                if (menuIndex == 3)
                {
                    MoveToMenu(1);
                }
                else if (menuIndex == 4)
                {
                    MoveToMenu(0);
                }
                else
                {
                    MoveToMenu(menuIndex - 1);
                }
            }
            else
            {
                Application.Quit();
            }
        }
        MusicDisplayON.active = GameSaveState.SingleGameState.Sound;
        MusicDisplayOFF.active = !GameSaveState.SingleGameState.Sound;

    }

    /// <summary>
    /// InitMenu runs at once, so all entries are rebuilt from the cleared save. No second blink
    /// starts while one is showing, and when the blink ends the menu moves to index 1.
    /// </summary>
    public void ClearSave() {

        GameSaveState.SingleGameState.ClearSave();
        InitMenu();
        ClearSaveSound.Play();
        if (!ClearShowing) StartCoroutine(ToggleClearMessage());
    }

    /// <summary>
    /// Unlike ClearSave, this does not call InitMenu. levelsUnlocked lets MoveToPosition refresh
    /// the entries once index 0 is next reached.
    /// </summary>
    public void UnlockAllLevels()
    {
        levelsUnlocked = true;
        LvlUnlockSound.Play();
        GameSaveState.SingleGameState.UnlockAllLevels();
        if (!LvlShowing) StartCoroutine(ToggleLvlMessage());
    }

    /// <summary>
    /// Toggles the message every 0.15 s while less than 0.75 s has passed, which gives about five
    /// toggles. It then hides the message and moves to index 1. MoveToMenu stops this coroutine
    /// too, which is why MoveToMenu resets ClearShowing itself.
    /// </summary>
    IEnumerator ToggleClearMessage() {
        ClearShowing = true;
        float startTime = Time.time;

        bool active = true;
        for (; Time.time - startTime < 0.75f;) {
            SaveClearMessage.SetActive(active);
            active = !active;
            yield return new WaitForSeconds(0.15f);
        }

        SaveClearMessage.SetActive(false);
        ClearShowing = false;

        this.MoveToMenu(1);
    }

    /// <summary>
    /// Same pattern as ToggleClearMessage, for the unlock message and the LvlShowing flag.
    /// </summary>
    IEnumerator ToggleLvlMessage()
    {
        LvlShowing = true;
        float startTime = Time.time;

        bool active = true;
        for (; Time.time - startTime < 0.75f;)
        {
            LvlUnlockMessage.SetActive(active);
            active = !active;
            yield return new WaitForSeconds(0.15f);
        }

        LvlUnlockMessage.SetActive(false);
        LvlShowing = false;

        this.MoveToMenu(1);
    }


    /// <summary>
    /// Flips the saved Sound flag and writes the save; Update refreshes the indicators on the next
    /// frame.
    /// </summary>
    public void ToggleMute() {
        GameSaveState.SingleGameState.Sound = !GameSaveState.SingleGameState.Sound;
        GameSaveState.SingleGameState.SaveGameDefault();
    }

    /// <summary>
    /// Each Play method works only on screen 0. It stores a scene path and starts the outward slide
    /// that loads it.
    /// </summary>
    public void PlayLevel1() {
        if( menuIndex != 0 ) {
            return; 
        }
        NextScene = "Scenes/OrAnd";
        MoveToMenu(-1);
    }

    public void PlayEasy() {
        if (menuIndex != 0) {
            return;
        }
        NextScene = "Scenes/Easy";
        MoveToMenu(-1);
    }

    public void PlayCasual() {
        if (menuIndex != 0) {
            return;
        }
        NextScene = "Scenes/Casual";
        MoveToMenu(-1);
    }

    public void PlayNormal() {
        if (menuIndex != 0) {
            return;
        }
        NextScene = "Scenes/Medium";
        MoveToMenu(-1);
    }

    public void PlayHard() {
        if (menuIndex != 0) {
            return;
        }
        NextScene = "Scenes/Hard";
        MoveToMenu(-1);
    }

    public void PlayMaster() {
        if (menuIndex != 0) {
            return;
        }
        NextScene = "Scenes/Master";
        MoveToMenu(-1);
    }

    public void PlayTutorial() {
        if (menuIndex != 0) {
            return;
        }

        NextScene = "Scenes/Tutorial";
        MoveToMenu(-1);
    }

    public void PlaySandbox() {
        if (menuIndex != 0) {
            return;
        }

        NextScene = "Scenes/Tutorial3";
        MoveToMenu(-1);
    }

    public void PlayEndless() {
        if (menuIndex != 0) {
            return;
        }

        
        NextScene = "Scenes/HardEndless" ;
        MoveToMenu(-1);
    }

    public void PlayEndlessMaster() {
        if (menuIndex != 0) {
            return;
        }

        NextScene = "Scenes/EndlessMaster";
        MoveToMenu(-1);
    }

    public void OpenURL(string url) {
        Application.OpenURL(url);
    }
}
