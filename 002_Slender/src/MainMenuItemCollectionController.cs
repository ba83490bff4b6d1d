/*
 * Closes the collection screen's item description by deactivating its frame.
 */
using UnityEngine;

public class MainMenuItemCollectionController : MonoBehaviour
{
    public GameObject ItemDescriptionFrame;

    public void HideItemDescription()
    {
        ItemDescriptionFrame.SetActive(false);
    }
}
