/*
 * In-level menu controller. Start shows the HUD and starts the player's health drain and phrase
 * coroutines plus the HUD's low-health flash. It also plays tutorial audio after one second unless
 * the tutorial state is ShowComleted. Escape moves between the HUD and the pause screen, calling
 * Pause only when MS.Paused differs from the state wanted there.
 */
using UnityEngine;

public class GameplayMenuControl : MainMenuControl
{
    public PauseButtonScript PauseButton;

    private LvlMainScript MS;
    private PlayerScript player;
    private GameplayHudController HUD;

    private void Start()
    {
        HUD = GuiGo.GetComponent<GameplayHudController>();
        player = FindObjectOfType<PlayerScript>();
        MS = FindObjectOfType<LvlMainScript>();
        State = MainMenuState.GUI;
        // The coroutines run on their owners, so they stop when those objects are destroyed or
        // disabled.
        player.StartCoroutine(player.ConsumeHp());
        player.StartCoroutine(player.GGPhrases());
        HUD.StartCoroutine(HUD.LowHPFlash());

        if (FindObjectOfType<TutorialController>().State != TutorialController.TutorialState.ShowComleted)
        {
            Invoke("PlayAudio", 1.0f);
        }
    }

    public void ShowScreen()
    {
        // Lose or win is chosen by whether the lose screen object is already active in the
        // hierarchy.
        if (LoseScreenGo.activeInHierarchy)
            State = MainMenuState.LoseScreen;
        else
            State = MainMenuState.WinScreen;
    }

    void PlayAudio()
    {
        TutorialController TC = FindObjectOfType<TutorialController>();
        SoundManager.PlaySFX(TC.AS, TC.AS.clip, volume: SoundManager.GetVolumeSFX());
    }

	private void Update()
	{
	    if (Input.GetKeyDown(KeyCode.Escape) && !_transition)
	    {
	        if (_currentScreen == GuiGo)
	        {
                if (!MS.Paused)
	            PauseButton.Pause();
	            State = MainMenuState.MainScreen;
	        }
	        else if (_currentScreen == MainScreenGo)
	        {
                if (MS.Paused)
                    PauseButton.Pause();
	            State = MainMenuState.GUI;
	        }
	        else if (_currentScreen == SettingsGo)
	        {
                SettingsCancelButton.Cancel();
	            State = MainMenuState.MainScreen;
	        }
	    }
	}
}
