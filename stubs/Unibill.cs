// Stand-in for the billing service (not the service): it answers unpaid. Every purchase fails,
// unless a test's own call completes it.
using System;
using System.Collections.Generic;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
    public string Id;
    public bool AvailableToPurchase;
}

namespace Unibill
{
    public class PurchaseFailedEvent
    {
        public PurchasableItem PurchasedItem;
        public string Reason;
    }
}

public static class Unibiller
{
    public static bool Initialised { get; private set; }
    /// <summary>One consumable: saving the carried item.</summary>
    public static PurchasableItem[] AllPurchasableItems { get; } = { new PurchasableItem { Id = "save_item", AvailableToPurchase = true } };

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseDeferred;
    public static event Action<PurchasableItem> onPurchaseRefunded;
    public static event Action<Unibill.PurchaseFailedEvent> onPurchaseFailed;

    public static void Initialise(IList<PurchasableItem> items = null)
    {
        Initialised = true;
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    public static void initiatePurchase(PurchasableItem item, string developerPayload = "")
    {
        onPurchaseFailed?.Invoke(new Unibill.PurchaseFailedEvent { PurchasedItem = item, Reason = "unpaid" });
    }

    /// <summary>For tests only: the store reports the purchase complete.</summary>
    public static void CompletePurchaseForTest(PurchasableItem item) => onPurchaseComplete?.Invoke(item);
}
