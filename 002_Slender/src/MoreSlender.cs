/*
 * Slides an ad panel in and out with one position tween, opening it at start with a 25% chance. An
 * opened panel closes after four seconds unless a click closes it first.
 */
using System.Collections;
using UnityEngine;

public class MoreSlender : MonoBehaviour
{
    public TweenPosition Anim;

    private bool ShowAdv;

    void Start()
    {
        if (Random.Range(0, 100) < 25)
        {
            Click();
        }
    }

    public void Click()
    {
        if (ShowAdv)
        {
            Anim.PlayReverse();
            ShowAdv = !ShowAdv;
        }
        else {
            StartCoroutine(DelayPlay());
        }
    }

    IEnumerator DelayPlay()
    {
        if (!ShowAdv)
        {
            Anim.PlayForward();
            ShowAdv = !ShowAdv;
        }
        float StartTime = Time.time;
        while (ShowAdv&&(Time.time - StartTime < 4.0f))
        {
            yield return null;
        }
        Anim.PlayReverse();
        ShowAdv = false;
    }
}
