using System.Collections.Generic;
using UnityEngine;
using Difficulty = PathGenerator.LevelDifficulty;

/// <summary>
/// Level scenes and the track prefabs. The spark runs left to right along y = 0 from the start
/// node at (0,0). Every node has its entry at its own origin and its exit point at (Width,0); a
/// path goes from its origin to (4,0) (a fork's branches to (4,+4) and (4,-4)). In a logic node
/// with c columns the switches sit at x = 1, the gate columns at x = 2.5 + 2i, the exit at
/// x = 2c + 2; op-amps and inductors have their exit at x = 2.
/// </summary>
public static partial class Scenes
{
	/// <summary>World point of the start node's exit: clicking it starts the run.</summary>
	public static readonly Vector2 StartExit = new Vector2(1, 0);

	/// <summary>Local x of a logic node's exit point (where its next path starts).</summary>
	public static float NodeWidth(int columns) { return 2 * columns + 3; }

	/// <summary>Local position of switch i of a logic node with the given number of switches.</summary>
	public static Vector2 SwitchPosition(int switches, int i)
	{
		float step = 8f / switches;
		return new Vector2(1, (switches - 1) / 2f * step - i * step);
	}

	/// <summary>Local position of a logic node's exit button.</summary>
	public static Vector2 ExitPosition(int columns) { return new Vector2(NodeWidth(columns) - 1, 0); }

	class Prefabs
	{
		public GameObject Exit, Input, Gate, Hint, Straight, Victory, StartPath, Fork, Logic1, Logic2, Logic3, OpAmp, Inductor, End;
	}

