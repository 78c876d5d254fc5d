/*
 * An empty component whose Start and FixedUpdate do nothing.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerBoostScript : MonoBehaviour
{
    private void Start()
    {
    }
    
    void FixedUpdate()
    {
    }
}
