using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 13-16 and 19 (combo, HUD, end of a run, quitting, tutorial) played through the level
/// scenes, then the score, health, loss and combo-bar rules they rest on.
/// </summary>
public class RunTests : GameTest
{
    ElectricSprite player;
    UIController ui;

    void Begin(string scene)
    {
        Load(scene);
        player = Find<ElectricSprite>();
        ui = Find<UIController>();
    }

    float Health => Get<float>(player, "health");

    static void Click(Vector2 p) { Host.Click(p); Host.Frame(); }

    static Vector2 ExitOf(BaseNode node) => node.ExitWrapper.transform.position;

    static int Lit(List<Image> leds, Color on) => leds.Count(l => l.color.Equals(on));

    static int Lit(LEDScore led) => Lit(led.LEDS, led.OnColor);

    // Runs until the spark stands on a node other than the one it left.
    void Arrive(GameObject from)
    {
        for (int i = 0; i < 300 && (player.currentNode == null || player.currentNode == from); i++)
            Host.Frame();
        Host.Run(0.1f);
    }

    // Starts the run if needed, then passes forks (top branch) and other nodes until a logic node.
    LogicNode NextLogicNode()
    {
        for (int i = 0; i < 20 && player.currentNode?.GetComponent<LogicNode>() == null; i++)
        {
            GameObject node = player.currentNode;
            if (node != null && node.GetComponent<SwitchNode>() != null)
                Click((Vector2)node.transform.position + new Vector2(0, 1));
            else if (node != null)
                Click(ExitOf(node.GetComponent<BaseNode>()));
            Arrive(node);
        }
        return player.currentNode.GetComponent<LogicNode>();
    }

    // Clicks switches in Gray-code order until the node's output is as wanted.
    static void SetOutput(LogicNode node, bool want)
    {
        for (int k = 1; k < 600 && Get<bool>(node, "output") != want; k++)
        {
            Click(node.Buttons[System.Numerics.BitOperations.TrailingZeroCount(k) % node.Buttons.Length].transform.position);
            node.CalculateLogic();
        }
    }

    void Pass(LogicNode node)
    {
        SetOutput(node, true);
        Click(ExitOf(node));
    }

    // Takes the exit with a false output until the run is lost.
    void LoseByWrongExits(LogicNode node)
    {
        SetOutput(node, false);
        for (int i = 0; i < 10 && !player.Lost(); i++)
        {
            Click(ExitOf(node));
            Host.Frame();
        }
    }

