using UnityEngine;

public class CollectItemScript : PickableItem
{
    public string ItemId;

    /// <summary>
    /// The item is deactivated, not destroyed: the win and lose screens read it later.
    /// </summary>
    public void OnMouseUpAsButton()
    {
        if (!InReach())
            return;
        Player.GetCollectItem = this;
        var hud = FindObjectOfType<GameplayHudController>();
        hud.StartCoroutine(hud.AnimateLocket(transform.position));
        gameObject.SetActive(false);
    }
}
