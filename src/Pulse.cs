/*
 * Scales the object uniformly up and down between its starting x scale and ScaleMax by Speed per
 * frame, so the pulse rate depends on frame rate.
 */
using UnityEngine;

public class Pulse : MonoBehaviour {
	public float ScaleMax;
	public float Speed;

	float startScale;
	bool growing = true;
	// Use this for initialization
	void Start () {
		startScale = gameObject.transform.localScale.x;
	}
	
	// Update is called once per frame
	void Update () {
		// Direction flips only after the limit is crossed, so the scale can overshoot by up to
		// Speed.
		if (gameObject.transform.localScale.x >= ScaleMax) {
			growing = false; 
		} else if (gameObject.transform.localScale.x < startScale) {
			growing = true;
		}
		float scale = gameObject.transform.localScale.x;
		if (growing) {
			scale += Speed;
		} else {
			scale -= Speed;
		}
		gameObject.transform.localScale = new Vector3(scale, scale, scale);
	}
}
