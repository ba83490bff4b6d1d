/*
 * Copies the animated Alpha value onto the sibling UI panel every frame, and plays the attached
 * clip once, on the first frame Alpha exceeds 0.99 while the source is idle.
 */
using UnityEngine;

public class MecanimUIPanelAlpha : MonoBehaviour {

	UIPanel _panel;
	[Range(0f, 1f)]
	public float Alpha;

	AudioSource AS;
	bool Played;

	void Awake() {
		AS = GetComponent<AudioSource>();
		_panel = GetComponent<UIPanel>();
	}

	void Update() {
		_panel.alpha = Alpha;
		if(Alpha > 0.99f && !AS.isPlaying && !Played) {
			SoundManager.PlaySFX(AS, AS.clip, false, 0, SoundManager.GetVolumeSFX());
			Played = true;
		}
	}
}
