/*
 * Resets the settings sliders to the saved values and plays a click; the sensitivity formula
 * inverts the 0.1..1 mapping, so 0.55 puts the slider at 0.5.
 */
using UnityEngine;

public class CancelButtonScript : GUIButtonScript
{
    public void Cancel()
    {
        Main.VolumeSliderMusic.value = SaveManager.VolumeMusic;
        Main.VolumeSliderSFX.value = SaveManager.VolumeSfx;
        Main.SensSlider.value = (SaveManager.Sensitivity-0.1f)/0.9f;
        SoundManager.PlaySFX(MainMenuControl.Instance.AS, SoundManager.Load("button"));
    }
}
