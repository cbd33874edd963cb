using UnityEngine;

public class PosOnIOS : MonoBehaviour {
	/// <summary>
	/// Holds a position only; this component has no behaviour of its own.
	/// </summary>
	public Vector3 position;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