	static void Level(string name)
	{
		bool endless = name == "HardEndless" || name == "EndlessMaster";
		Difficulty difficulty = endless ? Difficulty.ENDLESS : name == "Medium" ? Difficulty.MEDIUM
			: name == "Hard" ? Difficulty.HARD : name == "Master" ? Difficulty.MASTER : Difficulty.EASY;
		bool tutorial = name == "Tutorial" || name == "Scene2";
		string premade = name == "OrAnd" || name == "Tutorial3" ? "OrAnd" : tutorial ? "Tutorial" : null;

		Prefabs p = BuildPrefabs();

		// The spark, with the main camera as its child so the view follows the run. It is made
		// before the start node so that it stands on the node from the first frame's updates.
		GameObject sparkObj = Obj("Player");
		Rigidbody2D body = sparkObj.AddComponent<Rigidbody2D>();
		Camera cam = MainCamera(sparkObj);
		cam.gameObject.AddComponent<AudioListener>();
		ElectricSprite spark = sparkObj.AddComponent<ElectricSprite>();
		spark.myBody = body;
		spark.mainCam = cam;
		// Background colours from calm blue (health 1) to red (health 7).
		spark.Colors = new Color[7];
		for (int i = 0; i < 7; i++)
			spark.Colors[i] = Color.Lerp(new Color(0.05f, 0.05f, 0.2f), new Color(0.7f, 0.05f, 0.05f), i / 6f);
		spark.ColorsRed = spark.Colors;
		spark.ColorsGreen = spark.Colors;
		spark.ColorsBlue = spark.Colors;
		spark.speeds = new float[0];
		spark.HealthDecayValue = 0.1f;
		spark.particles = Particles("SparkParticles", sparkObj);
		spark.hurtParticles = Particles("HurtParticles", sparkObj);
		spark.comboDrop = Sound("ComboDropSound", sparkObj, "combodrop");
		// The hint icon sits at the upper left of the view, in the track's plane (z = 0).
		spark.HintObject = Obj("HintIcon", cam.gameObject, 0, 0, false);
		spark.HintObject.transform.localPosition = new Vector3(-7.5f, 4f, 10f);
		spark.HintBurst = Obj("HintBurst", cam.gameObject);
		spark.HintBurst.transform.localPosition = new Vector3(-7.5f, 4f, 10f);
		Particles("HintBurstParticles", spark.HintBurst);
		ObjectPool pool = Obj("HintPool").AddComponent<ObjectPool>();
		pool.PrefabToUse = p.Hint;
		pool.InitOnStart = true;
		pool.PoolSize = 8;
		spark.HintSpritePool = pool;
		StartNode start = BuildStart(p);
		spark.currentNode = start.gameObject;

		UIController ui = Hud();
		spark.uiController = ui;

		// The track generator.
		GameObject genObj = Obj("PathGenerator");
		PathGenerator gen;
		if (premade != null)
		{
			PremadePathGen pre = genObj.AddComponent<PremadePathGen>();
			pre.LevelName = premade;
			pre.EndAfterLoaded = name != "Tutorial3";
			gen = pre;
		}
		else
		{
			gen = genObj.AddComponent<EndlessPathGen>();
		}
		((EndlessPathGen)gen).scoreInterval = endless ? 3000 : 1500;
		gen.Difficulty = difficulty;
		gen.Fused = name == "Hard" || name == "Master";
		gen.endless = endless;
		gen.HintsOn = tutorial;
		var chart = LevelGoals.GetGoalChart();
		gen.ScoreGoals = new List<float>();
		foreach (int goal in chart.ContainsKey(name) ? chart[name] : chart["Easy"])
			gen.ScoreGoals.Add(goal);
		if (name == "Casual")
		{
			GameState state = Obj("GameState").AddComponent<GameState>();
			state.ThisGameType = GameState.GameType.Casual;
			gen.ThisGameState = state;
			spark.MyGameState = state;
		}
		gen.StartPathPrefab = p.StartPath;
		gen.StraightPathPrefab = p.Straight;
		gen.VictoryPathPrefab = p.Victory;
		gen.SwitchPrefab = p.Fork;
		gen.LogicGatePrefab = p.Logic1;
		gen.LogicGatePrefab4 = p.Logic2;
		gen.LogicGatePrefab8 = p.Logic3;
		gen.OpAmpPrefab = p.OpAmp;
		gen.InductorPrefab = p.Inductor;
		gen.PathEnd = p.End;

		ScoreFlourishManager flourishes = Obj("ScoreFlourishManager").AddComponent<ScoreFlourishManager>();
		flourishes.Flourish = Flourish("ScoreFlourish", ui.transform.parent.gameObject);
		ProximityBurst burst = Obj("ProximityBurst", null, 60, 0).AddComponent<ProximityBurst>();
		burst.Ps1 = Particles("ProximityBurst Ps1", burst.gameObject);
		burst.Ps2 = Particles("ProximityBurst Ps2", burst.gameObject);
		burst.Sound = Sound(burst.gameObject, "burst");
		burst.Distance = 3;
		BackgroundLoop background = Obj("Background", cam.gameObject).AddComponent<BackgroundLoop>();
		background.transform.localPosition = new Vector3(0, 0, 20);
		background.Player = sparkObj;
		background.Scale = 0.5f;
		background.XMax = 20;
		background.ChangeX = true;
		Music();
		Ads();

		if (name == "Tutorial3")
		{
			// The sandbox: an inverter placed by hand right after the start node.
			PathObject first = Path("PlacedPath", null, start.ExitPoint.position.x, 0, 0);
			Vector3 at = first.nextPosition.position;
			var inverter = SimpleNode<Inverter>("Inverter", p.Exit, out var entry, out var exit, out var leaving, out var exitBurst);
			inverter.EntryPoint = entry; inverter.ExitPoint = exit; inverter.LeavingSound = leaving; inverter.exitBurst = exitBurst;
			inverter.transform.position = at;
			PathObject second = Path("PlacedPath2", null, inverter.ExitPoint.position.x, 0, 0);
			start.NextPath = first;
			first.lastNode = start.gameObject;
			first.nextNode = inverter.gameObject;
			inverter.LastPath = first;
			inverter.NextPath = second;
			second.lastNode = inverter.gameObject;
		}
		if (tutorial)
			Tutorial(name, spark, ui, cam);
	}

	static StartNode BuildStart(Prefabs p)
	{
		GameObject go = Obj("StartNode");
		StartNode start = go.AddComponent<StartNode>();
		start.ExitPoint = Obj("ExitPoint", go, 1, 0).transform;
		start.ExitWrapper = Wrapper("Exit", go, StartExit.x, StartExit.y, p.Exit);
		start.highlights = new[] { Obj("Highlight", go) };
		start.ComboTime = 4;
		return start;
	}

	static PrefabWrapper Wrapper(string name, GameObject parent, float x, float y, GameObject prefab)
	{
		PrefabWrapper wrapper = Obj(name, parent, x, y).AddComponent<PrefabWrapper>();
		wrapper.Prefab = prefab;
		return wrapper;
	}

	/// <summary>A path from its origin to (4, 4*dy): startPosition, NewPositions, nextPosition.</summary>
	static PathObject Path(string name, GameObject parent, float x, float y, float dy, bool victory = false)
	{
		GameObject go = Obj(name, parent, x, y);
		PathObject path = go.AddComponent<PathObject>();
		path.startPosition = Obj("Start", go).transform;
		Vector2[] points = dy == 0
			? new[] { new Vector2(2, 0), new Vector2(4, 0) }
			: new[] { new Vector2(1.5f, 2 * dy), new Vector2(3, 4 * dy), new Vector2(4, 4 * dy) };
		path.NewPositions = new Transform[points.Length];
		for (int i = 0; i < points.Length; i++)
			path.NewPositions[i] = Obj("Point" + i, go, points[i].x, points[i].y).transform;
		path.nextPosition = path.NewPositions[points.Length - 1];
		path.VictoryLap = victory;
		return path;
	}

