/*
 * Controls the player avatar and drives much of a round. Update pushes score, hints, power and
 * difficulty to the UI, moves the sprite, tints the camera and picks the music. FixedUpdate sets
 * the move speed and raises health each physics step. Here health works as a danger level: decay
 * and damage push it up, Heal pulls it down, and going past Maxhealth ends the game through Lose.
 * The sprite follows a path one point at a time by setting its velocity, then hands control to the
 * path's next node. The node gives it the next path, and a round is won when no node or path
 * remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ElectricSprite : MonoBehaviour
{
    public GameState MyGameState;

    /// <summary>
    /// Distance below which AtPosition counts the target as reached.
    /// </summary>
    private float eps = 0.01f;
    /// <summary>
    /// Heal keeps this between 1 and Maxhealth, while decay and damage can push it above the top
    /// and cause a loss. It starts at 2.
    /// </summary>
    private float health = 2.0f;
    private float Maxhealth = 7.0f;
    private float BaseMovespeed = 8.0f;
    /// <summary>
    /// Caps the combo speed: a base of 8 plus a combo of 10 gives 18, which is held to 16.
    /// </summary>
    private float MaxMoveSpeed = 16.0f;
    public PathObject currentPath;
    public GameObject currentNode;
    public ObjectPool HintSpritePool;
    public AudioSource comboDrop;
    public Rigidbody2D myBody;
    public Camera mainCam;
    public Camera GameCam;
    /// <summary>
    /// Set only through SetStopTime, and DelayDying reads it to decide whether decay stays paused.
    /// </summary>
    public bool StopTime;
    public float PauseTimeStamp = 0f;
    public UIController uiController;
    /// <summary>
    /// Kept between 0 and 100 in steps of 3 by MakeHarder and MakeEasier.
    /// </summary>
    public float difficulty = 0.0f;
    public float[] speeds;
    public Color[] Colors;
    public Color[] ColorsRed;
    public Color[] ColorsGreen;
    public Color[] ColorsBlue;
    private bool positive;

    private int lastLevel = 0;
    private Vector2 nextPosition;
    public ParticleSystem particles;
    public ParticleSystem hurtParticles;
    public float HealthDecayValue;
    public GameObject HintObject;
    public GameObject HintBurst;

    private AudioManager musicManager;
    //number of cycles done for this game
    private int nodeCount = 0;
    private float Movespeed;

    private int scoreLoss;
    private int score = 0;
    private bool lost = false;
    private bool won = false;
    /// <summary>
    /// While true, HealthDecay skips its increase, but it still checks for a loss.
    /// </summary>
    private bool StopDecay = false;
    private int hintCount = 0;
    private int comboCount = 0;
    private bool hinted = false;

    private static ElectricSprite singleton;

    //since I changed defaults, I need a way to prevent
    //the game from working before use reaches the start menu
    public bool started = false;
    public PathGenerator pg;

    void Start()
    {
        // GetPlayer returns null until this Start has run.
        singleton = this;
        musicManager = FindObjectOfType<AudioManager>();
        pg = FindObjectOfType<PathGenerator>();
    }
    public static ElectricSprite GetPlayer()
    {
        return singleton;
    }
    public bool Lost()
    {
        return lost;
    }

    public float GetScore()
    {
        return score;
    }

    public bool IsPositive()
    {
        return positive;
    }

    /// <summary>
    /// Offset from the sprite to its target on the previous check, which AtPosition uses to spot an
    /// overshoot.
    /// </summary>
    private Vector2 lastDirection;

    private void HandleCombo()
    {

    }

    public void CompletedNode()
    {
        nodeCount += 1;
        MakeHarder();
    }
    public void MakeHarder()
    {
        // For example, 99 becomes 102 and is clamped to 100.
        difficulty += 3;
        difficulty = Mathf.Min(difficulty, 100);
    }

    public void MakeEasier()
    {
        difficulty -= 3;
        difficulty = Mathf.Max(difficulty, 0);
    }

    public void Invert()
    {
        positive = !positive;
    }

    /// <summary>
    /// The first hint shows the hint icon, and every added hint plays the burst effect.
    /// </summary>
    public void AddHint()
    {
        if (hintCount == 0)
        {
            HintObject.SetActive(true);
        }
        TriggerHintBurst();
        hintCount++;
    }

    private void TriggerHintBurst()
    {
        //trigger hint burst
        ParticleSystem[] systems = HintBurst.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in systems)
        {
            particle.Play();
        }
    }

    /// <summary>
    /// Adds comboCount percent as a bonus, truncated to an int, and returns the amount actually
    /// added. A negative penalty is scaled by the combo in the same way.
    /// </summary>
    public int AddScore(int score)
    {
        if (score == 250)
        {
            int section = getLevelSection();
            if (section < pg.ScoreGoals.Count)
            {
                // For an award of 250 that would fall short of the current section's goal, the
                // award is raised to the exact gap. The bonus is then added on top. With a score
                // of 900, a goal of 1500 and combo 10, 275 falls short, so the award becomes 600
                // and 660 is added, giving 1560.
                if (((this.score+score+(int)(score * comboCount / 100f)) < pg.ScoreGoals[section]))
                {
                    score = (int)(pg.ScoreGoals[section] - this.score);
                }
            }
        }
        this.score += score + ((int)(score * comboCount / 100f));
        return score + ((int)(score * comboCount / 100f));
    }


    public void Started()
    {
        started = true;
    }
    /// <summary>
    /// Reaching a state with neither a node nor a path, without having lost, counts as a win.
    /// </summary>
    public void CheckWin()
    {
        if(!lost && currentNode == null && currentPath == null)
        {
            won = true;
            uiController.WinGame(false);
        }
    }

    /// <summary>
    /// Speed is chosen in order: 20 on a victory lap, a fixed 11 in casual mode, and otherwise the
    /// base plus the combo up to the cap.
    /// </summary>
    private void updateSpeed()
    {
        if (currentPath != null && currentPath.VictoryLap)
        {
            Movespeed = 20f;
            return;
        }
        if(MyGameState != null && MyGameState.ThisGameType == GameState.GameType.Casual)
        {
            Movespeed = Mathf.Min(MaxMoveSpeed, BaseMovespeed + 3);
            return;
        }
        Movespeed = Mathf.Min(MaxMoveSpeed, BaseMovespeed + comboCount);
    }

    /// <summary>
    /// Allows one hint per node visit, and only on nodes that have a LogicNode. The hinted flag is
    /// cleared again while travelling a path.
    /// </summary>
    public void Hint()
    {
        if (hintCount <= 0) return;
        if (currentNode != null)
        {
            LogicNode node = currentNode.GetComponent<LogicNode>();
            if (node != null && !hinted)
            {
                hinted = true;
                hintCount--;
                TriggerHintBurst();
                if (hintCount == 0)
                {
                    HintObject.SetActive(false);
                }
                HintSystem system = HintSystem.GetHintSystem();
                if(system != null)
                {
                    system.InputDetected();
                }
                HintAnimation();
            }
        }
    }

    private void HintAnimation()
    {
        LogicNode node = currentNode.GetComponent<LogicNode>();
        // Each hint location is paired with the EasyMode at the same index, so the modes list must
        // have at least as many entries as the points list.
        List<Vector3> points = node.HintLocations();
        List<EasyMode> modes = node.EasyModeObjects();
        for (int i = 0; i < points.Count; i++)
        {
            HintSpriteMove move = HintSpritePool.getObject().GetComponent<HintSpriteMove>();
            move.GoalPosition = points[i];
            move.EnablingObject = modes[i];
            move.gameObject.SetActive(true);
            move.Pool = HintSpritePool;
            // Each pooled sprite starts at the hint icon and is given its pool so it can return
            // itself.
            move.gameObject.transform.position = HintObject.transform.position;
        }
    }

    private void LevelTransition()
    {
        Heal(2);
        Heal(2.0f);
    }

    //A function to update UI elements
    // No physics in this function
    void Update()
    {
        uiController.SetScore(score);
        uiController.SetHintCount(hintCount);
        // Maps health 1..7 onto 0..1. At the starting health of 2 this is 1/6, so the power shown
        // is about 82.5.
        float percent = (health-1.0f)/6.0f;
        uiController.SetPower(99 * (1-percent));
        uiController.SetResistance(difficulty);

        UpdateNextPosition();
        updateCamera();
        updateMusic();
    }

    /// <summary>
    /// Returns the index of the first goal that the score has not passed. Past all the goals, it
    /// returns 3 if the score is within 250 of the third goal and 4 otherwise. That last check
    /// needs at least three goals.
    /// </summary>
    public int getLevelSection()
    {
        for (int i = 0; i < pg.ScoreGoals.Count; i++)
        {
            if(score <= pg.ScoreGoals[i])
            {
                return i;
            }
        }
        if(score <= pg.ScoreGoals[2] + 250)
        {
            return 3;
        }
        return 4;
    }

    // this function handles all the physics, it does not update anything that is UI related
    void FixedUpdate()
    {
        // Physics only runs once the start menu has been passed and the round is still in play.
        if (!lost && !won && started)
        {
            updateSpeed();
            HealthDecay();
        }
    }

    //helper function 
    private void resetDirection()
    {
        lastDirection = Vector2.zero;
    }

    //helper function
    //returns true if this sprite is at next position
    private bool AtPosition()
    {
        Vector2 temp = transform.position;
        // An angle over 90 degrees between the current and previous offsets means the sprite has
        // passed the target, which counts as arriving. The first check after resetDirection only
        // records the offset.
        if (lastDirection.SqrMagnitude() > 0 && Vector2.Angle(temp - nextPosition, lastDirection) > 90)
        {
            
            
            return true;
        }
        else
        {
            lastDirection = temp - nextPosition;
        }
        return (temp - nextPosition).magnitude < eps;
    }
    //populate the NextPosition from  sensors, or path or DEFAULT
    private void UpdateNextPosition()
    {
        // A path takes precedence over a node.
        if (currentPath != null)
        {
            DoPathLogic();
            // Clearing this while travelling allows a fresh hint at the next node.
            hinted = false;
        }
        else if(currentNode != null)
        {
            DoNodeLogic();
        }
    }

    public void DoPathLogic()
    {
        nextPosition = currentPath.GetNextPosition();
        //edge case logic
        if (!AtPosition())
        {
            //on edge case, we smooth out on the last position
            Vector2 temppos = transform.position;
            Vector2 direction = (nextPosition - temppos);
            float scaler = 1f;
            if (currentPath.AtLastPosition())
            {
                // Slows the approach to the final point. With a Movespeed of 8 and a distance of
                // 0.5, this gives 0.25*10/8 = 0.31, which is raised to the 0.4 floor. At a
                // distance of 1 or more it stays at full speed.
                scaler = Mathf.Clamp01((direction.sqrMagnitude) * 10 / Movespeed);
                scaler = Mathf.Max(scaler, 0.4f);
            }
            myBody.velocity = direction.normalized * Movespeed * scaler;
        }
        else
        {
            // On arrival the sprite snaps exactly onto the point so errors do not build up from
            // one point to the next.
            transform.position = new Vector3(nextPosition.x,
                            nextPosition.y, 0);
            //edge case where we have moved all the way
            //so that we are actually in the node
            //we will set the Logic Node, and we will set position
            //to give a smooth node start.
            //in this case, the Node is not set, and we won't smooth
            //out into it
            if (!currentPath.AdvancePosition())
            {
                resetDirection();
                // The path's next node takes over. If it is null, CheckWin ends the round as a
                // win.
                currentNode = currentPath.getNextNode();
                currentPath = null;
                CheckWin();
            }

            // Velocity is zeroed so the body does not drift while the next target is set.
            myBody.velocity = Vector2.zero;
        }
    }

    public void DoNodeLogic()
    {
        BaseNode node = currentNode.GetComponent<BaseNode>();
        DoNodeLogic(node);
    }

    public void ComboUpdate(bool combo)
    {
        // Combos are frozen in casual mode and while quitting.
        if (uiController.Quitting() || (MyGameState != null && MyGameState.ThisGameType == GameState.GameType.Casual))
        {
            return;
        }
        if (combo)
        {
            comboCount++;
        }
        else
        {
            //make drop combo noise
            if(comboCount > 0)
            {
                comboDrop.Play();
                uiController.DropCombo();
            }
            comboCount = 0;
        }
        uiController.SetCombo(comboCount);
    }

    public void SetComboTime(float percent)
    {
        uiController.SetComboTime(percent);
    }

    /// <summary>
    /// Runs every frame while the sprite is on a node. Once the node gives out a path, the player
    /// is marked off the node and starts travelling.
    /// </summary>
    public void DoNodeLogic(BaseNode node)
    {

        node.SetPlayerIsOn(true, this);
        currentPath = node.GetPath();
        if(currentPath != null)
        {
            node.SetPlayerIsOn(false, this);
            currentNode = null;
        }
    }

    private void updateMusic()
    {
        // The audio manager is looked up again each frame until one is found.
        if(musicManager == null)
        {
            musicManager = FindObjectOfType<AudioManager>();
        }
        if(musicManager == null)
        {
            return;
        }

        //if we have died, switch to light mode.
        if(lost)
        {
            musicManager.FadeToLight();
            return;
        }

        // Health above 4 switches to the dark track, and lower health or a lost game switches to
        // the light track.
        if(health > 4.0f)
        {
            musicManager.FadeToDark();
        }
        else
        {
            musicManager.FadeToLight();
        }
    }

    public void HealthDecay()
    {
        if(uiController.Quitting() || (MyGameState !=null && MyGameState.ThisGameType == GameState.GameType.Casual))
        {
            return;
        }
        if (!StopDecay)
        {
            // Time-based increase: a decay value of 0.5 adds 0.5 health for each second of physics
            // steps.
            health += HealthDecayValue * Time.fixedDeltaTime;
        }
        if(health > Maxhealth)
        {
            Lose();
        }
    }

    public void updateCamera()
    {

        Color result;
        //if in gradiant
        if (((int)(health) + 1 > 0) 
           && (health + 1) < (Colors.Length))
        {
            
            result = Color.Lerp(Colors[(int)(health)], Colors[(int)(health) + 1], health%1);
        }
        else if(health == Maxhealth)
        {
            result = (Colors[6]);
        }
        else
        {
            result = (Colors[(int)(health)]);
        }
        mainCam.backgroundColor = result;
    }
    public void TakeDamage()
    {
        // In casual mode damage only plays the effect.
        if (MyGameState != null && MyGameState.ThisGameType == GameState.GameType.Casual)
        {
            hurtParticles.Play();
            return;
        }
        health += 1;
        // The penalty goes through AddScore, so the current combo scales it.
        AddScore(-scoreLoss);
        hurtParticles.Play();
        if(health > Maxhealth)
        {
            Lose();
        }
    }
    /// <summary>
    /// Marks the game as lost without saving a score or showing the end screen.
    /// </summary>
    public void QuitLose()
    {
        lost = true;
        health = Maxhealth;
    }
    public void Lose()
    {
        lost = true;
        health = Maxhealth;
        // A saved passing score shows the win screen and passes on whether new levels opened.
        // Otherwise the lose screen is shown.
        if (SaveGameScore())
        {
            uiController.WinGame(GameSaveState.SingleGameState.NewLevels());
        }
        else
        {
            uiController.LoseGame();
        }
    }

    public bool SaveGameScore()
    {
        if (pg == null)
        {
            return false;
        }

        bool value = false;
        // A score counts as passing only outside endless mode and only when it reaches the first
        // goal. The score is stored either way, and the result of storing it tells the UI about a
        // new high score.
        if (pg.Difficulty != PathGenerator.LevelDifficulty.ENDLESS && this.score >= pg.ScoreGoals[0])
        {
            uiController.NewHighScore = GameSaveState.SingleGameState.SetScore(SceneManager.GetActiveScene().name,
                                                                            this.score, true);
            value = true;
        }
        else
        {
            uiController.NewHighScore = GameSaveState.SingleGameState.SetScore(SceneManager.GetActiveScene().name,
                                                                            this.score, false);
        }

        GameSaveState.SingleGameState.SaveGameDefault();
        return value;
    }

    public void Heal(float ammount = 2.0f)
    {
        // Lowering health is the healing direction, clamped to 1..Maxhealth, and decay is paused
        // briefly afterwards.
        health -= ammount;
        health = Mathf.Clamp(health, 1, Maxhealth);
        StartCoroutine(DelayDying());
    }

    public void SetStopTime(bool val)
    {
        StopDecay = val;
        StopTime = val;
        if (val)
        {
            // Records when the pause began.
            PauseTimeStamp = Time.time;
        }
    }

    private IEnumerator DelayDying()
    {
        // Overlapping coroutines can clear this flag early; a pause from SetStopTime keeps it set.
        StopDecay = true;
        yield return new WaitForSeconds(0.4f);
        // The flag is restored to StopTime rather than false, so a pause that is still active is
        // not undone.
        StopDecay = StopTime;
    }
}
