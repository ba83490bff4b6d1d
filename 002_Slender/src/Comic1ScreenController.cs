/*
 * Drives one comic panel. Show fades it in with the alpha tween and then the color tween, and Hide
 * plays the two in reverse order. The panel named Comic1Panel also plays two narration clips
 * chosen by language. Each finish handler clears its own tween's callbacks so the next Show or
 * Hide starts without old ones.
 */
using System;
using System.Collections;
using UnityEngine;

public class Comic1ScreenController : ComicScreenController
{
    public TweenAlpha AlphaTweener;
    public TweenColor ColorTweener;
    public AudioSource AS;


    // Use this for initialization
    void Start ()
    {
        AS = GetComponent<AudioSource>();
        if (gameObject.name == "Comic1Panel")
        {
            StartCoroutine(PlaySound());
        }
    }

    public IEnumerator PlaySound()
    {
        // The first clip starts 3 seconds in and the second 23 seconds later; Russian gets its own
        // clips and any other language gets the English ones.
        yield return new WaitForSeconds(3f);
        if (TranslationManager.Instance.language == SystemLanguage.Russian)
        {
            SoundManager.PlaySFX(AS, SoundManager.Load("Comics1Rus"));
        }
        else
        {
            SoundManager.PlaySFX(AS, SoundManager.Load("Comics1Eng"));
        }
        yield return new WaitForSeconds(23f);
        if (TranslationManager.Instance.language == SystemLanguage.Russian)
        {
            SoundManager.PlaySFX(AS, SoundManager.Load("Comics2Rus"));
        }
        else
        {
            SoundManager.PlaySFX(AS, SoundManager.Load("Comics2Eng"));
        }
    }

    public override void Show(Action onFinish = null)
    {
        AlphaTweener.enabled = true;
        // The color tween starts only after the alpha tween ends, and onFinish runs after both.
        AlphaTweener.AddOnFinished(() =>
        {
            ColorTweener.AddOnFinished(() =>
            {
                ColorTweener.onFinished.Clear();
                if (onFinish != null)
                {
                    onFinish();
                }
            });
            ColorTweener.enabled = true;
            AlphaTweener.onFinished.Clear();
        });
    }

    public override void Hide(Action onFinish = null)
    {
        ColorTweener.AddOnFinished(() =>
        {
            AlphaTweener.AddOnFinished(() =>
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                AlphaTweener.onFinished.Clear();
            });
            AlphaTweener.PlayReverse();
            ColorTweener.onFinished.Clear();
        });
        ColorTweener.PlayReverse();
    }
}
