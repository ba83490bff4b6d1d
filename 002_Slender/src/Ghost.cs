using UnityEngine;

/// <summary>
/// Marks a ghost scare's head; Screamer finds and disables it.
/// </summary>
public class Ghost : MonoBehaviour
{
}
