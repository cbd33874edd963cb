/*
 * Builds the level HUD as one object tree under a "HUD" root and wires every part into a single
 * UIController. The parts are score and combo texts, goal bubbles with LED rows, combo timers,
 * fades, and a hidden end screen with a paper panel. For tutorial scenes it also adds a hint
 * layer. Flourish, Bubble and Panel are small factories that each return one configured component.
 * Hud and Tutorial combine them with the shared helpers. Tutorial needs the controller that Hud
 * returns, because it hangs its hint layer on the controller's parent and hands the controller to
 * the end panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The in-game HUD and end screen, and the tutorial's hint panels.</summary>
public static partial class Scenes
{
	/// <summary>
	/// Returns a ScoreFlourish on a UI object at (0, 200) with an empty Text of its own; the object
	/// is switched off before returning, so nothing shows until something activates it.
	/// </summary>
	static ScoreFlourish Flourish(string name, GameObject parent)
	{
		GameObject go = UI(name, parent, 0, 200);
		ScoreFlourish flourish = go.AddComponent<ScoreFlourish>();
		flourish.Text = go.AddComponent<Text>();
		flourish.Text.text = "";
		go.SetActive(false);
		return flourish;
	}

	/// <summary>
	/// The bubble object gets a plain Image as its body and a yellow child Image named
	/// "&lt;name&gt; Fill" whose fillAmount starts at 0, so every bubble starts empty whether or
	/// not it is active.
	/// </summary>
	static ScoreBubble Bubble(string name, GameObject parent, float x, float y, bool active)
	{
		GameObject go = UI(name, parent, x, y, active);
		ScoreBubble bubble = go.AddComponent<ScoreBubble>();
		go.AddComponent<Image>();
		bubble.Fill = Img(name + " Fill", go, Color.yellow);
		bubble.Fill.fillAmount = 0;
		return bubble;
	}

	/// <summary>The UIController and every HUD part it uses; panels start where they slide in from.</summary>
	static UIController Hud()
	{
		GameObject hud = UI("HUD");
		UIController ui = Obj("UIController", hud).AddComponent<UIController>();
		// Each corner container is stored on the controller and also kept in a local, so the parts
		// below can be parented to it; the offsets are relative to the HUD root.
		GameObject upperLeft = ui.UpperLeftUI = UI("UpperLeftUI", hud, -319, 18);
		GameObject upperRight = ui.UpperRightUI = UI("UpperRightUI", hud, 532, 0);
		GameObject lowerLeft = ui.LowerLeftUI = UI("LowerLeftUI", hud, -1101, -411);

		ui.ScoreLabel = Txt("ScoreLabel", upperLeft, "SCORE", 0, 0);
		ui.Score = Txt("ScoreText", upperLeft, "0", 100, 0);
		ui.Combo = Txt("ComboText", upperLeft, "0", 100, -40);
		// The controller keeps these as GameObjects, not Texts; both "COMBO LOST" objects sit
		// exactly over the COMBO label at (0, -40) and start hidden.
		ui.ComboLabel = Txt("ComboLabel", upperLeft, "COMBO", 0, -40).gameObject;
		ui.ComboError = Txt("ComboError", upperLeft, "COMBO LOST", 0, -40, false).gameObject;
		ui.ComboError2 = Txt("ComboError2", upperLeft, "COMBO LOST", 0, -40, false).gameObject;
		ui.ComboDrop = Flourish("ComboDrop", upperLeft);
		ui.Power = Txt("PowerText", upperRight, "99", 0, 0);
		ui.Resistance = Txt("ResistanceText", upperRight, "", 0, -40);
		ui.HintCount = Txt("HintCountText", lowerLeft, "", 0, 0);
		ui.help = Btn("HelpButton", lowerLeft, 60, 0);

		ui.ScoreBubbles = new List<ScoreBubble>();
		ui.LEDScoreBubbles = new List<LEDScore>();
		// Three goal bubbles 80 units apart (x = -300, -220, -140 for i = 0, 1, 2), each with an
		// LED row 40 units below it; the two lists stay index-aligned.
		for (int i = 0; i < 3; i++)
		{
			ui.ScoreBubbles.Add(Bubble("ScoreBubble" + i, upperRight, -300 + i * 80, 0, true));
			ui.LEDScoreBubbles.Add(Leds("GoalLED" + i, upperRight, -300 + i * 80, -40));
		}
		// The horizontal combo timer sits below the combo row in the upper-left group, with a cyan
		// LightCombo image as its only light.
		ComboTimer timer = UI("ComboTimer", upperLeft, 0, -80).AddComponent<ComboTimer>();
		timer.LightCombo = Img("LightCombo", timer.gameObject, Color.cyan);
		ui.comboTimer = timer;
		ComboTimerVert vert = UI("ComboTimerVert", lowerLeft, 0, 60).AddComponent<ComboTimerVert>();
		vert.LEDOn = Color.cyan;
		vert.LEDOff = Color.gray;
		vert.LEDS = new List<Image>();
		// Four vertical LEDs 20 units apart (y = 0, 20, 40, 60), created gray, which matches
		// LEDOff, so they start in the off state.
		for (int i = 0; i < 4; i++)
			vert.LEDS.Add(Img("ComboLED" + i, vert.gameObject, Color.gray, 0, i * 20));
		ui.comboTimerVert = vert;

		// BlackOverlay is fully transparent and inactive, StartFade starts opaque black and
		// ScoreFade transparent.
		ui.BlackOverlay = Img("BlackOverlay", hud, new Color(0, 0, 0, 0), 0, 0, false);
		ui.StartFade = Img("StartFade", hud, Color.black);
		ui.ScoreFade = Img("ScoreFade", hud, new Color(0, 0, 0, 0));
		ui.QuitFlip = UI("QuitFlip", hud, 0, 0, false);
		ui.Flicker = UI("Flicker", hud).AddComponent<Animator>();
		ui.Motor = Sound("Motor", hud, "motor");

		// The end screen.
		ui.EndScoreLabel = Txt("EndScoreLabel", hud, "SCORE", 0, 100, false);
		ui.EndScore = Txt("EndScore", hud, "", 0, 50, false);
		ui.WinText = Txt("WinText", hud, "YOU WIN", 0, 200, false);
		ui.Restart = Btn("RestartButton", hud, -100, -200, false);
		ui.Restart2 = Btn("Restart2Button", hud, -100, -200, false);
		ui.Continue = Btn("ContinueButton", hud, 100, -200, false);
		ui.Win = Btn("WinButton", hud, 0, -200, false);
		ui.EndScoreBubbles = new List<ScoreBubble>();
		ui.EndLEDScoreBubbles = new List<LEDScore>();
		// End-screen bubbles are hidden and 100 apart (x = -100, 0, 100), while their LED rows 50
		// below are created active.
		for (int i = 0; i < 3; i++)
		{
			ui.EndScoreBubbles.Add(Bubble("EndBubble" + i, hud, -100 + i * 100, 0, false));
			ui.EndLEDScoreBubbles.Add(Leds("EndLED" + i, hud, -100 + i * 100, -50));
		}
		// The Paper child starts at y = -1200 and inactive, which is the same spot as
		// HiddenPosition, so the panel begins where it slides in from.
		PaperScreen paper = UI("EndPaper", hud).AddComponent<PaperScreen>();
		paper.ShownPosition = Vector3.zero;
		paper.HiddenPosition = new Vector3(0, -1200, 0);
		paper.Paper = UI("Paper", paper.gameObject, 0, -1200, false);
		paper.ScoreText = Txt("PaperScore", paper.Paper, "", 0, 100);
		paper.Leds = new List<LEDScore>();
		for (int i = 0; i < 3; i++)
			paper.Leds.Add(Leds("PaperLED" + i, paper.Paper, -100 + i * 100, 0));
		paper.NewLevelMark = Txt("NewLevelMark", paper.Paper, "NEW LEVEL", 0, -100, false).gameObject;
		paper.HighScoreMark = Txt("HighScoreMark", paper.Paper, "HIGH SCORE", 0, -150, false).gameObject;
		ui.EndPaper = paper;
		return ui;
	}

	/// <summary>
	/// Makes a hint panel of type T with DelayAfter 0.5 and a Container child holding a black image
	/// at 0.8 alpha plus the hint text. The panel is switched off only after its children exist, so
	/// an inactive panel is still fully built; callers may change DelayAfter afterwards, as the end
	/// panel does.
	/// </summary>
	static T Panel<T>(string name, GameObject parent, string text, bool active) where T : HintPanel
	{
		GameObject go = UI(name, parent);
		T panel = go.AddComponent<T>();
		panel.DelayAfter = 0.5f;
		panel.HintContainer = UI(name + " Container", go);
		Img(name + " Image", panel.HintContainer, new Color(0, 0, 0, 0.8f));
		Txt(name + " Text", panel.HintContainer, text);
		if (!active)
			go.SetActive(false);
		return panel;
	}

	/// <summary>
	/// The tutorial's hints: one closing on input, one needing a solved node, the gate hint
	/// (two passes) and the end panel that quits to the next scene.
	/// </summary>
	static void Tutorial(string name, ElectricSprite spark, UIController ui, Camera cam)
	{
		// The UIController object is a child of the HUD root, so its parent is that root and the
		// hints layer ends up beside the HUD parts.
		GameObject layer = UI("Hints", ui.transform.parent.gameObject);
		HintSystem hints = Obj("HintSystem").AddComponent<HintSystem>();
		HintPanel first = Panel<HintPanel>("HintPanel Start", layer, "Click the exit to start", false);
		HintPanel solve = Panel<HintPanel>("HintPanel Solve", layer, "Flip the switches, then take the exit", false);
		// Only this panel sets RequireSolution; the start panel keeps the component's default.
		solve.RequireSolution = true;
		GateHintPanel gates = Panel<GateHintPanel>("GateHintPanel", layer, "Each gate combines two inputs", false);
		gates.PassThroughTotal = 2;
		gates.highlights = new List<HintHighlight>();
		gates.Lables = new List<GameObject>();
		for (int i = 0; i < 2; i++)
		{
			// Two highlights at x = -200 and x = 200, each with a hidden inactive HighlightObject
			// and a hidden label 50 above it, "OR" for i = 0 and "AND" for i = 1.
			HintHighlight highlight = UI("HintHighlight" + i, gates.gameObject, -200 + i * 400, 0).AddComponent<HintHighlight>();
			highlight.HighlightObject = UI("HintHighlight" + i + " Object", highlight.gameObject, 0, 0, false);
			gates.highlights.Add(highlight);
			gates.Lables.Add(Txt("GateLabel" + i, gates.gameObject, i == 0 ? "OR" : "AND", -200 + i * 400, 50, false).gameObject);
		}
		// The end panel is the only panel created active, but its container is hidden at once so
		// its text does not show; it moves on to "Scene2" from "Tutorial" and to "Menu3" from any
		// other caller.
		EndPanel end = Panel<EndPanel>("EndPanel", layer, "Well done", true);
		end.HintContainer.SetActive(false);
		end.controller = ui;
		end.NextScene = name == "Tutorial" ? "Scene2" : "Menu3";
		end.DelayAfter = 1;
		// The list order first, solve, gates, end is the order the HintSystem receives them in.
		hints.Hints = new List<HintPanel> { first, solve, gates, end };

		// Three slides titled "Slide 1" to "Slide 3", linked back to the hint system through HS.
		HintSlides slides = UI("HintSlides", layer).AddComponent<HintSlides>();
		slides.HS = hints;
		slides.Slides = new List<GameObject>();
		for (int i = 0; i < 3; i++)
			slides.Slides.Add(Txt("Slide" + i, slides.gameObject, "Slide " + (i + 1)).gameObject);

		if (name == "Tutorial")
		{
			// A skip button fixed at the lower right of the view; its end paths are placed off the
			// generated track, which only exists once the run has started.
			GameObject enderObj = Obj("TutorialEnder", cam.gameObject);
			// The camera sits at local z = -10 under the spark, so local z = 10 on the camera puts
			// the button back in the spark's plane, offset to the right and down.
			enderObj.transform.localPosition = new Vector3(7.5f, -4f, 10f);
			Box(enderObj, 1, 1);
			TutorialEnder ender = enderObj.AddComponent<TutorialEnder>();
			ender.player = spark;
			// Both end paths are unparented straight paths at y = -100, 10 units apart in x.
			ender.end1 = Path("EndPath1", null, 0, -100, 0);
			ender.end2 = Path("EndPath2", null, 10, -100, 0);
		}
		else
		{
			Obj("TutorialComplete").AddComponent<TutorialComplete>();
		}
	}
}
