using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FrameAnimation : MonoBehaviour {

	public float interval = 0.1f;

	public List<Sprite> sprites;
	float timer = 0;

	private int n;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		// Resetting to 0 discards the leftover time, so at most one frame advances per Update. An
		// empty sprites list throws.
		if (timer >= interval) {
			timer = 0;
			// Requires an Image on this GameObject.
			this.GetComponent<Image> ().sprite = sprites [n];
			if (n >= sprites.Count - 1)
				n = 0;
			else
				n++;
		}
	}
}
