using UnityEngine;

/// <summary>
/// Base of the items the player picks up by tapping them; one is in reach within the player's UseRange.
/// </summary>
public abstract class PickableItem : MonoBehaviour
{
    protected PlayerScript Player;

    protected bool InReach()
    {
        Player = FindObjectOfType<PlayerScript>();
        return Player != null && AdditionalFunctionality.SqrDistanceTo(Player.CachedTransform.position, transform.position) <= Player.UseRange * Player.UseRange;
    }
}
