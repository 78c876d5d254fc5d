/*
 * Base for collectible pickups that need a BoxCollider. Subclasses override the animation, effect
 * and stat hooks, and the defaults only log the object's name or do nothing.
 */
using UnityEngine;

//The base class for every powerups
[RequireComponent(typeof(BoxCollider))]
public class PickUp : MonoBehaviour
{

    public PickUp()
    {
    }

    protected virtual void PickupAnimation()
    {
        Debug.Log("Animation is not implemented : "+gameObject.name);
    }

    protected virtual void SFX(GameObject sfxGameObject)
    {
        Debug.Log("SFX object is not assigned : "+gameObject.name);
    }

    protected virtual void UpdateStat()
    {
    }

}
