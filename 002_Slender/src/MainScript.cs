/*
 * Loads the saved SFX and music volumes and sensitivity into their sliders, applies both volumes,
 * unmutes SFX and starts menu music in the MainMenu scene.
 */
using UnityEngine;

public class MainScript : MonoBehaviour
{
    public UISlider VolumeSliderSFX;
    public UISlider VolumeSliderMusic;
    public UISlider SensSlider;

    protected void Start()
    {
        SoundManager.MuteSFX(false);

        VolumeSliderSFX.value = SaveManager.VolumeSfx;
        VolumeSliderMusic.value = SaveManager.VolumeMusic;
        // Maps sensitivity 0.1–1 onto 0–1, so 0.55 gives 0.5.
        SensSlider.value = (SaveManager.Sensitivity - 0.1f) / (1.0f - 0.1f);
        SoundManager.SetVolumeSFX(VolumeSliderSFX.value);
        SoundManager.SetVolumeMusic(VolumeSliderMusic.value);
        if (Application.loadedLevelName == "MainMenu")
        {
            SoundManager.PlayConnection("Main Menu");
        }
    }
}
