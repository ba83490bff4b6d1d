/*
 * Keeps the player's state (keys, HP, the collected item) and runs the player's voice lines,
 * breathing, HP drain, death, win and lose sequences. GGPhrases and ConsumeHp are coroutines
 * started from outside. Both loop until HP runs out or the AI's bKilling flag is set, and both
 * hold back while LvlMainScript reports a pause. Phrases and breathing share the second audio
 * source AS2 and a saved sample position, so playback resumes where it stopped after a pause. A
 * death from HP loss ends in Lose, Win runs WinSequence and then WinItemScreen, and each end
 * screen sets the MainMenuControl state and receives GetCollectItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    [HideInInspector]
    public int Keys;

    /// <summary>
    /// Read once in Awake from ItemManager.KeyCount, so it reflects the key count present when the
    /// scene starts.
    /// </summary>
    public int MaxKeys { get; private set; }

    [HideInInspector]
    public CollectItemScript GetCollectItem;

    [HideInInspector]
    public int Hp = 100;
    /// <summary>
    /// Seconds of unpaused play per lost HP point; with 1 and Hp 100, ConsumeHp reaches -1 after
    /// about 101 waits.
    /// </summary>
    public float HpConsumePeriond = 1f;

    [TooltipAttribute("'Длина руки' игрока")]
    public float UseRange = 2f;

    /// <summary>
    /// Step clips picked at random by PlayerMovementController, which alternates between the left
    /// and right arrays.
    /// </summary>
    public AudioClip[] LeftStep;
    public AudioClip[] RightStep;

    public UISprite WhiteScreen;
    private AnimatedAlpha WhiteScreenAlpha;

    public Transform Hand;

    [HideInInspector]
    public bool Breathing;

    [HideInInspector]
    public AudioSource AS;
    [HideInInspector]
    public AudioSource AS2;

    private Transform _cachedTransform;
    public Transform CachedTransform { get { return _cachedTransform; } }

    private SlenderAI AI;
    public Camera WinCamera;
    public Animation CameraAnim;
    public Animation DoorAnim;
    public Animation LightAnim;

    public UIPanel WinComics;
    public GameObject HaveItemLabel;

    public Animation WinComicsBackground;
    private PlayerMovementController Controller;

    private LvlMainScript MS;

    [HideInInspector]
    public bool Talking;

    private void Awake()
    {
        // Awake caches every reference the coroutines below use, so it must run before GGPhrases,
        // ConsumeHp or Win are started.
        WhiteScreenAlpha = WhiteScreen.gameObject.GetComponent<AnimatedAlpha>();
        MS = FindObjectOfType<LvlMainScript>();
        Controller = GetComponent<PlayerMovementController>();
        AS = gameObject.GetComponent<AudioSource>();
        AS2 = gameObject.AddComponent<AudioSource>();
        MaxKeys = FindObjectOfType<ItemManager>().KeyCount;
        AI = FindObjectOfType<SlenderAI>();
        _cachedTransform = transform;
        // The overlay and win camera start inactive; ConsumeHp and WinSequence activate them when
        // needed.
        WhiteScreen.gameObject.SetActive(false);
        WinCamera.gameObject.SetActive(false);
    }

    public IEnumerator GGPhrases () // AudioTime - время паузы аудио в сэмплах
    {
        int AudioTime = 0;
        AudioClip breathClip = SoundManager.Load("backgroundBreath");
        AudioClip LowHpbreathClip = SoundManager.Load("breath");
        AS2.clip = breathClip;
        yield return new WaitForSeconds(2f);
        // Each pass plays an optional phrase, waits for it to end, starts looping breath, then
        // waits a random interval before the next phrase.
        while (Hp > 0 && !AI.bKilling)
        {
            // A phrase starts only while the controller is active, the game is not paused and
            // Breathing is off, but the waiting steps below run either way.
            if (Controller.active && !MS.Paused && !Breathing)
            {       
                AS2.loop = false;
                if (TranslationManager.Instance.language == SystemLanguage.Russian)
                    SoundManager.PlaySFX(AS2, SoundManager.LoadFromGroup("GGRus"), false, 0, SoundManager.GetVolumeSFX());
                else
                    SoundManager.PlaySFX(AS2, SoundManager.LoadFromGroup("GGEng"), false, 0, SoundManager.GetVolumeSFX());
                
                // Below 50 HP a low-HP phrase is also requested on AS2, after the normal one.
                if (Hp < 50)
                    SoundManager.PlaySFX(AS2, TranslationManager.Instance.language == SystemLanguage.Russian ? SoundManager.LoadFromGroup("GG_LowHP_Rus") : SoundManager.LoadFromGroup("GG_LowHP_Eng"), false, 0, SoundManager.GetVolumeSFX());
                
                // Random.Range(0, 100) returns 0 to 99, so 15 of 100 values pass, a 15% chance,
                // and only while no item has been collected.
                if (Random.Range(0, 100) < 15 && !GetCollectItem)
                {
                    SoundManager.PlaySFX(AS2, TranslationManager.Instance.language == SystemLanguage.Russian ? SoundManager.Load("GGRus_PersonalItems") : SoundManager.Load("GGEng_PersonalItems"), false, 0, SoundManager.GetVolumeSFX());
                    StartCoroutine(ShowHideMayaPortrait());
                }

                Talking = true;
            }

            // Waits until the clip is within 0.11 s of its end. A pause stops AS2 and stores the
            // sample position, and resuming restarts it at that position. Death or a kill ends the
            // coroutine at once.
            while (AS2.time < AS2.clip.length - 0.11f)
            {
                if (MS.Paused || AI.bKilling || Hp < 1)
                {
                    if (AS2.isPlaying)
                    {
                        AudioTime = AS2.timeSamples;
                        AS2.Stop();
                    }
                    if (AI.bKilling || Hp < 1) yield break;
                }
                else
                {
                    if (!AS2.isPlaying)
                    {
                        AS2.Play();
                        AS2.timeSamples = AudioTime;
                    }
                }
                yield return null;
            }

            Talking = false;

            // After the phrase, starts looping breath unless a breath clip is already assigned or
            // something is still playing; above 25 HP the normal breath is chosen, otherwise the
            // low-HP breath.
            if (AS2.clip != breathClip && !AS2.isPlaying && AS2.clip != LowHpbreathClip)
            {
                SoundManager.PlaySFX(AS2, Hp > 25 ? breathClip : LowHpbreathClip, true, 0, SoundManager.GetVolumeSFX());
            }

            float StartTime = Time.time;
            float Rand = 0;
            // The gap before the next phrase is 50 to 65 s above 50 HP and 25 to 40 s at 50 or
            // below, so phrases come more often as HP falls.
            if (Hp > 50)
                Rand = Random.Range(50f, 65f);
            else
                Rand = Random.Range(25f, 40f);

            while (Time.time - StartTime < Rand)
            {
                if (MS.Paused || AI.bKilling || Hp < 1)
                {
                    if (AS2.isPlaying)
                    {
                        AS2.Stop();
                        AS2.timeSamples = AudioTime;
                    }
                }
                else
                {
                    // Swaps the normal breath loop for the low-HP one as soon as HP drops below 25
                    // during the wait.
                    if (AS2.clip == breathClip && Hp < 25)
                    {
                        SoundManager.PlaySFX(AS2, LowHpbreathClip, true, 0, SoundManager.GetVolumeSFX());
                    }

                    // If AS2 is silent, a non-breath clip is replaced by a breath loop, while a
                    // breath clip is just resumed.
                    if (!AS2.isPlaying)
                    {
                        AudioTime = AS2.timeSamples;
                        if (AS2.clip != breathClip && AS2.clip != LowHpbreathClip)
                        {
                            SoundManager.PlaySFX(AS2, Hp > 25 ? breathClip : LowHpbreathClip, true, 0, SoundManager.GetVolumeSFX());
                        }                   
                        else
                        {
                            AS2.Play();
                        }     
                    }
                    else
                    {
                        // Any clip other than the normal breath, including the low-HP breath, is
                        // made non-looping and followed to its end, or for as long as Breathing is
                        // set, with the same pause handling as above.
                        if (AS2.clip != breathClip)
                        {
                            AS2.loop = false;
                            while (AS2.time < AS2.clip.length - 0.11f || Breathing)
                            {
                                if (MS.Paused || AI.bKilling || Hp < 1)
                                {
                                    if (AS2.isPlaying)
                                    {
                                        AudioTime = AS2.timeSamples;
                                        AS2.Stop();
                                    }
                                }
                                else
                                {
                                    if (!AS2.isPlaying)
                                    {
                                        AS2.Play();
                                        AS2.timeSamples = AudioTime;
                                    }
                                }
                                yield return null;
                            }
                        }
                    }
                }
                yield return null;
            }
        }
        AS2.Stop();
    }

    /// <summary>
    /// Plays the personal-items voice on AS2 and runs the portrait animation forward; once that
    /// clip stops playing, the animation is played backwards from its end (normalizedTime 1, speed
    /// -1).
    /// </summary>
    IEnumerator ShowHideMayaPortrait()
    {
        SoundManager.PlaySFX(AS2, TranslationManager.Instance.language == SystemLanguage.Russian ? SoundManager.Load("GGRus_PersonalItems") : SoundManager.Load("GGEng_PersonalItems"), false, 0, SoundManager.GetVolumeSFX());
        Animation portrait = FindObjectOfType<GameplayHudController>().MayaPortrait;
        portrait["MayaPortraitAnim"].normalizedTime = 0f;
        portrait["MayaPortraitAnim"].speed = 1f;
        portrait.Play();
        while ((AS2.clip.name == "GGRus_PersonalItems" && AS2.isPlaying) || (AS2.clip.name == "GGEng_PersonalItems" && AS2.isPlaying))
        {
            yield return null;
        }
        portrait["MayaPortraitAnim"].normalizedTime = 1f;
        portrait["MayaPortraitAnim"].speed = -1f;
        portrait.Play();
    }

    /// <summary>
    /// Lowers the source volume by speed each frame. For example, with speed 0.05 a source at 1.0
    /// reaches the 0.002 threshold after about 20 frames, and then it is zeroed and stopped.
    /// </summary>
    IEnumerator OffSound(AudioSource AS, float speed)
    {
        while (AS.volume >= 0)
        {
            AS.volume -= speed;
            if (AS.volume <= 0.002f)
            {
                AS.volume = 0f;
                SoundManager.StopSFXObject(AS);
                AS.Stop();
                yield break;
            }     
            yield return null;
        }
    }

    public IEnumerator ConsumeHp()
    {
        // The pause check runs only before each wait, and the loop exits once Hp reaches -1.
        while (Hp >= 0 && !AI.bKilling)
        {
            while (MS.Paused) yield return null;
            yield return new WaitForSeconds(HpConsumePeriond);
            Hp -= 1; 
        };

        // The death sequence runs only when HP ran out; if the AI is already killing, it handles
        // the ending itself.
        if (!AI.bKilling)
        {
            MainMenuControl.Instance.State = MainMenuState.None;
            gameObject.GetComponent<PlayerMovementController>().enabled = false;
            AI.NoiseAS.Stop();
            AI.enabled = false;

            WhiteScreen.gameObject.SetActive(true);
            Camera.main.GetComponent<Animation>().Play();

            Color newColor = new Color(0.5f, 0f, 0f, 0f);
            WhiteScreen.color = newColor;
            WhiteScreenAlpha.alpha = 0f;
            SoundManager.PlaySFX(AS, "breath_screamer2");
            // Each frame alpha rises by 0.007 and red falls by 0.0045, so the overlay turns from
            // dark red to black over about 143 frames while the hand drifts down and sideways.
            while (WhiteScreen.color.a < 0.999f)
            {
                Hand.position = Hand.TransformPoint(0.005f, -0.002f, 0f);
                newColor = new Color(WhiteScreen.color.r - 0.0045f, 0f, 0f, WhiteScreenAlpha.alpha + 0.007f);
                WhiteScreenAlpha.alpha += 0.007f;
                WhiteScreen.color = newColor;
                yield return null;
            }
            SoundManager.PlaySFX(AS, SoundManager.LoadFromGroup("Death"));
            AI.SlenderBreathAS.Stop();
            Lose(CauseOfDeath.Insane);
        }
    }

    public void Win()
    {
        StartCoroutine(WinSequence());
    }

    /// <summary>
    /// Fades through black into the win camera scene, plays the door and light animations, fades
    /// through white into the comics state, waits for the voice lines and the comics background,
    /// and then fades to black before the item screen.
    /// </summary>
    IEnumerator WinSequence()
    {
        AI._killing = true;

        StopCoroutine(ConsumeHp());

        WhiteScreen.gameObject.SetActive(true);
        WhiteScreen.enabled = true;
        WhiteScreenAlpha.alpha = 0f;
        WhiteScreen.color = new Color(0f, 0f, 0f, 0f);
        float StartTime = Time.timeSinceLevelLoad;

        // Each one-second fade maps elapsed level time to t from 0 to 1. For example, 0.25 s in
        // gives alpha 0.25, or 0.75 in the fade-out loops.
        while (Time.timeSinceLevelLoad - StartTime < 1f)
        {
            float t = (Time.timeSinceLevelLoad - StartTime) / 1f;
            WhiteScreenAlpha.alpha = t;
            WhiteScreen.color = new Color(0f, 0f, 0f, t);
            yield return null;
        }

        if (TranslationManager.Instance.language == SystemLanguage.Russian)
            SoundManager.PlaySFX(AS, SoundManager.Load("WinSceneRus"));
        else
            SoundManager.PlaySFX(AS, SoundManager.Load("WinSceneEng"));

        // The particle system under LightAnim is fetched before every system is deactivated, then
        // it alone is reactivated and played.
        ParticleSystem _ps = LightAnim.GetComponentInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in FindObjectsOfType<ParticleSystem>())
            ps.gameObject.SetActive(false);
        _ps.gameObject.SetActive(true);
        _ps.Play();

        SoundManager.StopMusic();

        AI.NoiseSprite.enabled = false;
        // No delay: the noise starts fading at once.
        StartCoroutine(AI.OffSound(AI.NoiseAS, 0f));
        GetComponent<PlayerMovementController>().enabled = false;
        Camera.main.gameObject.SetActive(false);
        MainMenuControl.Instance.State = MainMenuState.None;
        WinCamera.gameObject.SetActive(true);
        WinCamera.enabled = true;
        WhiteScreen.enabled = true;

        Vector3 CamStart = CameraAnim.transform.position;
        Quaternion DoorStart = DoorAnim.transform.rotation;
        Vector3 LightStart = LightAnim.transform.position;

        StartTime = Time.timeSinceLevelLoad;
        CameraAnim.Play();

        while (Time.timeSinceLevelLoad - StartTime < 1f)
        {
            float t = (Time.timeSinceLevelLoad - StartTime) / 1f;
            WhiteScreenAlpha.alpha = 1 - t;
            WhiteScreen.color = new Color(0f, 0f, 0f, 1f - t);
            yield return null;
        }

        yield return new WaitForSeconds(2.5f);

        DoorAnim.Play();
        LightAnim.Play();

        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(0.5f);

        // The label is active only when an item was collected, because the Unity object converts
        // to false when GetCollectItem is null.
        HaveItemLabel.SetActive(GetCollectItem);

        StartTime = Time.timeSinceLevelLoad;

        while (Time.timeSinceLevelLoad - StartTime < 1f)
        {
            float t = (Time.timeSinceLevelLoad - StartTime) / 1f;
            WhiteScreenAlpha.alpha = t;
            WhiteScreen.color = new Color(1f, 1f, 1f, t);
            yield return null;
        }

        WinCamera.enabled = false;
        yield return new WaitForSeconds(1f);
        MainMenuControl.Instance.State = MainMenuState.WinComics;

        if (TranslationManager.Instance.language == SystemLanguage.Russian)
            SoundManager.PlaySFX(AS, SoundManager.Load("WinEmptyRus"));
        else
            SoundManager.PlaySFX(AS, SoundManager.Load("WinEmptyEng"));
        
        yield return null;

        StartTime = Time.timeSinceLevelLoad;

        while (Time.timeSinceLevelLoad - StartTime < 1f)
        {
            float t = (Time.timeSinceLevelLoad - StartTime) / 1f;
            WhiteScreenAlpha.alpha = 1f - t;
            WhiteScreen.color = new Color(1f, 1f, 1f, 1f - t);
            yield return null;
        }

        // Плавно включаем музыку в главном меню
        SoundManager.PlayConnection("Main Menu", false, 0);

        // The item line waits for the empty-handed win voice on AS to finish.
        while (AS.isPlaying)
            yield return null;

        if (GetCollectItem)
        {
            if (TranslationManager.Instance.language == SystemLanguage.Russian)
            {
                SoundManager.PlaySFX(AS, SoundManager.Load("WinItemRus"));
            }
            else
            {
                SoundManager.PlaySFX(AS, SoundManager.Load("WinItemEng"));
            }
        }

        while (AS.isPlaying || WinComicsBackground.isPlaying)
            yield return null;

        StartTime = Time.timeSinceLevelLoad;

        while (Time.timeSinceLevelLoad - StartTime < 1f)
        {
            float t = (Time.timeSinceLevelLoad - StartTime) / 1f;
            WhiteScreenAlpha.alpha = t;
            WhiteScreen.color = new Color(0f, 0f, 0f, t);
            yield return null;
        }

        // Restores the poses captured before the animations played.
        CameraAnim.transform.position = CamStart;
        DoorAnim.transform.rotation = DoorStart;
        LightAnim.transform.position = LightStart;
        WhiteScreen.gameObject.SetActive(false);
        WinItemScreen();
    }

    /// <summary>
    /// Passes the collected item to the win screen, switches the menu state and records the item
    /// through SaveManager.
    /// </summary>
    public void WinItemScreen()
    {
        WhiteScreen.gameObject.SetActive(false);
        WinScreenController.Instance.SetItem(GetCollectItem);
        MainMenuControl.Instance.State = MainMenuState.WinScreen;

        // Random.Range(0, 11) returns 0 to 10, so 7 of 11 values, about 64%, show the rate prompt
        // when the game is not yet rated.
        if (Random.Range(0, 11) < 7 && !SaveManager.Rated)
            MainMenuControl.Instance.RateGo.SetActive(true);

        SaveManager.AddItem(GetCollectItem);
    }

    /// <summary>
    /// Disables the AI and movement, hides the overlay and opens the lose screen with the item and
    /// the cause. Random.Range(0, 10) &lt; 7 gives a 70% chance of the rate prompt.
    /// </summary>
    public void Lose(CauseOfDeath cause)
    {
        AI.enabled = false;
        gameObject.GetComponent<PlayerMovementController>().enabled = false;
        WhiteScreen.gameObject.SetActive(false);
        MainMenuControl.Instance.State = MainMenuState.LoseScreen;

        LoseScreenController.Instance.SetParams(GetCollectItem, cause, true);

        if (Random.Range(0, 10) < 7 && !SaveManager.Rated)
            MainMenuControl.Instance.RateGo.SetActive(true);
    }

    /// <summary>
    /// Unmutes music through SoundManager regardless of the finished flag.
    /// </summary>
    private void _unMuteMusic(bool finished)
    {
        SoundManager.MuteMusic(false);
    }
}
