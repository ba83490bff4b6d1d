/*
 * Level button that flashes a white screen, then stores SceneName in LevelLoader.Level and loads
 * the loading scene. The flash enumerator is stepped by one MoveNext in each Update rather than
 * run with StartCoroutine, so yielded values are ignored. _active blocks restarts until it ends.
 */
using System.Collections;
using UnityEngine;

public class LvlButtonScript : MonoBehaviour
{
	public string SceneName;
    public GameObject WhiteScreen;

	public MainMenuControl MainMenuControl;

    bool _active;
    IEnumerator _loadEnumerator;

    void Start()
    {
        NGUITools.SetActive(WhiteScreen, false);
    }

    public void LoadLevel()
    {
        StartLoading();
    }

    void StartLoading()
    {
        // Without a white screen the level loads at once, with no sound and no guard.
        if (WhiteScreen == null)
        {
            Slender.LevelLoader.Level = SceneName;
            Application.LoadLevel("LoadScene");
            return;
        }

        if (_active)
            return;
        _active = true;

        _loadEnumerator = AnimateAndLoadLevel();
    }

    void Update()
    {
        if (_loadEnumerator != null)
            _loadEnumerator.MoveNext();
    }

    IEnumerator AnimateAndLoadLevel()
    {
        NGUITools.SetActive(WhiteScreen, true);

        float time = Time.time;
        SoundManager.PlaySFX(MainMenuControl.Instance.AS, SoundManager.Load("button"));
        while (Time.time - time < 0.1f)
        {
            yield return null;
        }

        NGUITools.SetActive(WhiteScreen, false);
        time = Time.time;
        while (Time.time - time < 0.1f)
        {
            yield return null;
        }
        
        // After the 0.1 s on/off pair, two 0.05 s flashes follow, about 0.4 s in all.
        for (int i = 0; i < 2; ++i)
        {
            NGUITools.SetActive(WhiteScreen, true);

            time = Time.time;
            while (Time.time - time < 0.05f)
            {
                yield return null;
            }

            NGUITools.SetActive(WhiteScreen, false);

            time = Time.time;
            while (Time.time - time < 0.05f)
            {
                yield return null;
            }
        }
        

		// An empty SceneName loads nothing and only re-arms the button.
		if (SceneName != string.Empty)
		{
			MainMenuControl.State = MainMenuState.None;
			Slender.LevelLoader.Level = SceneName;
			Application.LoadLevel("LoadScene");
		}
		else
		{
			_active = false;
		}
    }
}
