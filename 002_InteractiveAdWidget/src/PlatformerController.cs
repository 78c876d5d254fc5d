using UnityEngine;

/// <summary>
/// The racer's movement controller; the ghost recorder switches it on for a ghost replay.
/// </summary>
public class PlatformerController : MonoBehaviour
{
}
