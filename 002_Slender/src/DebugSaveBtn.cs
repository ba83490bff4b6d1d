/*
 * Debug-only button that starts a purchase of the first catalogue item and logs the outcome
 * reported on completion. It hides itself outside debug builds. Billing events are subscribed in
 * Awake and removed in OnDestroy, so the static events keep no handlers of a destroyed object.
 */
using UnityEngine;

public class DebugSaveBtn : MonoBehaviour
{
    public GameObject CollectionItemIconGo;
    public GameObject WhiteShieldGo;
    public UISprite iconUiSprite;
    public UILabel DeathCauseUiLabel;
    public UILabel CollectionItemUiLabel;
    public GameObject SaveButton;
    public GameObject PleaseWaitMessageGo;

    private CollectItemScript _item;
    private CauseOfDeath _cause;

    void Awake()
    {
        Unibiller.onPurchaseFailed += HidePleaseWaitMessageEmpty;
        Unibiller.onPurchaseDeferred += HidePleaseWaitMessage;
        Unibiller.onPurchaseRefunded += HidePleaseWaitMessage;
        Unibiller.onPurchaseComplete += SaveItem;

        if (!Debug.isDebugBuild)
        {
            NGUITools.SetActive(gameObject, false);
        }
    }

    void HidePleaseWaitMessage(PurchasableItem purchase)
    {
        
    }

    void HidePleaseWaitMessageEmpty(Unibill.PurchaseFailedEvent purchase)
    {
        
    }

    public void Save()
    {
        Debug.Log("save");
        if (Unibiller.Initialised)
        {
            Debug.Log("init");
            // Needs initialised billing and a non-empty item list, since index 0 is read directly.
            Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[0], "");
        }
        else
        {
            Debug.Log("Unibill is NOT Initialised");
            
        }
    }

    void SaveItem(PurchasableItem item)
    {
        Debug.Log("SaveItem");
        // The outcome is judged by the item's AvailableToPurchase flag and logged either as a
        // success or as a verification failure.
        if (item.AvailableToPurchase)
        {
            Debug.Log("Buy successful!");
        }
        else
        {
            Debug.LogError("Server verification failed");
        }
    }

    void OnDestroy()
    {
        Unibiller.onPurchaseFailed -= HidePleaseWaitMessageEmpty;
        Unibiller.onPurchaseDeferred -= HidePleaseWaitMessage;
        Unibiller.onPurchaseRefunded -= HidePleaseWaitMessage;
        Unibiller.onPurchaseComplete -= SaveItem;
    }
}
