/*
 * After the base setup, maps the sensitivity slider's 0–1 range onto 0.1–1 for player movement, so
 * slider 0.5 gives 0.55.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class LvlMainScript : MainScript
{
	[HideInInspector]
    public bool Paused;
    [HideInInspector]
    public PlayerMovementController MSPController;

    void Start()
    { 
        base.Start();

        MSPController = FindObjectOfType<PlayerMovementController>();
        MSPController.Sensitivity = Mathf.Lerp(0.1f, 1.0f, SensSlider.value);
    }
}