	/// <summary>
	/// A node with entry (0,0), exit point (3,0), exit button at (2,0), a leaving sound and burst:
	/// the shape of op-amps, inductors and the inverter.
	/// </summary>
	static T SimpleNode<T>(string name, GameObject exit, out Transform entry, out Transform exitPoint,
		out AudioSource leaving, out ParticleSystem burst) where T : BaseNode
	{
		GameObject go = Obj(name);
		T node = go.AddComponent<T>();
		entry = Obj("EntryPoint", go).transform;
		exitPoint = Obj("ExitPoint", go, 3, 0).transform;
		node.ExitWrapper = Wrapper("Exit", go, 2, 0, exit);
		node.highlights = new[] { Obj("Highlight", go) };
		node.ComboTime = 4;
		leaving = Sound("LeavingSound", go, "leave");
		burst = Particles("ExitBurst", go);
		return node;
	}

	static Prefabs cached;

	/// <summary>
	/// The prefabs, built on the first level load; the stand-in keeps prefabs over scene loads and
	/// drops them on Host.Reset, after which they are built again.
	/// </summary>
	static Prefabs BuildPrefabs()
	{
		if (cached != null && cached.Exit != null)
			return cached;
		Prefabs p = cached = new Prefabs();

		GameObject exit = Obj("ExitButton");
		ExitButton button = exit.AddComponent<ExitButton>();
		Box(Obj("ExitCollider", exit), 1, 1);
		button.exitIdle = Particles("ExitIdle", exit);
		button.exitBurst = Particles("ExitBurst", exit);
		button.failBurst = Particles("FailBurst", exit);
		button.OutputOnEasy = Obj("OutputOn", exit, 0, 0, false);
		button.OutputOffEasy = Obj("OutputOff", exit, 0, 0, false);
		button.NodeHighlight = Obj("NodeHighlight", exit);
		button.BlackHighlight = Obj("BlackHighlight", exit);
		button.GreyHighlight = Obj("GreyHighlight", exit);
		button.OnAudio = Sound("OnAudio", exit, "exit_on");
		button.OffAudio = Sound("OffAudio", exit, "exit_off");
		p.Exit = Host.Prefab(exit);

		GameObject input = Obj("Input");
		LogicGate inputGate = input.AddComponent<LogicGate>();
		inputGate.gateType = GateType.INPUT;
		inputGate.Gates = new GameObject[0];
		inputGate.Pain = Sound("Pain", input, "pain");
		LogicInput logicInput = input.AddComponent<LogicInput>();
		logicInput.OnViz = Obj("On", input);
		logicInput.OffViz = Obj("Off", input);
		logicInput.OnObject = logicInput.OnViz;
		logicInput.EntryPosition = input.transform;
		logicInput.burst = Particles("Burst", input);
		logicInput.input = Sound("Click", input, "switch");
		logicInput.OnHighlight = Obj("OnHighlight", input);
		logicInput.OffHighlight = Obj("OffHighlight", input);
		logicInput.Spark = Sound("SparkSound", input, "spark");
		logicInput.OutlineSprite = Obj("Outline", input).AddComponent<SpriteRenderer>();
		logicInput.Sparks = Particles("Sparks", input);
		logicInput.Burn = Obj("Burn", input, 0, 0, false);
		Box(Obj("Collider", input), 0.8f, 0.8f);
		p.Input = Host.Prefab(input);

		GameObject gate = Obj("LogicGate");
		LogicGate logicGate = gate.AddComponent<LogicGate>();
		logicGate.gateType = GateType.AND;
		string[] names = { "AND", "OR", "NAND", "NOR", "XOR", "NXOR" };
		logicGate.Gates = new GameObject[6];
		for (int i = 0; i < 6; i++)
			logicGate.Gates[i] = Obj(names[i], gate);
		logicGate.outputStatus = Obj("OutputOn", gate, 0.6f, 0, false);
		logicGate.outputStatusBlack = Obj("OutputOff", gate, 0.6f, 0, false);
		logicGate.TopBurn = Obj("TopBurn", gate, -0.6f, 0.4f, false);
		logicGate.BottomBurn = Obj("BottomBurn", gate, -0.6f, -0.4f, false);
		logicGate.TopSpark = Particles("TopSpark", gate, -0.6f, 0.4f);
		logicGate.BottomSpark = Particles("BottomSpark", gate, -0.6f, -0.4f);
		p.Gate = Host.Prefab(gate);

		GameObject hint = Obj("HintSprite");
		HintSpriteMove move = hint.AddComponent<HintSpriteMove>();
		move.Velocity = 0.5f;
		move.GoalDistSqr = 0.01f;
		move.Burst = Obj("Burst", hint, 0, 0, false);
		p.Hint = Host.Prefab(hint);

		p.Straight = Host.Prefab(Path("StraightPath", null, 0, 0, 0).gameObject);
		p.StartPath = Host.Prefab(Path("StartPath", null, 0, 0, 0).gameObject);
		p.Victory = Host.Prefab(Path("VictoryPath", null, 0, 0, 0, true).gameObject);

		GameObject fork = Obj("Fork");
		SwitchNode sw = fork.AddComponent<SwitchNode>();
		sw.entry = Obj("Entry", fork).transform;
		sw.highlights = new GameObject[0];
		sw.TopPath = Path("TopPath", fork, 0, 0, 1);
		sw.BottomPath = Path("BottomPath", fork, 0, 0, -1);
		p.Fork = Host.Prefab(fork);

		p.Logic1 = Host.Prefab(LogicNodePrefab("LogicNode1", 1, p));
		p.Logic2 = Host.Prefab(LogicNodePrefab("LogicNode2", 2, p));
		p.Logic3 = Host.Prefab(LogicNodePrefab("LogicNode3", 3, p));

		var opAmp = SimpleNode<OpAmpNode>("OpAmp", p.Exit, out var entry, out var exitPoint, out var leaving, out var burst);
		opAmp.EntryPoint = entry; opAmp.ExitPoint = exitPoint; opAmp.LeavingSound = leaving; opAmp.exitBurst = burst;
		p.OpAmp = Host.Prefab(opAmp.gameObject);
		p.Inductor = Host.Prefab(InductorPrefab("Inductor", p));
		p.End = Host.Prefab(InductorPrefab("PathEnd", p));
		return p;
	}

