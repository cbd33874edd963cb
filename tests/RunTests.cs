/*
 * Plays the Easy, HardEndless and Tutorial scenes through the shared GameTest host by stepping
 * frames, clicking and pressing keys, and then reads the Player, the HUD in Ui and the save state.
 * The first tests drive a run along the track: NextLogicNode walks to the next logic node, and
 * then Pass solves it or LoseByWrongExits fails it. The later tests call AddScore,
 * getLevelSection, Heal, TakeDamage, Lose, WinGame and SetComboTime directly, to fix the score
 * goals, health limits and combo-bar rules that the played tests depend on. Each test starts from
 * Begin with a level name, and most of them end by checking that Host.Errors is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Combo, HUD, end of a run, quitting and the tutorial played through the level scenes, then
/// the score, health, loss and combo-bar rules they rest on.
/// </summary>
public class RunTests : GameTest
{
    /// <summary>
    /// Health rises with decay and damage, with 1 as the best value; the tests keep it between 1
    /// and 7, and only damage taken at 7 ends the run.
    /// </summary>
    float Health => Get<float>(Player, "health");

    /// <summary>
    /// Every click is followed by one frame, so the input has been handled before the caller reads
    /// any state.
    /// </summary>
    static void Click(Vector2 p) { Host.Click(p); Host.Frame(); }

    /// <summary>
    /// An LED counts as lit only if its colour equals the on colour exactly, so a dimmed or
    /// flickering LED counts as off.
    /// </summary>
    static int Lit(List<Image> leds, Color on) => leds.Count(l => l.color.Equals(on));

    /// <summary>
    /// Overload for a score LED group, used with Select(Lit) and when counting fully lit end-paper
    /// bubbles.
    /// </summary>
    static int Lit(LEDScore led) => Lit(led.LEDS, led.OnColor);

    // Starts the run if needed, then passes forks (top branch) and other nodes until a logic node.
    LogicNode NextLogicNode()
    {
        // The loop is capped at 20 steps. The null-conditional makes an unset current node count
        // as not yet a logic node.
        for (int i = 0; i < 20 && Player.currentNode?.GetComponent<LogicNode>() == null; i++)
        {
            GameObject node = Player.currentNode;
            // A fork is left by clicking one unit above its centre, which TrackTests shows takes
            // the top branch.
            if (node != null && node.GetComponent<SwitchNode>() != null)
                Click((Vector2)node.transform.position + new Vector2(0, 1));
            else if (node != null)
                Click(ExitOf(node));
            Arrive(node);
        }
        // After 20 steps without reaching a logic node this returns null, or it throws if the
        // current node itself is null.
        return Player.currentNode.GetComponent<LogicNode>();
    }

    void Pass(LogicNode node)
    {
        // The outputs are made true before the exit click, so the exit counts as correct and
        // scores.
        SetOutput(node, true);
        Click(ExitOf(node.gameObject));
    }

    // Takes the exit with a false output until the run is lost.
    void LoseByWrongExits(LogicNode node)
    {
        SetOutput(node, false);
        // Up to ten tries, with an extra frame after each. A loss only follows damage taken at
        // health 7, so from a lower health several wrong exits are needed.
        for (int i = 0; i < 10 && !Player.Lost(); i++)
        {
            Click(ExitOf(node.gameObject));
            Host.Frame();
        }
    }

    [Fact]
    public void LeavingInTimeRaisesTheComboAndOverstayingDropsIt()
    {
        Begin("Easy");
        LogicNode node = NextLogicNode();
        // After 40% of the node's combo time has run, close to 0.6 of it remains; the range allows
        // for frame steps.
        Host.Run(node.ComboTime * 0.4f);
        // About 0.59 of the node's time is left: the bar shows it and three of four LEDs are lit.
        Assert.InRange(Ui.comboTimer.LightCombo.fillAmount, 0.55f, 0.6f);
        Assert.Equal(3, Lit(Ui.comboTimerVert.LEDS, Ui.comboTimerVert.LEDOn));
        Assert.False(Ui.comboTimerVert.LEDS[3].color.Equals(Ui.comboTimerVert.LEDOn));
        Pass(node);
        Assert.Equal("1", Ui.Combo.text);
        Host.Run(0.05f);
        Assert.Equal(9f, Player.myBody.velocity.magnitude, 3); // base speed 8 plus one

        node = NextLogicNode();
        string combo = Ui.Combo.text;
        Assert.NotEqual("0", combo);
        Host.Run(node.ComboTime - 1.2f); // 1.1 s left: the ticking has started, the combo holds
        Assert.True(node.TimerAlert.isPlaying);
        Assert.Equal(combo, Ui.Combo.text);
        // Another 1.4 s runs 0.2 s past the node's time, so the combo has expired: the count is 0,
        // the drop sound plays and the speed is back to the base 8.
        Host.Run(1.4f);
        Assert.Equal("0", Ui.Combo.text);
        Assert.True(Player.comboDrop.isPlaying);
        Assert.Equal(8f, Get<float>(Player, "Movespeed"));
        Assert.True(Ui.comboTimer.LightCombo.fillAmount <= 0);
        Assert.Equal(0, Lit(Ui.comboTimerVert.LEDS, Ui.comboTimerVert.LEDOn));
        // The combo-drop message blinks in place of the combo count, which comes back after it.
        Assert.True(Ui.ComboError2.activeSelf);
        Assert.False(Ui.Combo.gameObject.activeSelf || Ui.ComboLabel.activeSelf);
        // 3.5 s is longer than the combo-drop message blinks.
        Host.Run(3.5f);
        Assert.False(Ui.ComboError.activeSelf || Ui.ComboError2.activeSelf);
        Assert.True(Ui.Combo.gameObject.activeSelf && Ui.ComboLabel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HudShowsScorePowerResistanceHintsAndGoalProgress()
    {
        Begin("Easy");
        LogicNode node = NextLogicNode();
        // With no hints held, the count is empty rather than "0".
        Assert.Equal("", Ui.HintCount.text);
        Assert.Equal("Ω: 0", Ui.Resistance.text);
        Pass(node);
        // The first goal's newest LED flickers on and off after scoring.
        Image led = Ui.LEDScoreBubbles[0].LEDS[0];
        var seen = new HashSet<string>();
        // Six frames sample the LED; seeing exactly two distinct colours shows that it toggled in
        // that window.
        for (int i = 0; i < 6; i++)
        {
            Host.Frame();
            seen.Add(led.color.ToString());
        }
        Assert.Equal(2, seen.Count);
        Assert.Equal("" + Player.GetScore(), Ui.Score.text);
        Assert.Equal("Ω: 3", Ui.Resistance.text);
        // Power maps health 1..7 onto 99..0. For example, health 2.5 gives 99*(1-1.5/6) = 74.25,
        // shown as "74", and one health point is 99/6 = 16.5.
        Assert.Equal(string.Format("{0:00}", 99 * (1 - (Health - 1) / 6)), Ui.Power.text);
        Player.AddHint();
        Host.Frame();
        Assert.Equal("1", Ui.HintCount.text);

        Host.Run(1f);
        Assert.Equal(Ui.LEDScoreBubbles[0].OnColor, led.color); // lit again after the flicker
        Player.AddScore(2000); // well into the band between the first and second goal
        Host.Run(1.5f);
        float score = Player.GetScore();
        Assert.Equal("" + score, Ui.Score.text);
        Assert.Equal(1f, Ui.ScoreBubbles[0].Fill.fillAmount);
        // The second bubble fills with progress from the first goal at 1500 to the second at 3000.
        // For example, a score of 2033 fills (2033-1500)/1500 ≈ 0.355.
        Assert.Equal((score - 1500) / 1500, Ui.ScoreBubbles[1].Fill.fillAmount, 0.0001f);
        Assert.False(Ui.ScoreBubbles[2].gameObject.activeSelf);
        // Lit LEDs per goal bubble: the passed goal is full at 4, the goal in progress shows 2 and
        // the third shows none.
        Assert.Equal(new[] { 4, 2, 0 }, Ui.LEDScoreBubbles.Select(Lit));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HealthDecaysAndDamageLosesTheRunUnlessPastTheFirstGoal()
    {
        Begin("Easy");
        LogicNode node = NextLogicNode();
        float health = Health;
        Host.Run(1f);
        // Health rises by about 0.1 for each second spent on the node.
        Assert.Equal(health + 0.1f, Health, 0.005f);
        LoseByWrongExits(node);
        // A loss leaves health at its cap of 7.
        Assert.Equal(7f, Health);
        Host.Run(3f);
        // Below the first goal the end screen offers only Restart, shows a score of 0 and no
        // high-score mark.
        Assert.True(Ui.Restart.gameObject.activeSelf);
        Assert.False(Ui.Restart2.gameObject.activeSelf || Ui.Continue.gameObject.activeSelf);
        Assert.Equal("0", Ui.EndPaper.ScoreText.text);
        Assert.False(Ui.EndPaper.HighScoreMark.activeSelf);
        Assert.Empty(Host.Errors);

        Begin("Easy");
        node = NextLogicNode();
        // 1600 passes the first goal of 1500. The end screen then offers Restart2 and Continue,
        // marks a high score and a new level, and the save moves on to level 1.
        Player.AddScore(1600);
        LoseByWrongExits(node);
        Host.Run(4f);
        Assert.True(Ui.Restart2.gameObject.activeSelf && Ui.Continue.gameObject.activeSelf);
        Assert.False(Ui.Restart.gameObject.activeSelf);
        Assert.Equal("1600", Ui.EndScore.text);
        PaperScreen paper = Ui.EndPaper;
        Assert.Equal(paper.ShownPosition, paper.Paper.transform.localPosition);
        Assert.Equal("1600", paper.ScoreText.text);
        Assert.True(paper.HighScoreMark.activeSelf && paper.NewLevelMark.activeSelf);
        GameSaveState saved = Saved();
        Assert.Equal(1600, saved.HighscoreFromLevel("Easy"));
        Assert.Equal(1, saved.CurrentLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EscapeSavesSlidesTheHudOutAndReturnsToTheMenu()
    {
        Begin("Easy");
        Click(Scenes.StartExit);
        Host.Run(2f);
        // After two seconds the upper-left HUD has settled at its shown position.
        Assert.Equal(new Vector3(-12, 18, 0), Ui.UpperLeftUI.transform.localPosition);
        Player.AddScore(700);
        Host.PressKey(KeyCode.Escape);
        // 0.9 s after Escape the HUD panels have slid off to the sides, and 0.5 s later the menu
        // scene has loaded.
        Host.Run(0.9f);
        Assert.True(Ui.UpperLeftUI.transform.localPosition.x < -100);
        Assert.True(Ui.UpperRightUI.transform.localPosition.x > 100);
        Assert.True(Ui.LowerLeftUI.transform.localPosition.x < -900);
        Host.Run(0.5f);
        Assert.Equal("Menu3", Scene);
        GameSaveState saved = Saved();
        // The 700 is saved as Easy's high score even though it is below the first goal, and the
        // level index stays at 0.
        Assert.Equal(700, saved.HighscoreFromLevel("Easy"));
        Assert.Equal(0, saved.CurrentLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TutorialHintsFollowThePlayAndItsEndLeadsToScene2()
    {
        Begin("Tutorial");
        HintPanel[] panels = Find<HintSystem>().Hints.ToArray();
        var gates = (GateHintPanel)panels[2];
        HintSlides slides = Find<HintSlides>();
        // Checked through the hierarchy, so a panel under a hidden parent also counts as hidden.
        bool[] Shown() => panels.Select(p => p.HintContainer.activeInHierarchy).ToArray();
        Host.Run(0.6f);
        Assert.Equal(new[] { true, false, false, false }, Shown());
        // Two advances step the first panel's three slides to the last one.
        slides.Advance();
        slides.Advance();
        Assert.Equal(new[] { false, false, true }, slides.Slides.Select(s => s.activeSelf));
        slides.Advance(); // past the last slide the input closes the first panel
        Host.Run(0.6f);
        Assert.Equal(new[] { false, true, false, false }, Shown());

        // The second panel waits for a solved node: neither the start click nor switches close it.
        LogicNode node = NextLogicNode();
        SetOutput(node, true);
        Assert.Equal(new[] { false, true, false, false }, Shown());
        Click(ExitOf(node.gameObject));
        Host.Run(0.2f);
        Assert.Equal(new[] { false, false, false, false }, Shown()); // the gate hint waits its delay
        Host.Run(0.9f);
        Assert.Equal(new[] { false, false, true, false }, Shown());
        Assert.Equal(new[] { true, false }, gates.Lables.Select(l => l.activeSelf));
        Pass(NextLogicNode());
        Host.Run(1.1f);
        Assert.Equal(new[] { false, true }, gates.Lables.Select(l => l.activeSelf));
        var blink = new HashSet<bool>();
        // Over 40 frames the first gate highlight stays on while the second one blinks, which
        // shows up as both states being seen.
        for (int i = 0; i < 40; i++)
        {
            Host.Frame();
            Assert.True(gates.highlights[0].HighlightObject.activeSelf);
            blink.Add(gates.highlights[1].HighlightObject.activeSelf);
        }
        Assert.Equal(2, blink.Count);
        // The tutorial is not marked as played until its last logic node is passed.
        Assert.False(Save.TutorialPlayed);
        Pass(NextLogicNode());
        Host.Run(0.1f);
        Assert.False(gates.gameObject.activeSelf);
        Host.Run(2.5f);
        Assert.Equal("Scene2", Scene);
        GameSaveState saved = Saved();
        Assert.True(saved.TutorialPlayed);
        Assert.Empty(Host.Errors);

        // The skip button at the corner of the view goes straight to Scene2.
        Begin("Tutorial");
        // Clicking at the ender's position switches to Scene2 at once, without running any frames.
        Click(Find<TutorialEnder>().transform.position);
        Assert.Equal("Scene2", Scene);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AddScoreTopsUpTheQuarterAwardAndAddsOnePercentPerComboStep()
    {
        Begin("Easy");
        Assert.Equal(1500, Player.AddScore(250)); // 250 falls short of the first goal
        Assert.Equal(250, Player.AddScore(250));  // at the goal it is not topped up
        // Each combo step adds one percent to later awards, so twenty steps add 20%.
        for (int i = 0; i < 20; i++)
            Player.ComboUpdate(true);
        // 1750 + 250 + 50 misses the second goal: the base becomes 1250, plus 20%.
        Assert.Equal(1500, Player.AddScore(250));
        // 1750 plus the 1500 award lands at 3250, which is past the second goal.
        Assert.Equal(3250f, Player.GetScore());
        Assert.Equal(39, Player.AddScore(33));   // 6.6 truncated
        Assert.Equal(-39, Player.AddScore(-33)); // -6.6 truncated toward zero
        // Adding and then removing 33 cancel out, leaving 3250.
        Assert.Equal(3250f, Player.GetScore());
        // 1300 plus 20% is 1560, which takes the score to 4810, beyond the goal at 4750.
        Player.AddScore(1300);
        Assert.Equal(300, Player.AddScore(250)); // past every goal no top-up
    }

    [Fact]
    public void LevelSectionIsTheFirstGoalNotPassed()
    {
        Begin("Easy");
        // The running totals are 0, 1500, 1501, 4500, 4501, 4750 and 4751. A total equal to a goal
        // stays in that goal's section and one point more moves on, which puts goals at 1500, 4500
        // and 4750 with one more between the first two.
        int[] adds = { 0, 1500, 1, 2999, 1, 249, 1 };
        int[] sections = { 0, 0, 1, 2, 3, 3, 4 };
        for (int i = 0; i < adds.Length; i++)
        {
            Player.AddScore(adds[i]);
            Assert.Equal(sections[i], Player.getLevelSection());
        }
    }

    [Fact]
    public void HealthStaysWithinOneAndSevenAndOnlyDamagePastSevenLoses()
    {
        Begin("Easy");
        // Healing cannot take health below 1.
        Player.Heal(5);
        Assert.Equal(1f, Health);
        for (int i = 0; i < 6; i++)
            Player.TakeDamage();
        Assert.Equal(7f, Health);
        Assert.False(Player.Lost());
        // A negative heal neither raises health past 7 nor causes a loss.
        Player.Heal(-3);
        Assert.Equal(7f, Health);
        Assert.False(Player.Lost());
        Player.TakeDamage();
        Assert.True(Player.Lost());
        Assert.Equal(7f, Health);
    }

    [Fact]
    public void ALossPastTheFirstGoalIsNoWinInAnEndlessLevel()
    {
        Begin("HardEndless");
        // 3500 passes the first goal, yet in an endless level the run still ends as lost and
        // unlocks nothing; only the high score is kept.
        Player.AddScore(3500);
        Player.Lose();
        Assert.True(Get<bool>(Ui, "Lost"));
        Assert.Equal(0, Save.CurrentLevel);
        Assert.Equal(3500, Save.HighscoreFromLevel("HardEndless"));
    }

    [Fact]
    public void EndPaperLightsOnlyGoalsStrictlyExceeded()
    {
        // A score equal to the first goal lights no full bubble, and one point more lights one.
        int[] scores = { 1500, 1501 };
        int[] leds = { 0, 1 };
        for (int i = 0; i < scores.Length; i++)
        {
            Begin("Easy");
            Player.AddScore(scores[i]);
            Host.Frame();
            Ui.WinGame(false);
            Assert.Equal(leds[i], Ui.EndPaper.Leds.Count(l => Lit(l) == 4));
        }
    }

    [Fact]
    public void ComboBarsHoldAtZeroUntilAFullTimerArrives()
    {
        Begin("Easy");
        // 0.5 is ignored while the bars are at zero; 1 fills them, and 0.3 shows with 2 of 4 LEDs.
        // After 0, the 0.9 is ignored again until another 1 arrives.
        float[] sent = { 0.5f, 1f, 0.3f, 0f, 0.9f, 1f };
        float[] fill = { 0f, 1f, 0.3f, 0f, 0f, 1f };
        int[] leds = { 0, 4, 2, 0, 0, 4 };
        for (int i = 0; i < sent.Length; i++)
        {
            Ui.SetComboTime(sent[i]);
            Host.Frame();
            Assert.Equal(fill[i], Ui.comboTimer.LightCombo.fillAmount);
            Assert.Equal(leds[i], Lit(Ui.comboTimerVert.LEDS, Ui.comboTimerVert.LEDOn));
        }
    }
}
