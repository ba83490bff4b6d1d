/*
 * Fills the lose screen with a translated death cause and the collection item state, and sells
 * saving that item through Unibiller. Save buys the first purchasable item. On onPurchaseComplete,
 * SaveItem stores the item in SaveManager and re-runs SetParams without animation, which now finds
 * it collected and greys the Save button. Failed, deferred and refunded purchases only hide the
 * wait message. Subscriptions made in Awake are removed in OnDestroy.
 */
using System;
using System.Linq;
using UnityEngine;

public class LoseScreenController : MonoBehaviour
{
    public GameObject CollectionItemIconGo;
    public GameObject WhiteShieldGo;
    public UISprite iconUiSprite;
    public UILabel DeathCauseUiLabel;
    public UILabel CollectionItemUiLabel;
    public GameObject SaveButton;
    public GameObject PleaseWaitMessageGo;
    public static LoseScreenController Instance;

    private CollectItemScript _item;
    private CauseOfDeath _cause;

    void Awake()
    {
        // Instance is set before the object deactivates itself, so other code can reach it while
        // it is hidden.
        Instance = this;
        Unibiller.onPurchaseFailed += HidePleaseWaitMessageEmpty;
        Unibiller.onPurchaseDeferred += HidePleaseWaitMessage;
        Unibiller.onPurchaseRefunded += HidePleaseWaitMessage;
        Unibiller.onPurchaseComplete += SaveItem;
        NGUITools.SetActive(gameObject, false);
    }

    private void HidePleaseWaitMessage(PurchasableItem purchase)
    {
        NGUITools.SetActive(PleaseWaitMessageGo, false);
    }

    private void HidePleaseWaitMessageEmpty(Unibill.PurchaseFailedEvent purchase)
    {
        NGUITools.SetActive(PleaseWaitMessageGo, false);
    }

    public void SetParams(CollectItemScript item, CauseOfDeath cause, bool showLocketAnimation)
    {
        // The button is re-enabled on each call; only the branches below grey it out.
        SaveButton.GetComponent<UIButton>().enabled = true;
        SaveButton.GetComponent<UISprite>().color = Color.white;

        _item = item;
        _cause = cause;

        switch (cause)
        {
            case CauseOfDeath.Insane:
                DeathCauseUiLabel.text = TranslationManager.Instance.GetTranslation("LoseScreen_Insane");
                break;
            case CauseOfDeath.Slender:
                DeathCauseUiLabel.text = TranslationManager.Instance.GetTranslation("LoseScreen_Slender");
                break;
            default:
                DeathCauseUiLabel.text = TranslationManager.Instance.GetTranslation("LoseScreen_DefaultDeathText");
                break;
        }

        if (item != null)
        {
            var tmpitem = item;
            // The level item is matched to the catalog by ItemId. With no match the method falls
            // through to the no-item branch.
            var collitem = CollectionManagerBase.Items.FirstOrDefault(collectionItem => collectionItem.ItemId == tmpitem.ItemId);
            if (collitem != null)
            {
                // The locket icon and white shield show first. When the shield's alpha tween
                // finishes, the sprite icon replaces the locket and the shield fades out, then
                // hides.
                if (showLocketAnimation)
                {
                    iconUiSprite.gameObject.SetActive(false);
                    CollectionItemIconGo.SetActive(true);
                    WhiteShieldGo.SetActive(true);

                    SoundManager.PlaySFX(SoundManager.Load("CollectOpen"));

                    var alphatween = WhiteShieldGo.GetComponent<TweenAlpha>();
                    alphatween.AddOnFinished(delegate
                        {
                            iconUiSprite.gameObject.SetActive(true);
                            CollectionItemIconGo.SetActive(false);
                            alphatween.onFinished.Clear();
                            alphatween.AddOnFinished(delegate
                                {
                                    WhiteShieldGo.SetActive(false);
                                    alphatween.onFinished.Clear();
                                });
                            alphatween.PlayReverse();
                        });
                }
                else
                {
                    iconUiSprite.gameObject.SetActive(true);
                    CollectionItemIconGo.SetActive(false);
                    WhiteShieldGo.SetActive(false);
                }

                iconUiSprite.spriteName = collitem.Sprite;

                CollectionItemUiLabel.text = SaveManager.CollectedItems.Any(pair => pair.Key == collitem.ItemId)
                                                 ? TranslationManager.Instance.GetTranslation("LoseScreen_AlreadyHaveItem")
                                                 : TranslationManager.Instance.GetTranslation("LoseScreen_SaveItem");

                // An item not yet collected keeps the button enabled; an owned one falls through
                // and greys it.
                if (SaveManager.CollectedItems.All(pair => pair.Key != collitem.ItemId))
                    return;

                SaveButton.GetComponent<UIButton>().enabled = false;
                SaveButton.GetComponent<UISprite>().color = Color.gray;
                return;
            }
        }

        // Reached with no item or an item missing from the catalog. With an empty catalog All
        // returns true, so the label reads all items collected.
        SaveButton.GetComponent<UIButton>().enabled = false;
        SaveButton.GetComponent<UISprite>().color = Color.gray;

        CollectionItemUiLabel.text =
            TranslationManager.Instance.GetTranslation(CollectionManagerBase.Items.All(collectionItem => SaveManager.CollectedItems.Any(pair => pair.Key == collectionItem.ItemId))
                                                     ? "LoseScreen_AllItemsCollected"
                                                     : "LoseScreen_NoItemFound");

        iconUiSprite.gameObject.SetActive(true);
        CollectionItemIconGo.SetActive(false);
        WhiteShieldGo.SetActive(false);
        iconUiSprite.spriteName = null;
    }

    public void Save()
    {
        Debug.Log("save");
        // Without an item nothing is bought. When Unibiller is not initialised, only a log line is
        // written and no wait message shows.
        if (_item == null)
            return;

        if (Unibiller.Initialised) {
            Debug.Log ("init");
            NGUITools.SetActive(PleaseWaitMessageGo, true);
            // The purchase is always the first purchasable item, whatever _item is.
            Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[0], String.Empty);
        } else {
            Debug.Log ("Unibill is NOT Initialised");
        }
    }

    private void SaveItem(PurchasableItem item)
    {
        Debug.Log ("SaveItem");
        // Did the user successfully purchase the item?
        if (item.AvailableToPurchase) {
            SaveManager.AddItem (_item);
            // Re-running SetParams with the item now saved switches the label to already-owned and
            // greys the button.
            SetParams(_item, _cause, false);
        } else {		
            Debug.LogError ("Server verification failed");
        }
        // The wait message hides on both outcomes.
        NGUITools.SetActive(PleaseWaitMessageGo, false);
    }

    void OnDestroy()
    {
        // The Unibiller events are static and outlive this object, so the handlers must be removed
        // here.
        Unibiller.onPurchaseFailed -= HidePleaseWaitMessageEmpty;
        Unibiller.onPurchaseDeferred -= HidePleaseWaitMessage;
        Unibiller.onPurchaseRefunded -= HidePleaseWaitMessage;
        Unibiller.onPurchaseComplete -= SaveItem;
    }
}
