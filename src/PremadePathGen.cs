/*
 * Builds a level from a serialized node list that Start loads by LevelName. Each frame, when the
 * player's current node needs a successor, the next serialized node is built at the end of the
 * current path. Once the list is used up, it either adds a single end piece (when EndAfterLoaded
 * is set) or returns false, so Update falls back to the inherited endless update. curNode is the
 * shared cursor, and switch nodes advance it further for their branches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PremadePathGen : EndlessPathGen {

    private List<SerializedNode> nodes;
    public string LevelName;
    int curNode;

    private bool endedpath = false;
    // Use this for initialization
    void Start () {
        PathGenStart();

        nodes = SaveLoad.LoadLevel(LevelName);

        // A failed load leaves an empty list, so the level moves straight to the end piece or to
        // endless generation.
        if (nodes == null) {
            Debug.LogError("level load failed");
            nodes = new List<SerializedNode>();
        }
    }
	
	// Update is called once per frame
	void Update () {
        
        if (!loadedPathUpdate())
            if (!this.EndAfterLoaded)
            endlessUpdate();
    }

    /// <summary>
    /// Returns false only when the list is used up and no end piece is built this frame. Any other
    /// outcome, including having nothing to build, returns true and keeps the endless update off.
    /// </summary>
    bool loadedPathUpdate() {
        if (player.Lost()) {
            return true;
        }

        if (player.currentNode != null) {

            bool startPoint = false;
            StartNode start = null;

            if (ShouldGenerateMore(out startPoint, out start)) {
                if (startPoint) {
                    // A start node gets its first path before the end of the current path is read.
                    GeneratestartPath(start);
                }
                PathObject path = this.GetEndOfCurrentPath();

                if (path != null) {

                    if (curNode < nodes.Count) {
                        generateNodeFromSerialized(nodes[curNode], GetEndOfCurrentPath());
                        ++curNode;
                    } else {
                        // endedpath stops a later call from building a second end.
                        if (!endedpath && EndAfterLoaded) {
                            this.GenerateEnd(path);
                            endedpath = true;
                            return true;
                        }

                        return false;
                    }
                }
            }
        }
        return true;
    }

    BaseNode generateNodeFromSerialized(SerializedNode node, PathObject lastPath) {

        GameObject lvlObj = null;

        if (node.nodeType == NodeType.OPAMP) {
            return GenerateOpAmpAndPath(lastPath);
        }

      

        if (node.nodeType == NodeType.LOGIC) {
            lvlObj = Instantiate(LogicGatePrefab);
        } else if (node.nodeType == NodeType.LOGIC_2) {
            lvlObj = Instantiate(LogicGatePrefab4);
        } else if (node.nodeType == NodeType.LOGIC_4) {
            lvlObj = Instantiate(LogicGatePrefab8);
        } else if (node.nodeType == NodeType.INDUCTOR) {
            return GenerateInductorAndPath(lastPath);
        }

        // For a switch, nodes[curNode+1] goes on the top branch and the following node on the
        // bottom branch; the caller's ++curNode then steps past them. Example: a switch at 5 gives
        // top 6 and bottom 7, and the next node read is 8. A branch that is itself a switch uses
        // up its own children first.
        if (node.nodeType == NodeType.SWITCH) {
            SwitchNode sn = GenerateSwitchPath(lastPath);

            setupSwitchChild(sn.TopPath);
            setupSwitchChild(sn.BottomPath);

            lvlObj = sn.gameObject;
        } else {
            // Logic nodes are set up from the serialized data before they are placed and linked.
            setupNode(lvlObj.GetComponent<LogicNode>(), node);
            GenerateLogicNodeAndPath(lastPath, lvlObj);
        }
        return lvlObj.GetComponent<BaseNode>();
    }

    void setupSwitchChild (PathObject basePath) {
        ++curNode;
        if (curNode < nodes.Count) {
            BaseNode n = generateNodeFromSerialized(nodes[curNode], basePath);

            n.LastPath = basePath;
        }
    }

    void setupNode(LogicNode logicNode, SerializedNode node) {

        logicNode.InitializeFromSerializedNode(node);
    }
}
