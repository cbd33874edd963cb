/*
 * Builds the track piece by piece. Each Generate method instantiates a node prefab, positions it
 * so its entry point lands on the previous path's next position, and links path and node both
 * ways. Most of them also attach a new straight path at the node's exit. GetPathGen returns the
 * last instance that ran PathGenStart. Subclasses drive the build from the player's current node
 * through ShouldGenerateMore and GetEndOfCurrentPath.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathGenerator : MonoBehaviour {
    /// <summary>
    /// Set by PathGenStart; null until an instance starts.
    /// </summary>
    private static PathGenerator pathGenerator = null;

    /// Level difficulties, from basic through intermediate to advanced, and endless.
    public enum LevelDifficulty {
        EASY = 0,
        MEDIUM = 1,
        HARD = 2,
        MASTER = 3,
        ENDLESS = 4
    }

    public LevelDifficulty Difficulty;
    public GameState ThisGameState;

    /// <summary>
    /// Passed to each logic node through SetFusable.
    /// </summary>
    public bool Fused;
    public bool EndAfterLoaded;
    protected bool endGame;
    /// <summary>
    /// When set, op-amps built here heal 0.8 instead of the prefab's value.
    /// </summary>
    public bool endless;
    protected Transform currentPathEnd;

    protected ElectricSprite player;

    /// <summary>
    /// Copied into start, op-amp and logic nodes as their hint mode.
    /// </summary>
    public bool HintsOn;

    public GameObject
        StartPathPrefab,
       StraightPathPrefab,
       VictoryPathPrefab,
        SwitchPrefab,
        LogicGatePrefab,
        OpAmpPrefab,
        LogicGatePrefab4,
        LogicGatePrefab8,
        InductorPrefab,
        PathEnd;

    public List<float> ScoreGoals = new List<float>();

    public static PathGenerator GetPathGen() {
        return pathGenerator;
    }

    private void Start() {
        PathGenStart();
    }

    public void PathGenStart() {
        player = FindObjectOfType<ElectricSprite>();
        pathGenerator = this;
    }


    void Update() {
         
    }

    public BaseNode GenerateEnd( PathObject lastPath ) {
        
        
        GameObject endObj = Instantiate(PathEnd);
        Inductor end = endObj.GetComponent<Inductor>();

        // Placement rule used by each Generate method: position = target - (entry point - object
        // position), which shifts the object so its entry child sits on the target. Example: a
        // target of (10,0) and a prefab at the origin with its entry at (-2,0) give a placement at
        // (12,0).
        endObj.transform.position =
                lastPath.nextPosition.position  - (end.EntryPoint.position - endObj.transform.position);

        // Links both ways: the path points to the node object, and the node points back to the
        // path.
        lastPath.nextNode = endObj;
        end.LastPath = lastPath;

        Transform endpos = end.ExitPoint;

        GameObject pathobj2 = Instantiate(this.StraightPathPrefab);

        PathObject nextPath2 = pathobj2.GetComponent<PathObject>();

        pathobj2.transform.position = endpos.position - (nextPath2.startPosition.position - nextPath2.transform.position);

        nextPath2.lastNode = endObj;
        end.NextPath = nextPath2;

        return end;
    }

    /// <summary>
    /// Only attaches a straight path to an existing start node; no node is placed here.
    /// </summary>
    public void GeneratestartPath(StartNode start) {

        GameObject pathobj = Instantiate(this.StraightPathPrefab);

        PathObject nextPath = pathobj.GetComponent<PathObject>();
        start.SetEasyMode(HintsOn);

        pathobj.transform.position = start.ExitPoint.position - (nextPath.startPosition.position - nextPath.transform.position);

        start.NextPath = nextPath;
        nextPath.lastNode = start.gameObject;
    }

    /// <summary>
    /// SwitchNode is found on a child, so lastPath.nextNode may be that child while both branches
    /// get the root object as lastNode. No path is added after it: its TopPath and BottomPath come
    /// with the prefab, and the caller fills them.
    /// </summary>
    public SwitchNode GenerateSwitchPath (PathObject lastPath) {

        GameObject switchObj = Instantiate(SwitchPrefab);
        SwitchNode sn = switchObj.GetComponentInChildren<SwitchNode>();

        sn.LastPath = lastPath;
        lastPath.nextNode = sn.gameObject;

        switchObj.transform.position = 
            lastPath.nextPosition.position - (sn.entry.position - switchObj.transform.position);

        sn.TopPath.lastNode = switchObj;
        sn.BottomPath.lastNode = switchObj;

        return sn;
    }

    public BaseNode GenerateInductorAndPath (PathObject lastPath) {
        GameObject inductorObj = Instantiate(InductorPrefab);
        Inductor n = inductorObj.GetComponent<Inductor>();

        inductorObj.transform.position =
            lastPath.nextPosition.position - (n.EntryPoint.position - inductorObj.transform.position);

        
        lastPath.nextNode = inductorObj;
        n.LastPath = lastPath;

        Transform nextpos = n.ExitPoint;

        GameObject pathobj2 = Instantiate(this.StraightPathPrefab);

        PathObject nextPath2 = pathobj2.GetComponent<PathObject>();

        pathobj2.transform.position = nextpos.position - (nextPath2.startPosition.position - nextPath2.transform.position);

        nextPath2.lastNode = inductorObj;
        n.NextPath = nextPath2;

        return n;
    }

    public BaseNode GenerateOpAmpAndPath(PathObject lastPath) {
        GameObject opAmpObj = Instantiate(OpAmpPrefab);
        OpAmpNode n = opAmpObj.GetComponent<OpAmpNode>();

        opAmpObj.transform.position =
            lastPath.nextPosition.position - (n.EntryPoint.position - opAmpObj.transform.position);

        // Besides the shared placement and linking, the op-amp gets its heal amount and hint mode
        // set here.
        if (endless) n.HealAmmount = 0.8f;

        lastPath.nextNode = opAmpObj;
        n.LastPath = lastPath;
        n.EasyMode = this.HintsOn;

        Transform nextpos = n.ExitPoint;

        GameObject pathobj2 = Instantiate(this.StraightPathPrefab);

        PathObject nextPath2 = pathobj2.GetComponent<PathObject>();

        pathobj2.transform.position = nextpos.position - (nextPath2.startPosition.position - nextPath2.transform.position);

        nextPath2.lastNode = opAmpObj;
        n.NextPath = nextPath2;

        return n;
    }

    /// <summary>
    /// Takes a node that is already instantiated, so the caller chooses which prefab to use.
    /// </summary>
    protected void GenerateLogicNodeAndPath(PathObject lastPath, GameObject node) {
        LogicNode logNode = node.GetComponent<LogicNode>();
        logNode.SetFusable(this.Fused);

        node.transform.position =
            lastPath.nextPosition.position - (logNode.EntryPoint.position - node.transform.position);

        logNode.EasyMode = this.HintsOn;

        lastPath.nextNode = node;
        logNode.LastPath = lastPath;

        Transform nextpos = logNode.ExitPoint;

        GameObject pathobj2 = null;
        // Nodes with three or more columns are followed by VictoryPathPrefab, and the others by a
        // straight path.
        if (logNode.Columns.Length >= 3) {
            pathobj2 = Instantiate(this.VictoryPathPrefab);
        } else {
            pathobj2 = Instantiate(this.StraightPathPrefab);
        }

        PathObject nextPath2 = pathobj2.GetComponent<PathObject>();

        pathobj2.transform.position = nextpos.position - (nextPath2.startPosition.position - nextPath2.transform.position);

        nextPath2.lastNode = node;
        logNode.NextPath = nextPath2;
    }

    /// <summary>
    /// Checks whether a new path should be generated after the player's current node
    /// </summary>
    protected bool ShouldGenerateMore(out bool startPoint, out StartNode start) {
      
        // currentNode must be non-null; PremadePathGen checks it before calling.
        GameObject nextObj = player.currentNode;
        start = null;
        PathObject NextPath = null;
        startPoint = false;
        SwitchNode sw = nextObj.GetComponent<SwitchNode>();
        LogicNode lg = nextObj.GetComponent<LogicNode>();
        StartNode sn = nextObj.GetComponent<StartNode>();
        OpAmpNode on = nextObj.GetComponent<OpAmpNode>();
        Inductor inductor = nextObj.GetComponent<Inductor>();
        Inverter inverter = nextObj.GetComponent<Inverter>();

        if (sw != null) {
            return false;
        } else if (lg != null) {

            NextPath = lg.NextPath;

            if (NextPath.nextNode == null) {
                return true;
            } else {
                return false;
            }

        } else if (sn != null) {
            startPoint = true;
            start = sn;
            NextPath = sn.NextPath;
        } else if (on != null) {

            NextPath = on.NextPath;

            if (NextPath.nextNode == null) {
                return true;
            } else {
                return false;
            }
        } else if (inductor != null) {

            NextPath = inductor.NextPath;

            if (NextPath.nextNode == null) {
                return true;
            } else {
                return false;
            }
        } else if (inverter != null) {

            NextPath = inverter.NextPath;

            if (NextPath.nextNode == null) {
                return true;
            } else {
                return false;
            }
        }

        return (NextPath == null);
    }

    /// <summary>
    /// Returns the NextPath of the player's current node. This requires that node to carry a
    /// BaseNode.
    /// </summary>
    protected PathObject GetEndOfCurrentPath () {
        BaseNode node = player.currentNode.GetComponent<BaseNode>();
        return node.NextPath;
    }

}
