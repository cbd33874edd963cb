/*
 * Extends the base path generator so that, every frame while the player stands on a node and has
 * not lost, more path is appended to the end of the current path. Each extension is one of four
 * kinds: a forced hardest gate when the score nears a milestone, a single op-amp that sets
 * endGame, a switch with a gate or op-amp on each branch, or one random node. The counters
 * SinceLastWasOPAmp, lastHardSpawn and callsSinceLastGenerated carry state between frames to space
 * out op-amps and hard gates. Gate choice rolls 0–150 against thresholds derived from the player's
 * difficulty.
 */
using UnityEngine;

public class EndlessPathGen : PathGenerator
{


	/// <summary>
	/// Thresholds on a 0–150 roll, refreshed by getProbsFromDifficulty; a roll below
	/// veryHardProbability picks the hardest gate, and a roll below hardProbability picks the
	/// middle one.
	/// </summary>
	private float veryHardProbability;
	private float hardProbability;
	/// <summary>
	/// Segments generated since the last op-amp; op-amps are held back while it is small.
	/// </summary>
	private int SinceLastWasOPAmp;
	private int SinceLastWasInductor;
	/// <summary>
	/// One past the index of the last forced hard gate, so 0 means none has spawned yet and the
	/// goal at this index is the next one watched.
	/// </summary>
	private int lastHardSpawn = 0;
	/// <summary>
	/// Score step between forced hard gates; shouldGenerateHard divides by it.
	/// </summary>
	public int scoreInterval;
	/// <summary>
	/// Counts shouldGenerateHard calls since it last returned an index; the first four calls after
	/// that return -1.
	/// </summary>
	private int callsSinceLastGenerated = 0;

	/// <summary>
	/// Quotient of score by scoreInterval at the last endless-only hard gate; starting at 3 means
	/// this fallback fires only from a quotient of 4 on.
	/// </summary>
	private int lastEndlessHardGenerated = 3;

	// Use this for initialization
	void Start()
	{
		PathGenStart();
	}

	// Update is called once per frame
	void Update()
	{
		endlessUpdate();
	}

