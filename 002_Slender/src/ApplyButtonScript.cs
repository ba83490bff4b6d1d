/*
 * Applies the settings sliders to the sound system and save data and plays a click. Inside a level
 * it also passes the sensitivity to the level's controller. It then writes the save file.
 */
using UnityEngine;

public class ApplyButtonScript : GUIButtonScript
{
    public void Apply()
    {
        SoundManager.SetVolumeSFX(Main.VolumeSliderSFX.value);
        SoundManager.SetVolumeMusic(Main.VolumeSliderMusic.value);
        SaveManager.VolumeSfx = Main.VolumeSliderSFX.value;
        SaveManager.VolumeMusic = Main.VolumeSliderMusic.value;
        // The slider's 0..1 range maps to a sensitivity of 0.1..1, so a slider at 0.5 gives 0.55.
        SaveManager.Sensitivity = Mathf.Lerp(0.1f, 1f, Main.SensSlider.value);
        SoundManager.PlaySFX(MainMenuControl.Instance.AS,SoundManager.Load("button"));
        if (Main as LvlMainScript != null)
        {
            var lmain = Main as LvlMainScript;
            lmain.MSPController.Sensitivity = SaveManager.Sensitivity;
            if (FindObjectOfType<SlenderAI>() != null)
            {
                FindObjectOfType<SlenderAI>().NoiseAS.volume = 0;
            }
        }
        SaveManager.Save();
    }
}
