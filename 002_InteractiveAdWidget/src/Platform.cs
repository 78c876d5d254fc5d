using UnityEngine;

/// <summary>
/// A platform of a race level; GameManager lists them when a level loads.
/// </summary>
public class Platform : MonoBehaviour
{
}
