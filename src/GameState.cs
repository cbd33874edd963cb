using UnityEngine;

/// <summary>
/// The kind of game a scene plays; Casual has no damage, decay, op-amps or combo.
/// </summary>
public class GameState : MonoBehaviour
{
	public enum GameType
	{
		Normal,
		Casual
	}

	public GameType ThisGameType;
}
