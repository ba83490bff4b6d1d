/*
 * Drives the in-level HUD. Each frame it mirrors the player's health, key count and collection
 * item into labels and an eased slider. Coroutines started from outside fly pickup icons from
 * their world position to the HUD frames and pulse a red overlay with heartbeat sounds at low
 * health. Init is hooked to the item manager's OnGeneratedAll event. It hides the flying icons and
 * shows the collection frame only when the scene has collectable items. A key pickup also shows a
 * translated found-key message for five seconds.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class GameplayHudController : MonoBehaviour
{
    public Camera NguiCamera;
    public UISlider HpSlider;
    public UILabel HpLabel;
    public UILabel KeysLabel;
    public UILabel CollectionItemLabel;
    public TweenAlpha HpYellowTweenAlpha;
    public UISprite HpRedBack;
    
    private AudioSource AS;
    public GameObject CollectionItemFrame, CollectionItemIcon;
    public GameObject KeyFrame, KeyIcon;
    public Transform CollectionItemPickupAnimationTrf;
    public float CollectionItemAnimationTime;
    public Transform KeyPickupAnimationTrf;
    public float KeyAnimationTime;

    public GameObject KeyCountGo;
    private UILabel KeyCountLabel;

    private float _hpSlidervalue;
    private SlenderAI AI;
    private PlayerScript _player;

    public Animation MayaPortrait;

    void Awake()
    {
        AS = audio;
        AI = FindObjectOfType<SlenderAI>();
        KeyCountLabel = KeyCountGo.GetComponent<UILabel>();
        _player = FindObjectOfType<PlayerScript>();
        FindObjectOfType<ItemManager>().OnGeneratedAll += Init;
        KeyCountLabel.text = string.Empty;
        KeyCountLabel.ProcessText();
    }

    void Update()
    {
        // Moves the shown value 10% of the way to the clamped health each frame. With Hp 50 and a
        // previous value of 1.0 the slider reads 0.95, then 0.905, easing toward 0.5.
        _hpSlidervalue = Mathf.Lerp(_hpSlidervalue, Mathf.Clamp(_player.Hp / 100.0f, 0, 1.0f), 0.1f);
        HpSlider.value = _hpSlidervalue;
        HpLabel.text = Mathf.Clamp(_player.Hp, 0, int.MaxValue) + "/100";
        KeysLabel.text = _player.Keys + "/" + _player.MaxKeys;
        CollectionItemLabel.text = _player.GetCollectItem == null ? "0/1" : "1/1";
    }

    /// <summary>
    /// Each position reaches screen space through its own camera. Animator's yields are passed
    /// through, so callers can run this with StartCoroutine.
    /// </summary>
    public IEnumerator AnimateLocket(Vector3 pos)
    {
        Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
        Vector2 targetPos = NguiCamera.WorldToScreenPoint(CollectionItemFrame.transform.position);
        var anim = Animator(screenPos, targetPos, CollectionItemPickupAnimationTrf, CollectionItemAnimationTime, CollectionItemIcon);
        while (anim.MoveNext())
            yield return anim.Current;
    }

    void OffKeyFoundLabel()
    {
        KeyCountGo.SetActive(false);
    }

    public IEnumerator AnimateKey(Vector3 pos)
    {
        StartCoroutine(key_text_show_co(5.0f));
        Vector2 screenPos = Camera.main.WorldToScreenPoint(pos);
        Vector2 targetPos = NguiCamera.WorldToScreenPoint(KeyFrame.transform.position);
        var anim = Animator(screenPos, targetPos, KeyPickupAnimationTrf, KeyAnimationTime, KeyIcon);
        while (anim.MoveNext())
            yield return anim.Current;
    }

    private string get_key_count_text()
    {
        // The translated format must hold a {0} slot. The count gets a leading space, so 3 keys
        // fill it with " 3".
        var format = TranslationManager.Instance.GetTranslation("GUI_FoundKeyCount");
        var keyCount = " " + _player.Keys;
        return string.Format (format, keyCount);
    }

    IEnumerator key_text_show_co(float time)
    {
        KeyCountGo.SetActive(true);
        var text = get_key_count_text();

        float start_time = Time.time;
        while (Time.time - start_time < time)
        {
            KeyCountLabel.text = text;
            KeyCountLabel.ProcessText();
            yield return null;
        }

        KeyCountGo.SetActive(false);
    }

    IEnumerator Animator(Vector3 startPos, Vector3 targetPos, Transform animationObj, float animTime, GameObject finalTweenObject)
    {
        animationObj.position = NguiCamera.ScreenToWorldPoint(startPos);
        animationObj.gameObject.SetActive(true);
        Vector3 dir = (NguiCamera.ScreenToWorldPoint(targetPos) - NguiCamera.ScreenToWorldPoint(startPos)).normalized;
        // Speed is the square root of SqrDistanceTo's value divided by animTime. A value of 9 with
        // animTime 0.5 gives 6 world units per second.
        float speed = Mathf.Sqrt(NguiCamera.ScreenToWorldPoint(startPos).SqrDistanceTo(NguiCamera.ScreenToWorldPoint(targetPos)) / (animTime * animTime)); 
        // Stops once SqrDistanceTo the target falls to 2 * speed * smoothDeltaTime or below.
        while (animationObj.position.SqrDistanceTo(NguiCamera.ScreenToWorldPoint(targetPos)) > 2.0f * speed * Time.smoothDeltaTime)
        {
            animationObj.position += dir * speed * Time.smoothDeltaTime;
            yield return null;
        }
        animationObj.gameObject.SetActive(false);

        finalTweenObject.SetActive(true);
        var tween = finalTweenObject.GetComponent<TweenWidth>();
        if (tween != null)
        {
            // After the forward play finishes, this handler starts the reverse and swaps itself
            // for one that disables the tween. Clearing it keeps the reverse's finish from
            // starting yet another reverse.
            tween.AddOnFinished(delegate
                {
                    tween.PlayReverse();
                    tween.onFinished.Clear();
                    tween.AddOnFinished(
                        delegate
                            {
                                tween.onFinished.Clear();
                                tween.enabled = false;
                            });
                });
            tween.enabled = true;
            tween.PlayForward();
        }
    }

    public void Init()
    {
        CollectionItemFrame.SetActive(FindObjectsOfType<CollectItemScript>().Length != 0);
        CollectionItemPickupAnimationTrf.gameObject.SetActive(false);
        KeyPickupAnimationTrf.gameObject.SetActive(false);
        CollectionItemIcon.SetActive(false);
        KeyIcon.SetActive(false);
        KeyCountGo.SetActive(false);
    }

    /// <summary>
    /// Runs until the AI's _killing flag is set or health reaches zero. Below 25 health, each beat
    /// fades the red overlay up to alpha 1 - Hp/100 over 0.25 s, plays a heartbeat, holds 0.25 s
    /// and fades back. At Hp 20 the peak alpha is 0.8 and the volume is (1 - 20/35)/2, about 0.21
    /// of the SFX volume.
    /// </summary>
    public IEnumerator LowHPFlash()
    {
        while (!AI._killing && _player.Hp > 0)
        {
            if (_player.Hp < 25)
            {
                float StartTime = Time.time;
                while (Time.time - StartTime < 0.25f)
                {
                    float t = Mathf.Lerp(0, 1.0f - (_player.Hp / 100.0f), (Time.time - StartTime) / 0.25f);
                    HpRedBack.color = new Color(1, 0, 0, t);
                    yield return null;
                }

                SoundManager.PlaySFX(AS, SoundManager.Load("HeartBeating"), volume: SoundManager.GetVolumeSFX() * (1.0f - _player.Hp / 35.0f) / 2.0f);
                yield return new WaitForSeconds(0.25f);

                StartTime = Time.time;
                while (Time.time - StartTime < 0.25f)
                {
                    float t = Mathf.Lerp(1.0f - (_player.Hp / 100.0f), 0, (Time.time - StartTime) / 0.25f);
                    HpRedBack.color = new Color(1, 0, 0, t);
                    yield return null;
                } 
            }
            else if (HpRedBack.color != new Color(1, 0, 0, 0))
                HpRedBack.color = new Color(1, 0, 0, 0);

            // Beats quicken as health drops: Hp 18 waits one second, Hp 9 half a second.
            yield return new WaitForSeconds(_player.Hp / 18.0f);
        }
        AS.Stop();
    }

    public void HealthPickupFlash()
    {
        // The handler clears itself before reversing, so the reverse's finish does not trigger
        // another reverse and the flash plays once up and once down.
        HpYellowTweenAlpha.AddOnFinished(delegate
            {
                HpYellowTweenAlpha.onFinished.Clear();
                HpYellowTweenAlpha.PlayReverse();
            });
        HpYellowTweenAlpha.PlayForward();
    }
}
