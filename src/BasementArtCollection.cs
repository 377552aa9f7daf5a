using UnityEngine;

/// <summary>
/// Marks a room whose art hangs in the basement: a reaper revive there starts at the room's entry.
/// </summary>
public class BasementArtCollection : MonoBehaviour
{
}
