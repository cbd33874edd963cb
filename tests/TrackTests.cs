/*
 * Plays levels with clicks, key presses and frames, leaving node after node with Pass and checking
 * how the Player, the HUD and the generated track respond. Pass solves a logic node or picks a
 * fork branch and returns the node reached, and Ahead reads the node already built beyond the
 * current one. Track combines the two to log one name per generator call, while the shared seen
 * set gathers every object name met, so a test can show that a node kind never appeared. Most
 * tests start a run by clicking the start exit and calling Arrive before reading the current node.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Running a level, logic nodes, forks, op-amps, inductors, inverters, hints, premade levels
/// and casual mode, played through the scenes with clicks and keys.
/// </summary>
public class TrackTests : GameTest
{
    /// <summary>
    /// Read as an integer by the damage checks; it falls by about 16.5 per health point.
    /// </summary>
    string Power => Ui.Power.text;

    // Leaves the Player's node: a fork by a click above or below it, any other node by its exit
    // (a logic node solved first); returns the node reached.
    GameObject Pass(bool top = true)
    {
        GameObject node = Player.currentNode;
        // A fork has no exit, so its branch is chosen by clicking one unit above or below it.
        if (node.GetComponent<SwitchNode>() != null)
            Host.Click((Vector2)node.transform.position + new Vector2(0, top ? 1 : -1));
        else
        {
            // Solving the node first makes the following exit click count as correct.
            if (node.GetComponent<LogicNode>() is LogicNode logic)
                SetOutput(logic, true);
            Host.Click(ExitOf(node));
        }
        // Read after Arrive, so the returned node is the one reached, not the one left.
        Arrive(node);
        return Player.currentNode;
    }

    // The node the Player's current node leads to (built when the Player arrived there).
    string Ahead() => Player.currentNode.GetComponent<BaseNode>().NextPath.nextNode.name.Replace("(Clone)", "");

    /// <summary>
    /// Names of every object met during Track; kept across Track calls and cleared by hand between
    /// levels.
    /// </summary>
    readonly HashSet<string> seen = new HashSet<string>();

    // Passes nodes until the generator has been called that often: once on loading and once
    // on each arrival at a node other than a fork (a fork's branches come with it).
    void Track(List<string> calls, int count)
    {
        // Entry 0 comes from loading, so a count of 6 means five more arrivals at nodes other than
        // forks.
        while (calls.Count < count)
        {
            // Forks are skipped because their branches are built together with them, with no
            // generator call of their own.
            if (Pass().GetComponent<SwitchNode>() == null)
                calls.Add(Ahead());
            seen.UnionWith(Host.Objects.Select(g => g.name));
        }
    }

    /// <summary>
    /// Stops only once a node carrying T is reached.
    /// </summary>
    void PassUntil<T>() where T : Component
    {
        while (Player.currentNode.GetComponent<T>() == null)
            Pass();
    }

    [Fact]
    public void StartExitStartsTheRunAndNodesFarBehindAreDestroyed()
    {
        Begin("Easy");
        GameObject start = Player.currentNode;
        GameObject first = start.GetComponent<StartNode>().NextPath.nextNode;
        Assert.NotNull(first); // generated ahead before the run starts
        // Without the start click the Player stays at the origin, even after a second.
        Host.Run(1);
        Assert.False(Player.started);
        Assert.Equal(Vector3.zero, Player.transform.position);

        Host.Click(Scenes.StartExit);
        Host.Run(0.2f);
        Assert.True(Player.started);
        // 0.2 s after the click the Player is between the start and the first node.
        Assert.InRange(Player.transform.position.x, 0.5f, first.transform.position.x);
        Arrive(start);
        Assert.Same(first, Player.currentNode);
        // Each pass moves the Player strictly to the right, until it is 80 units along.
        while (Player.transform.position.x < 80)
        {
            float x = Player.transform.position.x;
            Assert.True(Pass().transform.position.x > x);
        }
        // Unity compares a destroyed object as equal to null, so this checks that the start node
        // has been destroyed.
        Assert.True(start == null);
        // No node remains more than 50 units behind the Player.
        Assert.DoesNotContain(FindAll<BaseNode>(), n => n.transform.position.x < Player.transform.position.x - 50);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LogicNodeScoresOnATrueExitAndHurtsOnAFalseOne()
    {
        Begin("Easy");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        // A two-switch node reached with a combo to lose.
        LogicNode node;
        // The search needs a two-switch node with a non-zero combo, so one wrong exit shows both
        // damage and the loss of the combo.
        while ((node = Player.currentNode.GetComponent<LogicNode>()) == null || node.Buttons.Length != 2 || Ui.Combo.text == "0")
            Pass();
        Assert.False(Output(node));
        int power = int.Parse(Power);
        Host.Click(ExitOf(node.gameObject));
        Host.Run(0.1f);
        Assert.InRange(int.Parse(Power), power - 18, power - 15); // one health point is 16.5
        Assert.Equal("0", Ui.Combo.text);
        // After a wrong exit the Player stays on the node.
        Assert.Same(node.gameObject, Player.currentNode);

        LogicGate second = Switches(node)[1];
        bool was = second.output;
        // K flips the second switch, and clicking that switch's button flips it back.
        Host.PressKey(KeyCode.K);
        Host.Frame();
        Assert.NotEqual(was, second.output);
        Host.Click(node.Buttons[1].transform.position);
        Host.Frame();
        Assert.Equal(was, second.output);
        SetOutput(node, true);
        int score = int.Parse(Ui.Score.text);
        Host.Click(ExitOf(node.gameObject));
        Host.Run(0.1f);
        // The wrong exit reset the combo to zero, so no combo percentage is added and the award is
        // 33.
        Assert.Equal(score + 33, int.Parse(Ui.Score.text));
        ScoreFlourish flourish = Find<ScoreFlourishManager>().Flourish;
        Assert.True(flourish.gameObject.activeSelf);
        Assert.Equal("+33", flourish.Text.text);
        Arrive(node.gameObject);
        Assert.NotNull(Player.currentNode); // the Player went on

        // On a four-switch node key i flips switch i.
        Begin("OrAnd");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        node = Pass().GetComponent<LogicNode>();
        Host.PressKey(KeyCode.J);
        Host.Frame();
        Host.PressKey(KeyCode.Semicolon);
        Host.Frame();
        Assert.Equal(new[] { true, false, true, true }, Switches(node).Select(s => s.output));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FusedSwitchHurtsWhenFlippedAgain()
    {
        Begin("Hard");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        PassUntil<LogicNode>();
        LogicNode node = Player.currentNode.GetComponent<LogicNode>();
        int power = int.Parse(Power);
        // The first flip costs at most one point of power, from 0.1 s of decay; flipping the same
        // switch again costs a whole health point.
        Host.Click(node.Buttons[0].transform.position);
        Host.Run(0.1f);
        Assert.InRange(int.Parse(Power), power - 1, power);
        Host.Click(node.Buttons[0].transform.position);
        Host.Run(0.1f);
        Assert.InRange(int.Parse(Power), power - 18, power - 15);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ForkTakesTheTopBranchOnAClickAboveAndTheBottomOneBelow()
    {
        Begin("Easy");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        foreach (bool top in new[] { true, false })
        {
            PassUntil<SwitchNode>();
            SwitchNode fork = Player.currentNode.GetComponent<SwitchNode>();
            GameObject expected = (top ? fork.TopPath : fork.BottomPath).nextNode;
            Assert.Same(expected, Pass(top));
            // After taking a branch the Player is 4 units above or below the fork.
            Assert.Equal(fork.transform.position.y + (top ? 4 : -4), Player.transform.position.y, 3);
        }
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OpAmpHealsInductorBringsAHintInverterInverts()
    {
        Begin("OrAnd");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        PassUntil<OpAmpNode>();
        Host.Run(2);
        int power = int.Parse(Power);
        Pass();
        // Passing the op-amp raises power by more than 15, close to one health point of 16.5.
        Assert.True(int.Parse(Power) > power + 15);

        // In OrAnd the top path from the op-amp leads to an inductor.
        Inductor inductor = Pass(true).GetComponent<Inductor>();
        Assert.Equal("", Ui.HintCount.text);
        Assert.False(Player.HintObject.activeSelf);
        Host.Click(ExitOf(inductor.gameObject));
        // Waits up to 180 frames for the helper sprite to reach the Player's hint object and hide.
        for (int i = 0; i < 180 && inductor.HelperSprite.activeSelf; i++)
            Host.Frame();
        Assert.False(inductor.HelperSprite.activeSelf);
        Assert.True((inductor.HelperSprite.transform.position - Player.HintObject.transform.position).magnitude < 0.5f);
        // The hint count updates one frame after the sprite lands.
        Host.Frame();
        Assert.Equal("1", Ui.HintCount.text);
        Assert.True(Player.HintObject.activeSelf);
        Assert.Empty(Host.Errors);

        Begin("Tutorial3");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        Assert.NotNull(Player.currentNode.GetComponent<Inverter>());
        // Tutorial3 starts at an inverter with the Player negative; passing the inverter makes the
        // Player positive.
        Assert.False(Player.IsPositive());
        Pass();
        Assert.True(Player.IsPositive());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HintShowsTheValuesOfTheExitAndGateOutputs()
    {
        Begin("Easy");
        Player.AddHint();
        Player.AddHint();
        Player.Hint(); // the start node is no logic node: nothing spent
        Host.Frame();
        Assert.Equal("2", Ui.HintCount.text);
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        PassUntil<LogicNode>();
        LogicNode node = Player.currentNode.GetComponent<LogicNode>();
        LogicGate[] gates = node.Columns.SelectMany(c => c.LogicGates).ToArray();
        Assert.DoesNotContain(gates, g => g.outputStatus.activeSelf || g.outputStatusBlack.activeSelf);

        Player.Hint();
        Player.Hint(); // one hint a node
        Host.Frame();
        Assert.Equal("1", Ui.HintCount.text);
        // One hint sprite is launched for the exit and one for each gate.
        Assert.Equal(1 + gates.Length, FindAll<HintSpriteMove>().Count(h => h.gameObject.activeInHierarchy));
        // After 1.5 s the sprites have finished and the node is in easy mode, with each output
        // showing its on or off marker.
        Host.Run(1.5f);
        Assert.True(node.EasyMode);
        ExitButton exit = node.ExitWrapper.GetComponentInChildren<ExitButton>();
        Assert.Equal(Output(node), exit.OutputOnEasy.activeSelf);
        Assert.Equal(!Output(node), exit.OutputOffEasy.activeSelf);
        foreach (LogicGate gate in gates)
        {
            Assert.True(gate.easyMode);
            Assert.Equal(gate.output, gate.outputStatus.activeSelf);
            Assert.Equal(!gate.output, gate.outputStatusBlack.activeSelf);
        }
        Assert.DoesNotContain(FindAll<HintSpriteMove>(), h => h.gameObject.activeInHierarchy);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void PremadeLevelBuildsTheFileThenOneEndAndWins()
    {
        Begin("OrAnd");
        List<SerializedNode> file = SaveLoad.LoadLevel("OrAnd");
        Host.Click(Scenes.StartExit);
        Arrive(Player.currentNode);
        // Taking the bottom branch: the switch (3) has node 4 on top and node 5 below.
        string[] kinds = { "OpAmp", "LogicNode1", "LogicNode2", "LogicNode3", "Inductor", "Fork" };
        foreach (int i in new[] { 0, 1, 2, 3, 5, 6 })
        {
            GameObject node = Player.currentNode;
            // Each file entry's nodeType indexes kinds, giving the prefab name that the scene node
            // must carry.
            Assert.Equal(kinds[(int)file[i].nodeType] + "(Clone)", node.name);
            if (node.GetComponent<LogicNode>() is LogicNode logic)
            {
                Assert.Equal(file[i].inputs, Switches(logic).Select(s => s.output));
                Assert.Equal(file[i].Columns.SelectMany(c => c.gates), logic.Columns.SelectMany(c => c.LogicGates).Select(g => g.gateType));
            }
            if (node.GetComponent<SwitchNode>() is SwitchNode fork)
                Assert.Equal(kinds[(int)file[4].nodeType] + "(Clone)", fork.TopPath.nextNode.name);
            Pass(false);
        }
        GameObject end = Player.currentNode;
        Assert.StartsWith("PathEnd", end.name);
        // Three seconds later nothing has been built past the end: there is one PathEnd and it has
        // no next node.
        Host.Run(3);
        Assert.Single(Host.Objects, g => g.name.StartsWith("PathEnd"));
        Assert.Null(end.GetComponent<BaseNode>().NextPath.nextNode);

        // Exiting the end node wins the level, so Continue shows and Restart does not.
        Host.Click(ExitOf(end));
        Host.Run(5);
        Assert.True(Ui.Continue.gameObject.activeSelf);
        Assert.False(Ui.Restart.gameObject.activeSelf);
        Assert.Equal("" + Player.GetScore(), Ui.EndScore.text);
        Assert.Single(Host.Objects, g => g.name.StartsWith("PathEnd"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CasualHasNoDamageDecayOrComboAndAFixedSpeed()
    {
        Begin("Casual");
        string power = Power;
        Host.Click(Scenes.StartExit);
        // The highest speed over 20 frames after the start click is the fixed 11.
        float speed = 0;
        for (int i = 0; i < 20; i++)
        {
            Host.Frame();
            speed = Mathf.Max(speed, Player.myBody.velocity.magnitude);
        }
        Assert.Equal(11f, speed, 3);
        Arrive(Player.currentNode);
        PassUntil<LogicNode>();
        LogicNode node = Player.currentNode.GetComponent<LogicNode>();
        // Five seconds on a logic node followed by a wrong exit leave power unchanged, since there
        // is no decay and no damage.
        Host.Run(5);
        Host.Click(ExitOf(node.gameObject)); // a wrong exit
        Host.Run(0.1f);
        Assert.Equal(power, Power);
        Pass();
        PassUntil<LogicNode>();
        Pass(); // a logic node left in time would raise the combo
        Assert.Equal("0", Ui.Combo.text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HardGateComesOncePerGoalAtLeastFiveCallsApartAndCasualHasNoOpAmps()
    {
        Begin("Easy");
        Player.AddScore(1250); // within 300 of the first goal from the start
        var calls = new List<string> { Ahead() };
        Track(calls, 6);
        // Entry 0 is the load call, entries 4 and 5 are the hard gate and then an op-amp, and
        // entries 0–3 hold no hard gate.
        Assert.Equal(new[] { "LogicNode3", "OpAmp" }, calls.Skip(4));
        Assert.DoesNotContain("LogicNode3", calls.Take(4));
        // Standing on the hard gate: back under the goal, so its award tops the score up to the
        // first goal and no further.
        Player.AddScore(1300 - (int)Player.GetScore());
        Track(calls, 10);
        // Entries 5 to 9 hold no hard gate, so a second one cannot come within five calls.
        Assert.DoesNotContain("LogicNode3", calls.Skip(5));
        Assert.InRange(Player.GetScore(), 1500, 2700);
        // Entry 10 brings the hard gate back, six calls after the first one.
        Player.AddScore(2800 - (int)Player.GetScore());
        Track(calls, 11);
        Assert.Equal("LogicNode3", calls[10]);
        Assert.Empty(Host.Errors);

        // Casual: a hard gate in the last 200 points of an interval, and never an op-amp after it.
        Begin("Casual");
        calls = new List<string> { Ahead() };
        seen.Clear();
        Track(calls, 4);
        // At 1400 the score is in the last 200 points before the first goal.
        Player.AddScore(1400 - (int)Player.GetScore());
        Track(calls, 12);
        Assert.Equal("LogicNode3", calls[4]);
        // seen holds every object met during both Track calls.
        Assert.DoesNotContain("OpAmp(Clone)", seen);
        Assert.Empty(Host.Errors);
    }
}
