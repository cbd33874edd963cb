/*
 * Plays two particle systems and an optional sound once when the player comes within Distance,
 * tinting them by the player's progress through the score goals. The tint is recomputed every
 * frame before the distance check. A burst while the score is past the first three goals, outside
 * the "Casual" scene, reports an achievement.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ProximityBurst : MonoBehaviour {
	public ParticleSystem Ps1;
	public ParticleSystem Ps2;
	public float Distance;
	public AudioSource Sound;

	private static Color redBurst = new Color (1.0f, 0.3372549f, 0.3372549f);
	private static Color greenBurst = new Color (0.3372549f, 1.0f, 0.4509804f);
	private static Color blueBurst = new Color (0.3372549f, 0.91764706f, 1.0f);

	ElectricSprite player;
	bool played = false;
	private static bool AchievementUnlocked = false;
	private string sceneName;

	// Use this for initialization
	void Start () {
		// The player may not exist yet at Start, so Update retries and skips that frame.
		player = ElectricSprite.GetPlayer();
	}

	private static string GetFourthGateAchivement() {
		return "ACHIEVEMENT_ID_PLACEHOLDER";
	}

	// Update is called once per frame
	void Update () {
		if (player == null) {
			player = ElectricSprite.GetPlayer();
			return;
		}

		// colorType becomes the index of the first goal whose value plus 500 the score is still
		// below; with goals 1000, 2000 and 3000 and score 1800, index 1 is chosen. If no goal
		// matches it stays 4, and indices above 2 leave the colour unchanged.
		int colorType = 4;
		for (int i = 0; i < player.pg.ScoreGoals.Count; i++) {
			if (player.GetScore () < player.pg.ScoreGoals [i] + 500.0f) {
				colorType = i;
				break;
			}
		}

		if (colorType == 0) {
			Ps1.startColor = redBurst;
			Ps2.startColor = redBurst;
		} else if (colorType == 1) {
			Ps1.startColor = greenBurst;
			Ps2.startColor = greenBurst;
		} else if (colorType == 2) {
			Ps1.startColor = blueBurst;
			Ps2.startColor = blueBurst;
		}

		// played keeps the burst to one per object.
		if (!played && (player.transform.position - transform.position).magnitude <= Distance) {
			if (colorType > 2) {
				if (!SceneManager.GetActiveScene().name.Equals("Casual") && !AchievementUnlocked) {
					PlayGamesSignin.UnlockAchivement(GetFourthGateAchivement());
				}
				
			}
			Ps1.Play();
			Ps2.Play();
			played = true;
			if (Sound != null) {
				Sound.Play();
			}
		}
	}
}
