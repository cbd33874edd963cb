/*
 * Start hides the logo and runs one coroutine: fade the logo in over 0.5 s, hold for ShowTime
 * seconds, fade the overlay in over 0.5 s, then load NextScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour {

	public Image Logo;
	public Image Overlay;
	public string NextScene;
	public float ShowTime = 1.0f;


	IEnumerator SplashRun() {
		yield return new WaitForSeconds(0.1f);
		var start = Time.time;
		while (Time.time - start <= 0.5) {
			var c = Logo.color;
			c.a = (Time.time - start) / 0.5f;
			Logo.color = c;
			yield return null;
		}
		yield return new WaitForSeconds (ShowTime);
		start = Time.time;
		while (Time.time - start <= 0.5) {
			var c = Overlay.color;
			c.a = (Time.time - start) / 0.5f;
			Overlay.color = c;
			yield return null;
		}
		// The loop can stop with alpha just under full, so it is set to exactly 1 before the scene
		// loads.
		var g = Overlay.color;
		g.a = 1;
		Overlay.color = g;
		yield return null;
		SceneManager.LoadScene (NextScene);
	}

	// Use this for initialization
	void Start () {
		var color = Logo.color;
		color.a = 0;
		Logo.color = color;
		StartCoroutine (SplashRun ());
	}
	
	// Update is called once per frame
	void Update () {
	}
}