	static GameObject InductorPrefab(string name, Prefabs p)
	{
		var node = SimpleNode<Inductor>(name, p.Exit, out var entry, out var exitPoint, out var leaving, out var burst);
		node.EntryPoint = entry; node.ExitPoint = exitPoint; node.LeavingSound = leaving; node.exitBurst = burst;
		node.HelperSprite = Obj("HelperSprite", node.gameObject, 1, 1);
		node.HelperSprite.AddComponent<Animator>();
		return node.gameObject;
	}

	/// <summary>
	/// A logic node of 1, 2 or 3 columns: 2, 4 or 8 switches at x = 1, gate columns of 1; 2,1;
	/// 4,2,1 gates, each gate level with the middle of its two inputs, then the exit.
	/// </summary>
	static GameObject LogicNodePrefab(string name, int columns, Prefabs p)
	{
		int switches = 1 << columns;
		GameObject go = Obj(name);
		LogicNode node = go.AddComponent<LogicNode>();
		node.pain = Sound(go, "pain");
		Sound(go, "pickup2");
		node.TimerAlert = Sound("TimerAlert", go, "tick");
		node.ComboTime = 2 + 2 * columns;
		node.EntryPoint = Obj("EntryPoint", go).transform;
		node.ExitPoint = Obj("ExitPoint", go, NodeWidth(columns), 0).transform;
		node.highlights = new[] { Obj("Highlight", go) };
		node.ButtonSparks = new List<GameObject>();
		node.Buttons = new GameObject[switches];
		float[] ys = new float[switches];
		for (int i = 0; i < switches; i++)
		{
			Vector2 at = SwitchPosition(switches, i);
			ys[i] = at.y;
			node.Buttons[i] = Wrapper("Switch" + i, go, at.x, at.y, p.Input).gameObject;
		}
		node.Columns = new LogicColumn[columns];
		for (int c = 0; c < columns; c++)
		{
			GameObject colObj = Obj("Column" + c, go);
			LogicColumn column = colObj.AddComponent<LogicColumn>();
			float[] next = new float[ys.Length / 2];
			column.PrefabGates = new PrefabWrapper[next.Length];
			for (int j = 0; j < next.Length; j++)
			{
				next[j] = (ys[2 * j] + ys[2 * j + 1]) / 2;
				column.PrefabGates[j] = Wrapper("Gate" + c + "_" + j, colObj, 2.5f + 2 * c, next[j], p.Gate);
			}
			node.Columns[c] = column;
			ys = next;
		}
		Vector2 exitAt = ExitPosition(columns);
		node.ExitWrapper = Wrapper("Exit", go, exitAt.x, exitAt.y, p.Exit);
		return go;
	}
}
