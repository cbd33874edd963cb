/*
 * Maps scene names to builder methods through Host.RegisterScene, so a scene is built only when
 * Host loads that name. Splash and Menu3 have their own builders, and every name in LevelScenes
 * goes to Level. The rest of the class is shared helpers that every builder uses: Place, through
 * Obj and UI, creates, parents, positions and optionally deactivates objects. Txt, Img, Btn,
 * Sound, Particles, Leds and the others attach one configured component each. The helpers create
 * objects in call order, which fixes the order those objects have among the scene's objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes the game loads, built in code as Unity's scene files would hold them: blank
/// placeholder objects (images, texts, audio sources with named clips) wired to the game's
/// scripts. Builders only place and wire objects; they print nothing.
/// </summary>
public static partial class Scenes
{
	/// <summary>The level scenes; each is built by <see cref="Level"/>.</summary>
	public static readonly string[] LevelScenes = {
		"Easy", "Medium", "Hard", "Master", "Casual", "HardEndless", "EndlessMaster",
		"OrAnd", "Tutorial3", "Tutorial", "Scene2"
	};

	/// <summary>Registers one builder for every scene name the game loads.</summary>
	public static void RegisterAll()
	{
		Host.RegisterScene("Splash", Splash);
		Host.RegisterScene("Menu3", Menu);
		foreach (string name in LevelScenes)
		{
			// Each lambda captures the name it was registered under, so loading "Hard" calls
			// Level("Hard").
			string level = name;
			Host.RegisterScene(level, () => Level(level));
		}
	}

	/// <summary>The first active scene object whose name starts with the given text, or null.</summary>
	public static GameObject Find(string name)
	{
		// The first match in Host.Objects order wins; it is a prefix test, so "Level" finds the
		// first active menu row such as "Level Easy".
		foreach (GameObject go in Host.Objects)
		{
			if (go.activeInHierarchy && go.name.StartsWith(name))
				return go;
		}
		return null;
	}

	// ---- helpers shared by the builders ----

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
	{
		return Place(new GameObject(name), parent, x, y, active);
	}

	/// <summary>A UI object: its transform is a RectTransform.</summary>
	static GameObject UI(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
	{
		// The RectTransform is passed to the constructor, so the object has it from creation and
		// Place positions it like any transform.
		return Place(new GameObject(name, typeof(RectTransform)), parent, x, y, active);
	}

	/// <summary>
	/// Parents first and then sets localPosition, so x and y are relative to the parent (world
	/// position when there is none) and z is always reset to 0; deactivation comes last, after
	/// placement.
	/// </summary>
	static GameObject Place(GameObject go, GameObject parent, float x, float y, bool active)
	{
		if (parent != null)
			go.transform.SetParent(parent.transform);
		go.transform.localPosition = new Vector3(x, y, 0);
		if (!active)
			go.SetActive(false);
		return go;
	}

	/// <summary>
	/// The clip is created with the given name and a length in seconds (1 by default); the source
	/// only holds it here.
	/// </summary>
	static AudioSource Sound(GameObject go, string clip, float length = 1f)
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip(clip, length);
		return source;
	}

	/// <summary>
	/// This overload puts the source on a new child object called name, instead of on the given
	/// object.
	/// </summary>
	static AudioSource Sound(string name, GameObject parent, string clip, float length = 1f)
	{
		return Sound(Obj(name, parent), clip, length);
	}

	static ParticleSystem Particles(string name, GameObject parent, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<ParticleSystem>();
	}

	static Text Txt(string name, GameObject parent, string text, float x = 0, float y = 0, bool active = true)
	{
		Text t = UI(name, parent, x, y, active).AddComponent<Text>();
		t.text = text;
		t.color = Color.white;
		return t;
	}

	static Image Img(string name, GameObject parent, Color color, float x = 0, float y = 0, bool active = true)
	{
		Image image = UI(name, parent, x, y, active).AddComponent<Image>();
		image.color = color;
		return image;
	}

	/// <summary>
	/// The Image is added before the Button, so the button has a graphic on the same object.
	/// </summary>
	static Button Btn(string name, GameObject parent, float x = 0, float y = 0, bool active = true)
	{
		GameObject go = UI(name, parent, x, y, active);
		go.AddComponent<Image>();
		return go.AddComponent<Button>();
	}

	static BoxCollider2D Box(GameObject go, float width, float height)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		return box;
	}

	/// <summary>
	/// At local z = -10 the camera sits 10 units behind its parent's plane; orthographicSize 5 is
	/// half the view height, so the view is 10 world units tall.
	/// </summary>
	static Camera MainCamera(GameObject parent)
	{
		GameObject go = Obj("Main Camera", parent);
		go.transform.localPosition = new Vector3(0, 0, -10);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographicSize = 5;
		return cam;
	}

	/// <summary>A row of four LED images.</summary>
	static LEDScore Leds(string name, GameObject parent, float x = 0, float y = 0, bool active = true)
	{
		// Four LED images 20 units apart (x = 0, 20, 40, 60) are added in order to LEDS, all
		// created in OffColor, so every row starts dark.
		GameObject go = UI(name, parent, x, y, active);
		LEDScore led = go.AddComponent<LEDScore>();
		led.OnColor = new Color(1f, 0.8f, 0.2f, 1f);
		led.OffColor = new Color(0.2f, 0.2f, 0.2f, 1f);
		led.LEDS = new List<Image>();
		for (int i = 0; i < 4; i++)
			led.LEDS.Add(Img(name + " LED" + i, go, led.OffColor, i * 20, 0));
		return led;
	}

	static AudioManager Music()
	{
		GameObject go = Obj("AudioManager");
		AudioManager music = go.AddComponent<AudioManager>();
		// The intro clip is 8 seconds long; the main and dark tracks are 120 seconds each, with a
		// 2-second crossfade between tracks.
		music.IntroMusic = Sound("IntroMusic", go, "intro", 8f);
		music.MainMusic = Sound("MainMusic", go, "main", 120f);
		music.DarkMusic = Sound("DarkMusic", go, "dark", 120f);
		music.CrossfadeTime = 2;
		music.MaxVolume = 1;
		return music;
	}

	static AddSystem Ads()
	{
		AddSystem ads = Obj("AddSystem").AddComponent<AddSystem>();
		ads.BetweenAdTime = 120;
		return ads;
	}

	// ---- Splash ----

	static void Splash()
	{
		// FixCamera and CanvasFix are handed the camera and scaler they act on, since those are
		// made in the same builder.
		Camera cam = MainCamera(null);
		cam.gameObject.AddComponent<FixCamera>().cam = cam;
		GameObject canvas = UI("Canvas");
		CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
		canvas.AddComponent<CanvasFix>().scaler = scaler;
		SplashScreen splash = Obj("SplashScreen").AddComponent<SplashScreen>();
		splash.Logo = Img("Logo", canvas, Color.white);
		splash.Overlay = Img("Overlay", canvas, new Color(0, 0, 0, 0));
		// "Menu3" is the name RegisterAll maps to Menu.
		splash.NextScene = "Menu3";
		splash.ShowTime = 1;
	}

	// ---- Menu3 ----

	static readonly string[] MenuLevels = { "Easy", "Medium", "Hard", "Master", "HardEndless", "EndlessMaster" };

	static void Menu()
	{
		MainCamera(null);
		GameObject canvas = UI("Canvas");
		GameObject move = UI("MenuMovement", canvas);
		// The level rows are made before the controller, so their Start (which hides the score)
		// runs before the controller's, which lights the unlocked ones.
		var levels = new List<MenuObject>();
		// Rows are 120 units apart from y = 300 down: Easy 300, Medium 180, and so on to
		// EndlessMaster at -300; each row's LED rows sit at x = 500, 600 and 700.
		for (int i = 0; i < MenuLevels.Length; i++)
		{
			string name = MenuLevels[i];
			GameObject row = UI("Level " + name, move, 0, 300 - i * 120);
			MenuObject level = row.AddComponent<MenuObject>();
			level.LevelName = name;
			level.LevelIndex = GameSaveState.indexFromLevel(name);
			level.SelectButton = Btn("Select " + name, row).gameObject;
			level.HighScoreDisp = Txt("HighScore " + name, row, "", 300, 0).gameObject;
			GameObject sparks = UI("Sparks " + name, row, 0, 0, false);
			Particles("Sparks " + name + " Particles", sparks);
			level.Sparks = sparks;
			level.Leds = new List<LEDScore>();
			for (int j = 0; j < 3; j++)
				level.Leds.Add(Leds("LED " + name + " " + j, row, 500 + j * 100, 0));
			levels.Add(level);
		}
		GameObject controllerObj = Obj("MenuController");
		MenuController menu = controllerObj.AddComponent<MenuController>();
		menu.MenuMovement = move;
		// Five movement offsets in steps of one 1920 by 1080 screen; content placed at x = 1920 is
		// brought to the origin by the second offset, (-1920, 0).
		menu.MenuPositions = new List<Vector2> {
			new Vector2(0, 0), new Vector2(-1920, 0), new Vector2(-3840, 0),
			new Vector2(0, -1080), new Vector2(-1920, -1080)
		};
		// Screen 0: title and level list; 1: options; 2: credits; 3 and 4: more screens.
		Txt("Title", move, "Spark");
		menu.SaveClearMessage = Txt("SaveClearMessage", move, "Save cleared", 1920, -300, false).gameObject;
		menu.LvlUnlockMessage = Txt("LvlUnlockMessage", move, "Levels unlocked", 1920, -350, false).gameObject;
		// The on and off music icons share the same spot and are both created active.
		menu.MusicDisplayON = Img("MusicOn", move, Color.white, 1920, 200).gameObject;
		menu.MusicDisplayOFF = Img("MusicOff", move, Color.gray, 1920, 200).gameObject;
		menu.SparkAudio = Sound("SparkAudio", controllerObj, "spark");
		menu.ClearSaveSound = Sound("ClearSaveSound", controllerObj, "clear");
		menu.LvlUnlockSound = Sound("LvlUnlockSound", controllerObj, "unlock");
		menu.startAnimation = UI("StartAnimation", canvas).AddComponent<Animator>();
		menu.LevelObjects = levels;
		Music();
		Ads();
		SoundLED soundLed = UI("SoundLED", move, 1920, 100).AddComponent<SoundLED>();
		soundLed.score = Leds("SoundLED Lights", soundLed.gameObject);
		AdDisableCheck adCheck = Obj("AdDisableCheck").AddComponent<AdDisableCheck>();
		adCheck.AdDisableButton = Btn("AdDisableButton", move, 1920, 0).gameObject;
		// The ad-disable and donate buttons are placed at the same point, both active.
		adCheck.DonateButton = Btn("DonateButton", move, 1920, 0).gameObject;
		adCheck.ThankYou = Txt("ThankYou", move, "Thank you", 1920, -50, false).gameObject;
		PlayGamesSignin signin = Obj("PlayGamesSignin").AddComponent<PlayGamesSignin>();
		signin.SignInButton = Btn("SignInButton", move, 1920, -100).gameObject;
		signin.SignOutButton = Btn("SignOutButton", move, 1920, -100).gameObject;
		// The clock sits left of the level list, with its travel bounded between y = 20 and y =
		// -20.
		ClockVis clock = UI("Clock", move, -600, 0).AddComponent<ClockVis>();
		clock.TopY = 20;
		clock.BottomY = -20;
		clock.Speed = 2;
		clock.BeatTime = 0.5f;
		Pulse pulse = UI("PlayPulse", move, 0, -450).AddComponent<Pulse>();
		pulse.ScaleMax = 1.2f;
		pulse.Speed = 0.01f;
	}
}
