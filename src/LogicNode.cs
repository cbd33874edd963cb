/*
 * A puzzle node made of input buttons that feed a tree of LogicGate columns, whose last gate
 * decides whether the exit opens. Start unwraps prefabs, wires the gates into a binary tree and,
 * for random nodes, rerolls inputs so the puzzle tends to start unsolved. Each Update reevaluates
 * every column. While the player is on the node, Update also reads mouse and key presses to toggle
 * buttons and to try the exit. A correct exit scores the node and sets canLeave so GetPath hands
 * back NextPath; a wrong one costs combo and health.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogicNode : BaseNode, EasyMode
{
    public LogicColumn[] Columns;

    public GameObject[] Buttons;

    public bool PresetNode;

    private LogicGate outputGate;

    private bool output;

    public AudioSource pain;
    public AudioSource LeavingClip;

    public Transform EntryPoint;
    public Transform ExitPoint;
    public List<GameObject> ButtonSparks;

    public bool Example;
    public float ExampleBurstTime;
    private bool entered;
    private bool canLeave;
    private bool fuseable;

    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<ElectricSprite>();
        AudioSource[] audioComps = GetComponents<AudioSource>();
        for (int i = 0; i < audioComps.Length; i++)
        {
            // The leaving sound is found by clip name among this object's audio sources, and the
            // last match wins.
            if (audioComps[i].clip.name == "pickup2")
            {
                LeavingClip = audioComps[i];
            }
        }

        if (!PresetNode)
        {
            UnwrapColumns();
            UnwrapButtons();
        }

        // Example nodes are unwrapped even when they are preset.
        if (Example)
        {
            UnwrapColumns();
            UnwrapButtons();
            
        }

        HighlightOff();
        SetupConnections();

        setGateEasyMode();
        setEasyOutputs();

        // Example and preset nodes keep their inputs as given; only random nodes are rerolled.
        if (!Example && !PresetNode) {
            StartCoroutine(ForceAction());
        }

        PathGenerator pathGen = FindObjectOfType<PathGenerator>();
        // Harder difficulties lengthen the combo timer: 2 more on HARD and 4 more on MASTER.
        if (pathGen != null && pathGen.Difficulty == PathGenerator.LevelDifficulty.HARD)
        {
            ComboTime += 2;
        }
        else if (pathGen != null && pathGen.Difficulty == PathGenerator.LevelDifficulty.MASTER)
        {
            ComboTime += 4;
        }
    }

    IEnumerator ForceAction()
    {
        yield return new WaitForSeconds(.02f);
        int randCount = 0;
        // Each pass flips every button with a 50% chance, then recomputes, until the output is
        // false, for up to 20 passes. Nodes with more than two columns get up to 50 more passes.
        // If every pass fails, the node starts already solved.
        while (output && randCount < 20)
        {
            randomizeInputs();
            CalculateLogic();
            randCount++;

        }
        if (Columns.Length > 2 && output)
        {
            randCount = 0;
            while (output && randCount < 50)
            {
                randomizeInputs();
                CalculateLogic();
                randCount++;

            }
        }
        updateParticles(PlayerIsOn);
        setEasyOutputs();
    }

    private void setGateEasyMode()
    {
        for (int i = 0; i < Columns.Length; i++)
        {
            for (int j = 0; j < Columns[i].LogicGates.Length; j++)
            {
                // Copies the node's easy mode flag to every gate.
                Columns[i].LogicGates[j].easyMode = EasyMode;
            }
        }
    }

    public void EnableEasyMode()
    {
        EasyMode = true;
        setEasyOutputs();
    }

    public void SetupParticles()
    {
        if (Columns.Length != 3)
        {
            return;
        }
    }

    public void UnwrapColumns()
    {
        for (int i = 0; i < Columns.Length; i++)
        {
            Columns[i].SetupColumn();
        }
    }
    public void UnwrapButtons()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].GetComponent<PrefabWrapper>().Unwrap();
            
        }
        for (int i = 0; i < ButtonSparks.Count; i++)
        {
            ButtonSparks[i].GetComponent<PrefabWrapper>().Unwrap();

        }
        SetupExit();
    }


    public void InitializeFromSerializedNode(SerializedNode node)
    {
        PresetNode = true;
        EasyMode = node.EasyMode;
        // Mismatches are only logged. The loops below still index the serialized lists by this
        // node's Buttons and Columns lengths.
        if (node.inputs.Count != Buttons.Length)
        {
            Debug.LogErrorFormat("invalid serialization. Buttons len {0}, ser len {1}", Buttons.Length, node.inputs.Count);
        }

        if (node.Columns.Count != Columns.Length)
        {
            Debug.LogErrorFormat("invalid serialization. col len {0}, ser len {1}", Columns.Length, node.Columns.Count);
        }

        UnwrapButtons();
        for (int i = 0; i < Buttons.Length; i++)
        {
            // SetupOutput only applies to gates of type INPUT, and it marks them preset so their
            // SetupInput does not flip them.
            Buttons[i].GetComponentInChildren<LogicGate>().SetupOutput(node.inputs[i]);
        }

        UnwrapColumns();
        for (int i = 0; i < Columns.Length; i++)
        {
            if (node.Columns[i].gates.Count != Columns[i].LogicGates.Length && node.Columns.Count != Columns.Length)
            {
                Debug.LogErrorFormat("invalid serialization. col {0} len {1}, ser len {2}", i, Columns[i].LogicGates.Length, node.Columns[i].gates.Count );
            }
            for (int j = 0; j<Columns[i].LogicGates.Length; j++)
            {
                // SetGateType marks each gate preset, so its Start keeps this type instead of
                // randomizing.
                Columns[i].LogicGates[j].SetGateType(node.Columns[i].gates[j]);
                Columns[i].LogicGates[j].easyMode = EasyMode;
            }
        }

    }

    private void SetupConnections()
    {
        // Gate i of column 0 reads buttons 2i and 2i+1, and gate j of each later column reads
        // gates 2j and 2j+1 of the column before. With 4 buttons, column 0 has 2 gates and column
        // 1 has one, which becomes outputGate.
        for (int i = 0; i < Columns[0].LogicGates.Length; i++)
        {
            if (i * 2 + 1 >= Buttons.Length)
            {
                // This only logs; the assignments below run regardless.
                Debug.LogErrorFormat("Buttons length was {0} but should have been at least {1}", Buttons.Length, i * 2 + 1);
            }
            Columns[0].LogicGates[i].Input1 = Buttons[i * 2].GetComponentInChildren<LogicGate>();
            Columns[0].LogicGates[i].Input2 = Buttons[i * 2 + 1].GetComponentInChildren<LogicGate>();
        }
        for (int i = Columns.Length - 1; i > 0; i--)
        {
            for (int j = 0; j < Columns[i].LogicGates.Length; j++)
            {
                Columns[i].LogicGates[j].Input1 = Columns[i - 1].LogicGates[j * 2];
                Columns[i].LogicGates[j].Input2 = Columns[i - 1].LogicGates[j * 2 + 1];
            }
        }
        outputGate = Columns[Columns.Length - 1].LogicGates[0];
    }

    /// <summary>
    /// Starts or stops the system only when its state differs, so calling it every frame does not
    /// restart it. A null system is ignored.
    /// </summary>
    public static void UpdateParticleSystems(bool on, ParticleSystem ps)
    {
        if (ps == null)
        {
            return;
        }
        if (on && !ps.isPlaying)
        {
            ps.Play();
        }
        else if (!on && ps.isPlaying)
        {
            ps.Stop();
        }
    }

    void updateParticles(bool PlayerIsOn)
    {
        if (exitButton != null)
        {
            exitButton.UpdateIdle(PlayerIsOn);
        }

        for (int i = 0; i < Buttons.Length; i++)
        {
            // Example nodes count as occupied, so their buttons show bursts and highlights without
            // the player.
            Buttons[i].GetComponentInChildren<LogicInput>().updatePlayerActive(PlayerIsOn || Example);
            Buttons[i].GetComponentInChildren<LogicInput>().Example = Example;
        }
    }

    /// <summary>
    /// Every ExampleBurstTime seconds, without end, plays the exit burst when the circuit is solved
    /// and the fail burst otherwise.
    /// </summary>
    IEnumerator burstAnim()
    {
        while (true)
        {
            yield return new WaitForSeconds(ExampleBurstTime);
            if (!output)
            {
                exitButton.FailBurst();
            }
            else
            {
                exitButton.ExitBurst();
            }
        }
    }
    private void setEasyOutputs()
    {
        if (exitButton == null) {
            return;
        }
        exitButton.setEasyOutputs(EasyMode, output);

    }

    // Update is called once per frame
    void Update()
    {
        // Runs before the early returns, so button fusability follows SetFusable even while the
        // node is inactive or the player has lost.
        setupFusedButtons();
        if (player == null)
        {
            player = FindObjectOfType<ElectricSprite>();
        }
        CheckIfShouldDie();
        // Inactive nodes stop here, after CheckIfShouldDie and before any input handling.
        if (!gameObject.active)
        {
            return;
        }
        if (player != null && player.Lost())
        {
            return;
        }
        updateParticles(PlayerIsOn);

        setEasyOutputs();
        // Logic is computed before this frame's toggles. An exit click in the same frame as a
        // toggle is therefore judged on the previous outputs, and the toggle shows up next frame.
        CalculateLogic();

        // With no player found, the node still takes input, but exit clicks are ignored below.
        if (PlayerIsOn || player == null || Example)
        {
            entered = true;
            if (PlayerIsOn)
            {
                ComboUpdate();
            }
            foreach (GameObject highlight in highlights)
            {
                highlight.SetActive(true);
            }

            bool[] key = new bool[4];
            key[0] = Input.GetKeyDown(KeyCode.J) || Input.GetKeyDown(KeyCode.A);
            key[1] = Input.GetKeyDown(KeyCode.K) || Input.GetKeyDown(KeyCode.S);
            key[2] = Input.GetKeyDown(KeyCode.L) || Input.GetKeyDown(KeyCode.D);
            key[3] = Input.GetKeyDown(KeyCode.Semicolon) || Input.GetKeyDown(KeyCode.F);

            if (!InputCheck())
                return;

            if (Input.GetMouseButtonDown(0) || key[0] || key[1] || key[2] || key[3] || Input.GetKeyDown(KeyCode.Space))
            {
                Vector2 p = Input.mousePosition;
                Vector2 worldPos = Camera.main.ScreenToWorldPoint(p);

                for (int i = 0; i < Buttons.Length; i++)
                {
                    // With up to four buttons, key i flips button i; with exactly two
                    // buttons, the third and fourth keys also flip buttons 0 and 1, so either hand
                    // works. Larger nodes take the mouse only.
                    if ((Input.GetMouseButtonDown(0) && Buttons[i].GetComponentInChildren<Collider2D>().OverlapPoint(worldPos)) || 
                        Buttons.Length <= key.Length && key[i] || Buttons.Length == 2 && key[i+2])
                    {

                        Buttons[i].GetComponentInChildren<LogicGate>().Toggleoutput();
                        // ButtonSparks is indexed by button position, so when it is not empty it
                        // needs an entry for every button.
                        if (ButtonSparks.Count > 0)
                        {
                            ParticleSystem[] buttonSpark = ButtonSparks[i].GetComponentsInChildren<ParticleSystem>();

                            foreach (ParticleSystem spark in buttonSpark)
                            {
                                spark.Play();
                            }
                        }

                        HintSystem hinter = HintSystem.GetHintSystem();
                        if (hinter != null)
                        {
                            hinter.InputDetected();
                        }
                    }
                }
                if (exitButton == null)
                {
                    return;
                }
                // Wrong exits reset the combo and cost health; example nodes, and nodes with no
                // player, ignore exit clicks.
                if (ExitClicked())
                {
                    if (Example || player == null)
                    {
                        return;
                    }
                    if (output)
                    {
                        leaveGate();
                    }
                    else
                    {
                        failed = true;
                        player.ComboUpdate(false);
                        player.SetComboTime(0);
                        exitButton.FailBurst();
                        player.TakeDamage();
                        pain.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists the exit position first, then each gate's indicator position, column by column.
    /// </summary>
    public List<Vector3> HintLocations()
    {
        List<Vector3> res = new List<Vector3>();
        res.Add(exitButton.transform.position);
        foreach (LogicColumn column in Columns)
        {
            foreach (LogicGate gate in column.LogicGates)
            {
                res.Add(gate.outputStatus.transform.position);
            }
        }

        return res;
    }
    /// <summary>
    /// Lists the node itself, followed by every gate in column order.
    /// </summary>
    public List<EasyMode> EasyModeObjects()
    {
        List<EasyMode> res = new List<EasyMode>();
        res.Add(this);
        foreach (LogicColumn column in Columns)
        {
            foreach (LogicGate gate in column.LogicGates)
            {
                res.Add(gate);
            }
        }

        return res;
    }

    private void leaveGate()
    {
        HintSystem hinter = HintSystem.GetHintSystem();
        if (hinter != null)
        {
            hinter.PassedThroughNode();
        }

        int nodeScore = 0;

        // The score grows with depth: 33, 100 or 250 for one, two or three columns, and 0 for any
        // other count.
        if (Columns.Length == 1)
        {
            nodeScore = 33;
        }
        else if (Columns.Length == 2)
        {
            nodeScore = 100;
        }
        else if (Columns.Length == 3)
        {
            nodeScore = 250;
        }

        ExitComboCheck();

        ScoreFlourishManager.GetManager().CelebrateScore(player.AddScore(nodeScore), 1);
        player.uiController.FlickerScores(1f, .001f);
        player.CompletedNode();
        // From now on, GetPath returns NextPath instead of null.
        canLeave = true;
        exitButton.ExitBurst();
        LeavingClip.Play();
        foreach (GameObject highlight in highlights)
        {
            highlight.SetActive(false);
        }
    }
    public void CalculateLogic()
    {
        // Columns run in array order, the same direction in which SetupConnections wires from the
        // buttons to outputGate.
        foreach (LogicColumn col in Columns)
        {
            col.calculateLogic();
        }
        // outputGate is null until SetupConnections has run; until then, output keeps its last
        // value.
        if (outputGate != null)
            output = outputGate.GetOutput();

    }

    public override PathObject GetPath()
    {
        if (canLeave)
        {
            return NextPath;
        }
        return null;
    }

    private void randomizeInputs()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            // Each button is flipped with a 50% chance through SetupToggle, which bypasses the
            // fuse and damage logic of Toggleoutput.
            if (Random.Range(0, 2) == 0)
            {
                Buttons[i].GetComponentInChildren<LogicGate>().SetupToggle();
            }
        }
    }

    public void SetFusable(bool set)
    {
        fuseable = set;
    }

    private void setupFusedButtons()
    {
        // Applied every frame, so SetFusable on the node reaches the buttons on the next Update.
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].GetComponentInChildren<LogicGate>().SetFusable(fuseable);
        }
    }
}
