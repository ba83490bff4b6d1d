/*
 * Each key tapped in reach adds one to Player.Keys, starts the HUD's key animation and is
 * destroyed; reaching MaxKeys calls Player.Win.
 */
using UnityEngine;

public class KeyScript : PickableItem
{
    public void OnMouseUpAsButton()
    {
        if (!InReach())
            return;
        Player.Keys++;
        var hud = FindObjectOfType<GameplayHudController>();
        hud.StartCoroutine(hud.AnimateKey(transform.position));
        Destroy(gameObject);
        if (Player.Keys >= Player.MaxKeys)
            Player.Win();
    }
}
