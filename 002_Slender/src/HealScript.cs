/*
 * A tap in reach heals by Amount, capped at 100 (90 + 25 gives 100), then destroys the pickup.
 */
using UnityEngine;

public class HealScript : PickableItem
{
    public int Amount = 25;

    public void OnMouseUpAsButton()
    {
        if (!InReach())
            return;
        Player.Hp = Mathf.Min(Player.Hp + Amount, 100);
        FindObjectOfType<GameplayHudController>().HealthPickupFlash();
        Destroy(gameObject);
    }
}
