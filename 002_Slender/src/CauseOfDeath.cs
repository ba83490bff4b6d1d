/// <summary>
/// The two causes a player's death can have.
/// </summary>
public enum CauseOfDeath
{
    Insane,
    Slender
}
