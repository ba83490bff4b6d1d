/*
 * Plays the intro comic panels in order while the next scene loads in the background. It activates
 * that scene once loading reaches its ready point and the comics have finished, timed out or been
 * skipped. Start begins billing setup, the async load and a progress watcher, and Update checks
 * the flags every frame. Skipping fades out the first panel's sound and waits for the click to
 * end.
 */
using System.Collections;
using UnityEngine;

public class ComicsController : MonoBehaviour
{
    private int _screen = 0;
    private AsyncOperation _menuLoader;
    private bool _menuLoaded;
    private bool _comicsFinished;
    private bool _comicsSkipped;
    private float _startTime;
    private bool _billingReady;

    public bool DebugComics;

    public float Duration;

    public GameObject Loading;
    public GameObject Skip;
    public Comic1ScreenController[] Screens;
    private AudioSource AS;
    public Animation BlackScreen;


    public void ShowNext()
    {
        _screen++;
        SwitchScreens();
    }

    void Start()
    {
        AS = GetComponent<AudioSource>();
        SoundManager.SetVolumeSFX(SaveManager.VolumeSfx);
        SoundManager.SetVolumeMusic(SaveManager.VolumeMusic);
        _startTime = Time.time;
        NGUITools.SetActive(Loading, true);
        NGUITools.SetActive(Skip, false);
        Unibiller.onBillerReady += (state) =>
        {
            Debug.Log("Unibill initialized: " + state);
            _billingReady = true;
        };
        Unibiller.Initialise(null);
        if (Application.isEditor)
        {
            _billingReady = true;
        }
        // LoadMenu must start first: it assigns _menuLoader before its first yield, and
        // CheckLoadProgress reads that field at once.
        StartCoroutine(LoadMenu());
        StartCoroutine(CheckLoadProgress());
        SwitchScreens();
    }

    private void SwitchScreens()
    {
        // For _screen n > 0, panel n-1 is hidden and panel n shown in its callback; when n equals
        // the panel count the comics count as finished, and larger values do nothing.
        if (_screen > 0)
        {
            if (_screen <= Screens.Length)
            {
                Screens[_screen - 1].Hide(() =>
                {
                    if (_screen < Screens.Length)
                    {
                        Screens[_screen].Show();
                    }
                    else
                    {
                        _comicsFinished = true;
                    }
                });
            }
        }
        else
        {
            if (_screen < Screens.Length)
            {
                Screens[_screen].Show();
            }
            else
            {
                _comicsFinished = true;
            }
        }
    }

    public IEnumerator LoadMenu()
    {
        // A player who finished the tutorial goes straight to the main menu; otherwise the loader
        // scene is loaded with the Antehall scene as its target.
        if (SaveManager.TutorialCompleted)
        {
            _menuLoader = Application.LoadLevelAsync("MainMenu");
        }
        else
        {
            Slender.LevelLoader.Level = "Antehall Scene";
            _menuLoader = Application.LoadLevelAsync("LoadScene");
        }
        _menuLoader.allowSceneActivation = false;
        yield return _menuLoader;
    }

    void CheckIfReady()
    {
        if (_menuLoaded)
        {
            if (_comicsFinished || _comicsSkipped)
            {
                _menuLoader.allowSceneActivation = true;
            }
        }
    }

    public IEnumerator CheckLoadProgress()
    {
        // While activation is held back, the load progress stops at 0.9, so the loop waits until
        // progress is within 0.01 of that value.
        while ((0.9f - _menuLoader.progress) > 0.01f)
        {
            yield return null;
        }
        _menuLoaded = true;
        NGUITools.SetActive(Loading, false);
        if (SaveManager.TutorialCompleted || DebugComics)
        {
            NGUITools.SetActive(Skip, true);
        }
    }

    public void SkipComics()
    {
        BlackScreen.Play();
        StartCoroutine(_SkipComics());
        StartCoroutine(OffSound(Screens[0].AS, 0.04f));
    }

    public IEnumerator _SkipComics()
    {
        // The click plays only when a clip is set that isn't already the click, and the skip is
        // flagged once the source stops playing.
        if (AS.clip && AS.clip.name != "button")
        {
            SoundManager.PlaySFX(AS, SoundManager.Load("button"));
        }
        while (AS.isPlaying)
        {
            yield return null;
        }
        _comicsSkipped = true;
    }

    public IEnumerator OffSound(AudioSource AS, float volumeStep)
    {
        // Lowers the volume by volumeStep each frame; at 0.04 a full-volume source reaches zero in
        // about 25 frames and is then stopped.
        while (AS.volume >= 0f)
        {
            AS.volume -= volumeStep;
            if (AS.volume <= 0.002f)
            {
                AS.volume = 0f;
                SoundManager.StopSFXObject(AS);
                AS.Stop();
                break;
            }
            yield return null;
        }
    }


    private void Update()
    {
        // After Duration seconds the comics count as finished even if panels remain.
        if (Time.time - _startTime >= Duration)
        {
            _comicsFinished = true;
        }
        CheckIfReady();

    }
}
