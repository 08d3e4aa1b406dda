using UnityEngine;

/// <summary>
/// Base of a game's seat panel; the game control hands its panels out by seat (GetPlayerControl).
/// </summary>
public class AlvaraBasePlayerControl : MonoBehaviour
{
}
