/*
 * Models one gate in a puzzle circuit. The gate either holds a player-toggled input value or
 * computes one of six two-input boolean functions from the outputs of its Input1 and Input2 gates.
 * Start hides every gate visual, may pick a random type, and shows the visual indexed by that
 * type; an input gate that was not preset starts flipped half the time. The first Update tells
 * both inputs which gate they feed, so Toggleoutput on an input can trigger burn effects on that
 * gate through FireSparks. CalculateOutput is driven from outside and reads the inputs' current
 * outputs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogicGate : MonoBehaviour, EasyMode
{
    /// <summary>
    /// Shared by all gates, so consecutive random picks across every gate in a level avoid
    /// repeating the previous index; -1 means nothing has been picked yet.
    /// </summary>
    private static int lastRand = -1;
    public bool easyMode = false;

    /// <summary>
    /// When true, the type or input value came from SetGateType, SetupOutput or the inspector, and
    /// Start leaves it alone.
    /// </summary>
    public bool PresetGate;

    public LogicGate Input1 { get; set; }
    public LogicGate Input2 { get; set; }
    public GateType gateType;
    public GameObject[] Gates;
    public GameObject outputStatus;
    public GameObject outputStatusBlack;
    public AudioSource Pain;
    public ParticleSystem Sparks;
    public LogicGate OutputGate;
    private bool fuseable;
    private bool fused;
    private bool input1Bool;
    private bool input2Bool;

    public GameObject TopBurn;
    public GameObject BottomBurn;
    public ParticleSystem TopSpark;
    public ParticleSystem BottomSpark;

    public bool output;

    private ElectricSprite player;
    private bool SetupInputGates;
    private bool fusePlayedAtTopNode;
    private bool fusePlayedAtBottomNode;

    // Start is called before the first frame update
    void Start()
    {
        player = FindObjectOfType<ElectricSprite>();

        foreach (GameObject Gate in Gates)
        {
            Gate.SetActive(false);
        }

        // Gates is indexed by the enum value, so a type is only chosen and shown when all six
        // visuals exist.
        if (gateType != GateType.INPUT && Gates.Length == 6)
        {
            if (!PresetGate)
            {
                selectRandomGate();
            }
            Gates[(int)gateType].SetActive(true);
            
        } 
        SetupInput();
    }

    public void EnableEasyMode()
    {
        easyMode = true;
    }

    public void SetFusable(bool set)
    {
        fuseable = set;
    }

    public bool GetFused()
    {
        
        return fused;
    }

    private void selectRandomGate()
    {
        PathGenerator path = PathGenerator.GetPathGen();
        // Without a path generator, the difficulty is treated as HARD.
        PathGenerator.LevelDifficulty dif = PathGenerator.LevelDifficulty.HARD;
        if (path != null)
        {
            dif = path.Difficulty;
        }
        int res = 0;
        if (dif == PathGenerator.LevelDifficulty.EASY)
        {
            res = getRandomPositiveGate();
        }
        else if (lastRand == -1)
        {
            res = Random.Range(0, 6);
        }
        else
        {
            // Draws from five slots and shifts any value at or above the last pick up by one,
            // which excludes the last pick. With lastRand 2, a draw of 2 becomes 3 and a draw of 1
            // stays 1, so 2 never comes up.
            res = Random.Range(0, 5);
            if ( res >= lastRand)
            {
                res += 1;
            }
        }
        
        // This tests the type set before randomizing. A gate placed as one of these three types
        // therefore has a 30% chance of being swapped for a value from getRandomPositiveGate,
        // whatever was drawn above.
        if (gateType == GateType.NOR || gateType == GateType.NXOR || gateType == GateType.NAND)
        {
            if (Random.Range(0,100) < 30)
            {
                res = getRandomPositiveGate();
            }
        }
        lastRand = res;
        gateType = (GateType)res;
        
    }

    int getRandomPositiveGate()
    {
        // Maps a draw of 0, 1 or 2 onto 0, 1 or 4, each with equal chance.
        int res = Random.Range(0, 3);
        if (res == 2)
        {
            res += 2;
        }
        return res;
    }
    
    private void updateOutput()
    {
        if (outputStatus != null)
        {
            // The indicators only show in easy mode, and the black one is only updated when the
            // lit one exists.
            outputStatus.SetActive(output && easyMode);
            if (outputStatusBlack != null)
            {
                outputStatusBlack.SetActive(!output && easyMode);
            }
            
        }
    }

    public void SetGateType(GateType type)
    {
        PresetGate = true;
        gateType = type;
    }

    public void SetupOutput(bool output)
    {
        if (gateType == GateType.INPUT)
        {
            PresetGate = true;
            this.output = output;
        }
    }

    private void SetupInput()
    {
        // Preset inputs keep the value given by SetupOutput; the others start inverted with a 50%
        // chance.
        if (gateType == GateType.INPUT && !PresetGate)
        {
            if (Random.Range(0, 2) > 0)
            {
                SetupToggle();
            }
        }
    }

    public void FireSparks(LogicGate input)
    {
        // The burn marks and sparks sit at x -0.77 for AND and NAND gates and at -0.627 for all
        // other types, on the top or bottom input pin.
        if (TopBurn != null && BottomBurn != null && TopSpark != null && BottomSpark != null)
        {
            if (gateType == GateType.AND || gateType == GateType.NAND)
            {
                TopBurn.transform.localPosition = new Vector3(-0.77f, 0.432f, 0);
                BottomBurn.transform.localPosition = new Vector3(-0.77f, -0.432f, 0);
                TopSpark.transform.localPosition = new Vector3(-0.77f, 0.432f, 0);
                BottomSpark.transform.localPosition = new Vector3(-0.77f, -0.432f, 0);
            }
            else
            {
                TopBurn.transform.localPosition = new Vector3(-0.627f, 0.432f, 0);
                BottomBurn.transform.localPosition = new Vector3(-0.627f, -0.432f, 0);
                TopSpark.transform.localPosition = new Vector3(-0.627f, 0.432f, 0);
                BottomSpark.transform.localPosition = new Vector3(-0.627f, -0.432f, 0);
            }
            


            // The caller is matched against both inputs, so the top pin burns when Input1 toggled
            // and the bottom pin burns when Input2 did.
            if (Input1 != null && Input1 == input)
            {
                StartCoroutine(fuseAnimation(true));
                fusePlayedAtTopNode = true;
            }

            if (Input2 != null && Input2 == input)
            {
                StartCoroutine(fuseAnimation(false));
                fusePlayedAtBottomNode = true;
            }
        }
    }

    private void Update()
    {
        updateOutput();

        if (!SetupInputGates)
        {
            // This runs once. If either input is still unassigned at this point, OutputGate links
            // are never set later, and FireSparks is not reached from those inputs.
            if (Input1 != null && Input2 != null)
            {
                Input1.OutputGate = this;
                Input2.OutputGate = this;
            }

            SetupInputGates = true;
        }
    }

    IEnumerator fuseAnimation(bool top)
    {
        // sometimes the burn animation plays too fast
        // this seems to fix it
        yield return new WaitForSeconds(.1f);
        if (top)
        {
            TopBurn.SetActive(true);
            TopSpark.Play();
        }
        else
        {
            BottomBurn.SetActive(true);
            BottomSpark.Play();
        }

    }

    public void SetupToggle()
    {
        output = !output;
    }

    public void Toggleoutput()
    {

        // fused is checked before it is set below. On a fusable gate, the first toggle only fuses
        // it, and every later toggle damages the player and plays the pain sound.
        if (fuseable && fused)
        {
            player.TakeDamage();
            Pain.Play();
        }

        if(OutputGate != null && fuseable)
        {
            OutputGate.FireSparks(this);
        }

        output = !output;

        if(fuseable)
            fused = true;
    }

    public void convertBools()
    {
        if (Input1 != null)
        {
            // When an input is missing, its bool keeps its previous value, which starts as false.
            input1Bool = Input1.GetOutput();
        }
        if (Input2 != null)
        {
            input2Bool = Input2.GetOutput();
        }
    }

    public void CalculateOutput()
    {
        convertBools();
        switch (gateType)
        {
            case GateType.AND:
                output = (input1Bool && input2Bool);
                break;
            case GateType.NAND:
                output = !(input1Bool && input2Bool);
                break;
            case GateType.NOR:
                output = !(input1Bool || input2Bool);
                break;
            case GateType.NXOR:
                output = !(input1Bool ^ input2Bool);
                break;
            case GateType.OR:
                output = (input1Bool || input2Bool);
                break;
            case GateType.XOR:
                output = (input1Bool ^ input2Bool);
                break;
            // Input gates keep the value set by toggles or SetupOutput.
            case GateType.INPUT:
                break;
        }
    }

    public bool GetOutput()
    {
        return output;
    }

}
