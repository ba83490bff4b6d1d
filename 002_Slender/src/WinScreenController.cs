/*
 * Awake publishes the scene's instance through the static Instance, and SetItem shows the
 * catalogue icon for the carried item.
 */
using System.Linq;
using UnityEngine;

public class WinScreenController : MonoBehaviour
{
    public static WinScreenController Instance;

    public UISprite ItemIcon;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows the carried item's catalogue icon, or none.
    /// </summary>
    public void SetItem(CollectItemScript item)
    {
        // A null item or an id missing from CollectionManagerBase.Items both hide the icon and
        // clear its sprite name.
        var collectionItem = item == null ? null : CollectionManagerBase.Items.FirstOrDefault(i => i.ItemId == item.ItemId);
        ItemIcon.gameObject.SetActive(collectionItem != null);
        ItemIcon.spriteName = collectionItem == null ? null : collectionItem.Sprite;
    }
}
