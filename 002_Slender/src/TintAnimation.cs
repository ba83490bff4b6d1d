using UnityEngine;

public class TintAnimation : MonoBehaviour {

	public Color tint;
	UISprite sprite;
	Color default_color;
	public float frequency = 1.0f;
	// Use this for initialization
	void Start () {
		sprite = GetComponent<UISprite>();
		default_color = sprite.color;

	}
	
	// Update is called once per frame
	void Update () {
		// Sine is mapped from [-1, 1] to [0, 1], so the colour swings between the default and the
		// tint every 2π/frequency seconds.
		sprite.color = Color.Lerp(default_color, tint, (Mathf.Sin (Time.time * frequency) + 1.0f) / 2.0f);
	}
}
