/*
 * Switches between menu screens as a small state machine. Setting State fades the current screen
 * out over 0.5 s through its TweenAlpha and TweenColor. It then disables the listed screens and
 * quickly fades in the one mapped to the new state. _transition stays true meanwhile, so Escape is
 * ignored. Instance points at the last object to run Awake. The static loaded_once flag makes
 * later loads of the menu open at level select. Escape in Update walks back toward the main
 * screen.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public enum MainMenuState
{
    MainScreen,
    Settings,
    LevelSelect,
    ItemCollection,
    Credits,
    GUI,
    LoseScreen,
    WinScreen,
    MoreSlender,
    Exit,
    None,
    WinComics,
    Rate
}

public class MainMenuControl : MonoBehaviour
{
    public static MainMenuControl Instance;
    private static bool loaded_once;

    public GameObject MainScreenGo;
    public GameObject LevelSelectGo;
    public GameObject ItemCollectionGo;
    public GameObject SettingsGo;
    public GameObject CreditsGo;
    public GameObject GuiGo;
    public GameObject WinScreenGo;
    public GameObject LoseScreenGo;
    public GameObject MoreSlenderGo;
    public GameObject ExitGo;
    public GameObject WinComicsGo;
    public GameObject RateGo;
    public GameObject ItemDescriptionFrame;

    public CancelButtonScript SettingsCancelButton;
    public MainMenuItemCollectionController ItemCollectionController;

    [HideInInspector]
    public AudioSource AS;

    protected GameObject _currentScreen;
    protected bool _transition;

    /// <summary>
    /// Write-only. With no current screen the fade-out is skipped and the change happens at once.
    /// </summary>
    public MainMenuState State
    {
        set
        {
            _transition = true;
            SwitchScreen(_currentScreen, false, delegate
                {
                    ChangeState(value);
                    _transition = false;
                });
        }
    }

    private void ChangeState(MainMenuState state)
    {
        DisableAll();
        // None has no case, so it leaves every listed screen disabled.
        switch (state)
        {
            case MainMenuState.Credits:
                SwitchScreen(CreditsGo, true);
                break;
            case MainMenuState.GUI:
                SwitchScreen(GuiGo, true);
                break;
            case MainMenuState.ItemCollection:
                SwitchScreen(ItemCollectionGo, true);
                break;
            case MainMenuState.LevelSelect:
                SwitchScreen(LevelSelectGo, true);
                break;
            case MainMenuState.LoseScreen:
                SwitchScreen(LoseScreenGo, true);
                break;
            case MainMenuState.MainScreen:
                SwitchScreen(MainScreenGo, true);
                break;
            case MainMenuState.Settings:
                SwitchScreen(SettingsGo, true);
                break;
            case MainMenuState.WinScreen:
                SwitchScreen(WinScreenGo, true);
                break;
            case MainMenuState.MoreSlender:
                SwitchScreen(MoreSlenderGo, true);
                break;
            case MainMenuState.Exit:
                SwitchScreen(ExitGo, true);
                break;
            case MainMenuState.WinComics:
                SwitchScreen(WinComicsGo, true);
                break;
            case MainMenuState.Rate:
                SwitchScreen(RateGo, true);
                break;
        }
    }

    /// <summary>
    /// A null screen only runs onDisabled. A screen with a TweenAlpha must also carry a TweenColor,
    /// since both are driven together.
    /// </summary>
    private void SwitchScreen(GameObject screen, bool isEnabled, Action onDisabled = null)
    {
        if (screen == null)
        {
            if (onDisabled != null)
                onDisabled();
            return;
        }

        var tween = screen.GetComponent<TweenAlpha>();
        var tween2 = screen.GetComponent<TweenColor>();
        if (isEnabled)
        {
            NGUITools.SetActive(screen, true);
            // _currentScreen follows the last screen enabled here, and Update reads it for Escape
            // handling.
            _currentScreen = screen;

            if (tween == null)
                return;

            tween.duration = 0.01f;
            tween2.duration = 0.01f;
            // Clearing drops a disable handler left from an earlier fade-out, which would
            // otherwise deactivate the screen when this fade-in ends.
            tween.onFinished.Clear();
            tween.PlayForward();
            tween2.PlayForward();
        }
        else
        {
            if (tween != null)
            {
                tween.duration = 0.5f;
                tween2.duration = 0.5f;
                tween.onFinished.Clear();
                // onDisabled fires only after the fade-out finishes, so the next screen appears
                // after the 0.5 s fade.
                tween.AddOnFinished(delegate
                    {
                        NGUITools.SetActive(screen, false);
                        if (onDisabled != null)
                            onDisabled();
                    });
                tween.PlayReverse();
                tween2.PlayReverse();
            }
            else
            {
                NGUITools.SetActive(screen, false);
                if (onDisabled != null)
                    onDisabled();
            }
        }
    }

    protected void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        AS = GetComponent<AudioSource>();
        DisableAll();

        // The first set shows the main screen at once, since no screen is current yet. The second
        // set fades it out, then shows the main screen again on the first load or level select on
        // later loads.
        State = MainMenuState.MainScreen;

        if (!loaded_once)
        {
            State = MainMenuState.MainScreen;
            loaded_once = true;
        }
        else {
            State = MainMenuState.LevelSelect;
        }

    }

    protected void DisableAll()
    {
        // Null slots are skipped, so a scene may leave screens unassigned.
        foreach (var screen in new[] {CreditsGo, GuiGo, ItemCollectionGo, LevelSelectGo, LoseScreenGo, MainScreenGo, SettingsGo, WinScreenGo, ExitGo, WinComicsGo, RateGo}.Where(screen => screen != null))
        {
            NGUITools.SetActive(screen, false);
        }
    }

    void Update()
    {
	    if (Input.GetKeyDown(KeyCode.Escape) && !_transition)
	    {
	        if (_currentScreen == MainScreenGo)
	        {
	            State = MainMenuState.Exit;
	        }
	        else if (_currentScreen == CreditsGo)
	        {
	            State = MainMenuState.MainScreen;
	        }
	        else if (_currentScreen == LevelSelectGo)
	        {
	            State = MainMenuState.MainScreen;
	        }
            else if (_currentScreen == ItemCollectionGo)
	        {
	            // An open item description closes first; the next Escape leaves the collection.
	            if (ItemDescriptionFrame.activeSelf)
	            {
	                ItemCollectionController.HideItemDescription();
	            }
	            else
	            {
	                State = MainMenuState.MainScreen;
	            }
	        }
	        else if (_currentScreen == SettingsGo)
	        {
	            SettingsCancelButton.Cancel();
	            State = MainMenuState.MainScreen;
	        }
	        else if (_currentScreen == MoreSlenderGo)
	        {
	            State = MainMenuState.MainScreen;
	        }
            else if (_currentScreen == WinComicsGo)
            {
                // From the comics screen, Escape sets WinComics again, fading it out and back in.
                State = MainMenuState.WinComics;
            }
	    }
	}
}
