/*
 * Menu button that plays the "button" sound on the menu controller's audio source, then switches
 * the menu to the screen chosen in Screen.
 */
using UnityEngine;

public class GUIButtonScript : MonoBehaviour {
    [Tooltip("Screen двигается в 0,0,0 в локальных координатах")]
    public MainMenuState Screen;
    protected MainScript Main;

    protected void Start()
    {
        Main = FindObjectOfType<MainScript>() ?? FindObjectOfType<LvlMainScript>();
    }

    public void SetScreen()
    {
        SoundManager.PlaySFX(MainMenuControl.Instance.AS, SoundManager.Load("button"));
        MainMenuControl.Instance.State = Screen;
    }
}