    [Fact]
    public void LeavingInTimeRaisesTheComboAndOverstayingDropsIt()
    {
        Begin("Easy");
        LogicNode node = NextLogicNode();
        Host.Run(node.ComboTime * 0.4f);
        // About 0.59 of the node's time is left: the bar shows it and three of four LEDs are lit.
        Assert.InRange(ui.comboTimer.LightCombo.fillAmount, 0.55f, 0.6f);
        Assert.Equal(3, Lit(ui.comboTimerVert.LEDS, ui.comboTimerVert.LEDOn));
        Assert.False(ui.comboTimerVert.LEDS[3].color.Equals(ui.comboTimerVert.LEDOn));
        Pass(node);
        Assert.Equal("1", ui.Combo.text);
        Host.Run(0.05f);
        Assert.Equal(9f, player.myBody.velocity.magnitude, 3); // base speed 8 plus one

        node = NextLogicNode();
        string combo = ui.Combo.text;
        Assert.NotEqual("0", combo);
        Host.Run(node.ComboTime - 1.2f); // 1.1 s left: the ticking has started, the combo holds
        Assert.True(node.TimerAlert.isPlaying);
        Assert.Equal(combo, ui.Combo.text);
        Host.Run(1.4f);
        Assert.Equal("0", ui.Combo.text);
        Assert.True(player.comboDrop.isPlaying);
        Assert.Equal(8f, Get<float>(player, "Movespeed"));
        Assert.True(ui.comboTimer.LightCombo.fillAmount <= 0);
        Assert.Equal(0, Lit(ui.comboTimerVert.LEDS, ui.comboTimerVert.LEDOn));
        // The combo-drop message blinks in place of the combo count, which comes back after it.
        Assert.True(ui.ComboError2.activeSelf);
        Assert.False(ui.Combo.gameObject.activeSelf || ui.ComboLabel.activeSelf);
        Host.Run(3.5f);
        Assert.False(ui.ComboError.activeSelf || ui.ComboError2.activeSelf);
        Assert.True(ui.Combo.gameObject.activeSelf && ui.ComboLabel.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HudShowsScorePowerResistanceHintsAndGoalProgress()
    {
        Begin("Easy");
        LogicNode node = NextLogicNode();
        Assert.Equal("", ui.HintCount.text);
        Assert.Equal("Ω: 0", ui.Resistance.text);
        Pass(node);
        // The first goal's newest LED flickers on and off after scoring.
        Image led = ui.LEDScoreBubbles[0].LEDS[0];
        var seen = new HashSet<string>();
        for (int i = 0; i < 6; i++)
        {
            Host.Frame();
            seen.Add(led.color.ToString());
        }
        Assert.Equal(2, seen.Count);
        Assert.Equal("" + player.GetScore(), ui.Score.text);
        Assert.Equal("Ω: 3", ui.Resistance.text);
        Assert.Equal(string.Format("{0:00}", 99 * (1 - (Health - 1) / 6)), ui.Power.text);
        player.AddHint();
        Host.Frame();
        Assert.Equal("1", ui.HintCount.text);

        Host.Run(1f);
        Assert.Equal(ui.LEDScoreBubbles[0].OnColor, led.color); // lit again after the flicker
        player.AddScore(2000); // well into the band between the first and second goal
        Host.Run(1.5f);
        float score = player.GetScore();
        Assert.Equal("" + score, ui.Score.text);
        Assert.Equal(1f, ui.ScoreBubbles[0].Fill.fillAmount);
        Assert.Equal((score - 1500) / 1500, ui.ScoreBubbles[1].Fill.fillAmount, 0.0001f);
        Assert.False(ui.ScoreBubbles[2].gameObject.activeSelf);
        Assert.Equal(new[] { 4, 2, 0 }, ui.LEDScoreBubbles.Select(Lit));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HealthDecaysAndDamageLosesTheRunUnlessPastTheFirstGoal()
    {
        Begin("Easy");
        LogicNode node = NextLogicNode();
        float health = Health;
        Host.Run(1f);
        Assert.Equal(health + 0.1f, Health, 0.005f);
        SetOutput(node, false);
        health = Health;
        Click(ExitOf(node));
        Assert.Equal(health + 1f, Health, 0.005f);
        LoseByWrongExits(node);
        Assert.Equal(7f, Health);
        Host.Run(3f);
        Assert.True(ui.Restart.gameObject.activeSelf);
        Assert.False(ui.Restart2.gameObject.activeSelf || ui.Continue.gameObject.activeSelf);
        Assert.Equal("0", ui.EndPaper.ScoreText.text);
        Assert.False(ui.EndPaper.HighScoreMark.activeSelf);
        Assert.Empty(Host.Errors);

        Begin("Easy");
        node = NextLogicNode();
        player.AddScore(1600);
        LoseByWrongExits(node);
        Host.Run(4f);
        Assert.True(ui.Restart2.gameObject.activeSelf && ui.Continue.gameObject.activeSelf);
        Assert.False(ui.Restart.gameObject.activeSelf);
        Assert.Equal("1600", ui.EndScore.text);
        PaperScreen paper = ui.EndPaper;
        Assert.Equal(paper.ShownPosition, paper.Paper.transform.localPosition);
        Assert.Equal("1600", paper.ScoreText.text);
        Assert.Equal(new[] { 4, 0, 0 }, paper.Leds.Select(Lit));
        Assert.True(paper.HighScoreMark.activeSelf && paper.NewLevelMark.activeSelf);
        var saved = new GameSaveState();
        saved.LoadDefault();
        Assert.Equal(1600, saved.HighscoreFromLevel("Easy"));
        Assert.Equal(1, saved.CurrentLevel);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EscapeSavesSlidesTheHudOutShowsAnAdAndReturnsToTheMenu()
    {
        var log = new List<string>();
        Host.Log = log.Add;
        try
        {
            Begin("Easy");
            Find<AddSystem>().BetweenAdTime = 0; // an ad is due at once
            Click(Scenes.StartExit);
            Host.Run(2f);
            Assert.Equal(new Vector3(-12, 18, 0), ui.UpperLeftUI.transform.localPosition);
            player.AddScore(700);
            Host.PressKey(KeyCode.Escape);
            Host.Run(0.9f);
            Assert.True(ui.UpperLeftUI.transform.localPosition.x < -100);
            Assert.True(ui.UpperRightUI.transform.localPosition.x > 100);
            Assert.True(ui.LowerLeftUI.transform.localPosition.x < -900);
            Host.Run(0.5f);
            Assert.Equal("Menu3", SceneManager.GetActiveScene().name);
            Assert.Contains("Advertisement: an ad was shown", log);
            var saved = new GameSaveState();
            saved.LoadDefault();
            Assert.Equal(700, saved.HighscoreFromLevel("Easy"));
            Assert.Equal(0, saved.CurrentLevel);
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Host.Log = Console.WriteLine;
        }
    }

    [Fact]
    public void TutorialHintsFollowThePlayAndItsEndLeadsToScene2()
    {
        Begin("Tutorial");
        HintPanel[] panels = Find<HintSystem>().Hints.ToArray();
        var gates = (GateHintPanel)panels[2];
        HintSlides slides = Find<HintSlides>();
        bool[] Shown() => panels.Select(p => p.HintContainer.activeInHierarchy).ToArray();
        Host.Run(0.6f);
        Assert.Equal(new[] { true, false, false, false }, Shown());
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
        Click(ExitOf(node));
        Host.Run(1.1f);
        Assert.Equal(new[] { false, false, true, false }, Shown());
        Assert.Equal(new[] { true, false }, gates.Lables.Select(l => l.activeSelf));
        Pass(NextLogicNode());
        Host.Run(1.1f);
        Assert.Equal(new[] { false, true }, gates.Lables.Select(l => l.activeSelf));
        var blink = new HashSet<bool>();
        for (int i = 0; i < 40; i++)
        {
            Host.Frame();
            Assert.True(gates.highlights[0].HighlightObject.activeSelf);
            blink.Add(gates.highlights[1].HighlightObject.activeSelf);
        }
        Assert.Equal(2, blink.Count);
        Assert.False(Save.TutorialPlayed);
        Pass(NextLogicNode());
        Host.Run(0.1f);
        Assert.False(gates.gameObject.activeSelf);
        Host.Run(2.5f);
        Assert.Equal("Scene2", SceneManager.GetActiveScene().name);
        var saved = new GameSaveState();
        saved.LoadDefault();
        Assert.True(saved.TutorialPlayed);
        Assert.Empty(Host.Errors);

        // The skip button at the corner of the view goes straight to Scene2.
        Begin("Tutorial");
        Click(Find<TutorialEnder>().transform.position);
        Assert.Equal("Scene2", SceneManager.GetActiveScene().name);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AddScoreTopsUpTheQuarterAwardAndAddsOnePercentPerComboStep()
    {
        Begin("Easy");
        Assert.Equal(1500, player.AddScore(250)); // 250 falls short of the first goal
        Assert.Equal(250, player.AddScore(250));  // at the goal it is not topped up
        for (int i = 0; i < 20; i++)
            player.ComboUpdate(true);
        // 1750 + 250 + 50 misses the second goal: the base becomes 1250, plus 20%.
        Assert.Equal(1500, player.AddScore(250));
        Assert.Equal(3250f, player.GetScore());
        Assert.Equal(39, player.AddScore(33));   // 6.6 truncated
        Assert.Equal(-39, player.AddScore(-33)); // -6.6 truncated toward zero
        Assert.Equal(3250f, player.GetScore());
        player.AddScore(1300);
        Assert.Equal(300, player.AddScore(250)); // past every goal no top-up
    }

    [Fact]
    public void LevelSectionIsTheFirstGoalNotPassed()
    {
        Begin("Easy");
        int[] adds = { 0, 1500, 1, 2999, 1, 249, 1 };
        int[] sections = { 0, 0, 1, 2, 3, 3, 4 };
        for (int i = 0; i < adds.Length; i++)
        {
            player.AddScore(adds[i]);
            Assert.Equal(sections[i], player.getLevelSection());
        }
    }

    [Fact]
    public void HealthStaysWithinOneAndSevenAndOnlyDamagePastSevenLoses()
    {
        Begin("Easy");
        player.Heal(5);
        Assert.Equal(1f, Health);
        for (int i = 0; i < 6; i++)
            player.TakeDamage();
        Assert.Equal(7f, Health);
        Assert.False(player.Lost());
        player.Heal(-3);
        Assert.Equal(7f, Health);
        Assert.False(player.Lost());
        player.TakeDamage();
        Assert.True(player.Lost());
        Assert.Equal(7f, Health);
    }

    [Fact]
    public void ALossAtTheFirstGoalWinsButNeverInAnEndlessLevel()
    {
        Begin("Easy");
        player.AddScore(1500);
        player.Lose();
        Assert.False(Get<bool>(ui, "Lost"));
        Assert.Equal(1, Save.CurrentLevel);
        Assert.Equal(1500, Save.HighscoreFromLevel("Easy"));

        Begin("HardEndless");
        player.AddScore(3500);
        player.Lose();
        Assert.True(Get<bool>(ui, "Lost"));
        Assert.Equal(1, Save.CurrentLevel);
        Assert.Equal(3500, Save.HighscoreFromLevel("HardEndless"));
    }

    [Fact]
    public void EndPaperLightsOnlyGoalsStrictlyExceeded()
    {
        int[] scores = { 1500, 1501, 4500, 4501 };
        int[] leds = { 0, 1, 2, 3 };
        for (int i = 0; i < scores.Length; i++)
        {
            Begin("Easy");
            player.AddScore(scores[i]);
            Host.Frame();
            ui.WinGame(false);
            Assert.Equal(leds[i], ui.EndPaper.Leds.Count(l => Lit(l) == 4));
        }
    }

    [Fact]
    public void ComboBarsHoldAtZeroUntilAFullTimerArrives()
    {
        Begin("Easy");
        float[] sent = { 0.5f, 1f, 0.3f, 0f, 0.9f, 1f };
        float[] fill = { 0f, 1f, 0.3f, 0f, 0f, 1f };
        int[] leds = { 0, 4, 2, 0, 0, 4 };
        for (int i = 0; i < sent.Length; i++)
        {
            ui.SetComboTime(sent[i]);
            Host.Frame();
            Assert.Equal(fill[i], ui.comboTimer.LightCombo.fillAmount);
            Assert.Equal(leds[i], Lit(ui.comboTimerVert.LEDS, ui.comboTimerVert.LEDOn));
        }
    }
}