	protected void endlessUpdate()
	{
		// Nothing is generated once the player has lost.
		if (player.Lost())
			return;

		if (player.currentNode != null)
		{
			bool newStart = false;
			StartNode s;
			// If the base also supplies a new start node, its start path is built before the end
			// of the path is looked up.
			if (ShouldGenerateMore(out newStart, out s))
			{
				if (newStart)
				{
					GeneratestartPath(s);   // Generate the first node
				}

				PathObject lastPath = GetEndOfCurrentPath();

				// With no path end, nothing is added this frame.
				if (lastPath != null)
				{

					// Called only when more path is wanted, so its call counter counts generations
					// rather than frames.
					int hardScoreIndex = shouldGenerateHard();

					if (hardScoreIndex != -1)
					{
						generateHard(lastPath, hardScoreIndex);
					}
					else
					{
						// One op-amp closes out a non-endless, non-casual run after the first
						// forced hard gate. Setting endGame keeps this branch from repeating,
						// suppresses later op-amps and makes switch gates at least the middle
						// kind.
						if (Difficulty != LevelDifficulty.ENDLESS && ((ThisGameState == null) || ThisGameState.ThisGameType != GameState.GameType.Casual) && lastHardSpawn > 0 && !endGame && !endless)
						{
							GenerateOpAmpAndPath(lastPath);    // Generate the next node and it's next
							endGame = true;
						}
						else
						{
							// Generate the LogicGate and it's next
							if (Random.Range(0, 2) == 0)
							{
								// Random.Range(0, 2) returns 0 or 1, which gives an even split
								// between a two-branch switch and a single node.
								GenerateRandomSwith(lastPath);
							}
							else
							{
								GenerateRandomNodeAndPath(lastPath);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a switch at the current path end and fills both branches: r gets a rolled gate, and l
	/// gets either an op-amp or a companion gate that is never harder than the middle kind. Which
	/// of top and bottom becomes r is random, so neither side is always the harder one.
	/// </summary>
	public void GenerateRandomSwith(PathObject lastPath)
	{
		SwitchNode s = GenerateSwitchPath(GetEndOfCurrentPath());

		getProbsFromDifficulty();
		int type = -1;

		PathObject l = s.BottomPath;
		PathObject r = s.TopPath;

		if (Random.Range(0, 2) == 0)
		{
			r = s.BottomPath;
			l = s.TopPath;
		}


		GameObject gate;

		// Example: with player.difficulty 60 on a non-easy level, veryHard is 20 and hard is 100.
		// Rolls below 20 give the hardest gate, 20 to 100 the middle gate, and the rest the basic
		// gate, unless an override below applies.
		float randNum = Random.Range(0.0f,150.0f);

		if (randNum < veryHardProbability)
		{
			gate = Instantiate(LogicGatePrefab8);
			type = 3;
		}
		else if (randNum < hardProbability || SinceLastWasOPAmp <= 2 || endGame || (ThisGameState != null && ThisGameState.ThisGameType == GameState.GameType.Casual))
		{
			// The middle gate replaces the basic one right after an op-amp, in the end game, or in
			// casual mode.
			gate = Instantiate(LogicGatePrefab4);
			type = 2;
		}
		else
		{
			gate = Instantiate(LogicGatePrefab);
			type = 1;
		}

		GenerateLogicNodeAndPath(r, gate);    // Generate the next node and it's next path


		// The other branch gets an op-amp only after more than two non-op-amp segments, outside
		// the end game and casual mode, and the counter then restarts.
		if (SinceLastWasOPAmp > 2 && !endGame && (ThisGameState == null || ThisGameState.ThisGameType != GameState.GameType.Casual))
		{
			GenerateOpAmpAndPath(l);
			SinceLastWasOPAmp = 0;
		}
		else
		{
			// Otherwise the companion gate is the middle kind when r got the hardest gate, and the
			// basic kind in every other case.
			switch (type)
			{
				case -1:
					GenerateLogicNodeAndPath(l, Instantiate(LogicGatePrefab));
					break;
				case 1:
					GenerateLogicNodeAndPath(l, Instantiate(LogicGatePrefab));
					break;
				case 2:
					GenerateLogicNodeAndPath(l, Instantiate(LogicGatePrefab));
					break;
				case 3:
					GenerateLogicNodeAndPath(l, Instantiate(LogicGatePrefab4));
					break;
				default:
					GenerateLogicNodeAndPath(l, Instantiate(LogicGatePrefab));
					break;
			}

			SinceLastWasOPAmp++;
		}
	}

	/// <summary>
	/// Returns the milestone index whose hard gate should spawn now, or -1. Casual play uses the
	/// score's position within each interval. Other modes use ScoreGoals for the first three gates
	/// and score intervals afterwards, with an endless-only fallback.
	/// </summary>
	private int shouldGenerateHard()
	{
		callsSinceLastGenerated++;
		if (callsSinceLastGenerated < 5)
			return -1;

		if ((ThisGameState != null) && ThisGameState.ThisGameType == GameState.GameType.Casual){
			// Example: scoreInterval 1000 and score 2850 give remainder 850, above 800, and
			// quotient 2. If lastHardSpawn is at most 2 this returns 2, and generateHard then sets
			// lastHardSpawn to 3, so the same interval does not fire again.
			if (player.GetScore() % scoreInterval > scoreInterval-200 && (lastHardSpawn <= (int)(player.GetScore()/scoreInterval))){
				callsSinceLastGenerated = 0;
				return (int)(player.GetScore()/scoreInterval);
			}
			return -1;
		}

		if (lastHardSpawn >= 3)
		{
			if (scoreInterval == 0)
				Debug.LogError("score interval should never be 0");
			// The 300 lead spawns the gate before the score reaches the next multiple: with
			// scoreInterval 1500 and lastHardSpawn 3, a score of 5800 gives 6100/1500 = 4, which
			// fires.
			int index = (int)((player.GetScore() + 300f) / scoreInterval);
			if (index > lastHardSpawn)
			{
				callsSinceLastGenerated = 0;
				return index;
			}
		}
		else
		{
			// Takes the first goal at or after lastHardSpawn that the score is within 300 of, or
			// past.
			for (int i = 0; i < ScoreGoals.Count; i++)
			{
				if (player.GetScore() > ScoreGoals[i] - 300f && i >= lastHardSpawn)
				{
					callsSinceLastGenerated = 0;
					return i;
				}
			}
		}

		// Reached whenever the branches above return nothing; in endless runs it fires each time
		// the score quotient rises past the last recorded one.
		if (endless && (int)(player.GetScore() / scoreInterval) > lastEndlessHardGenerated)
		{
			lastEndlessHardGenerated = (int)(player.GetScore() / scoreInterval);
			callsSinceLastGenerated = 0;
			return lastEndlessHardGenerated;
		}

		return -1;
	}

	private void generateHard(PathObject lastPath, int i)
	{
		// Storing i + 1 marks milestone i as spent, so shouldGenerateHard moves on to the next
		// one.
		lastHardSpawn = i + 1;
		GenerateLogicNodeAndPath(lastPath, Instantiate(LogicGatePrefab8));
	}

	/// <summary>
	/// Outside the end game and casual mode, an op-amp is forced after more than ten other segments
	/// and has a one-in-three chance after more than one; otherwise a rolled gate is placed.
	/// </summary>
	public void GenerateRandomNodeAndPath(PathObject lastPath)
	{
		if (!endGame && (SinceLastWasOPAmp > 10 || (SinceLastWasOPAmp > 1 && Random.Range(0, 3) == 0)) && (ThisGameState == null || ThisGameState.ThisGameType != GameState.GameType.Casual))
		{
			GenerateOpAmpAndPath(lastPath);
			SinceLastWasOPAmp = 0;
			SinceLastWasInductor++;
		}
		else
		{
			GenerateLogicNodeAndPath(lastPath, getRandomNode());    // Generate the LogicGateNdoe and it's next path
			SinceLastWasOPAmp++;
			SinceLastWasInductor++;
		}
	}

	/// <summary>
	/// Uses the same roll as the switch, but no mode forces the middle gate here.
	/// </summary>
	private GameObject getRandomNode()
	{
		getProbsFromDifficulty();
		GameObject gate = null;

		float randNum = Random.Range(0.0f,150.0f);

		if (randNum < veryHardProbability)
		{
			gate = Instantiate(LogicGatePrefab8);
		}
		else if (randNum < hardProbability)
		{
			gate = Instantiate(LogicGatePrefab4);
		}
		else
		{
			gate = Instantiate(LogicGatePrefab);
		}

		return gate;
	}

	/// <summary>
	/// On easy and medium levels veryHardProbability is not assigned and keeps its value, which is
	/// 0 unless set earlier. HARD overrides both thresholds: the 0–150 roll is always below 200, so
	/// a roll of 75 or more gives the middle gate and the basic gate never comes from the roll.
	/// </summary>
	private void getProbsFromDifficulty()
	{
		if (Difficulty != LevelDifficulty.EASY && Difficulty != LevelDifficulty.MEDIUM)
		{
			// The hardest-gate share starts at difficulty 50: difficulty 80 gives 60, and the
			// result is clamped to 0–100.
			veryHardProbability = (player.difficulty - 50.0f) * 2.0f;

			veryHardProbability = Mathf.Clamp(veryHardProbability, 0, 100f);
		}
		
		hardProbability = player.difficulty * 2.0f;

		hardProbability = Mathf.Clamp(hardProbability, 0, 100f);

		if (Difficulty == LevelDifficulty.HARD)
		{
			hardProbability = 200f;
			veryHardProbability = 75f;
		}
	}
}
