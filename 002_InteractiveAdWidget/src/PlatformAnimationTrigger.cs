/*
 * A trigger volume that resets a list of platforms when a racer passes through it. In the editor
 * it adds any missing setup: a 200 by 1000 by 1000 trigger BoxCollider and a kinematic,
 * gravity-free Rigidbody. It also offers an inspector flag that empties the platform list. During
 * play, a Player or Ghost entering sends StartPosition and StartRotation to every listed platform.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PlatformAnimationTrigger : MonoBehaviour
{
    public bool m_bClearList;
    public List<GameObject> m_ListOfPlatform = new List<GameObject>();

    void Start()
    {

    }

    void Update()
    {
        if (Application.isPlaying == false)
        {
            //If no boxcollider is attached then create one
            if (this.GetComponent<BoxCollider>() == null)
            {
                BoxCollider boxCollider = this.gameObject.AddComponent<BoxCollider>();
                boxCollider.size = new Vector3(200, 1000, 1000);
                GetComponent<BoxCollider>().isTrigger = true;
            }

            // Unity raises trigger events only when one of the two colliders has a Rigidbody, so
            // one is added here.
            if (this.GetComponent<Rigidbody>() == null)
            {
                this.gameObject.AddComponent<Rigidbody>();
                // Kinematic with no gravity, so physics never moves the trigger.
                this.rigidbody.isKinematic = true;
                this.rigidbody.useGravity = false;
            }

            //If this boolean is checked to get rid of the elements in the list.
            if (m_bClearList == true)
            {
                // Acts as a one-shot inspector button. The flag resets after the list is cleared.
                m_ListOfPlatform.Clear();
                m_bClearList = false;
            }

        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player" || collider.tag == "Ghost")
        {
            if (m_ListOfPlatform.Count > 0)
            {
                for (int i = 0; i < m_ListOfPlatform.Count; i++)
                {
                    // Entries that are unset or destroyed are skipped.
                    if (m_ListOfPlatform[i] != null)
                    {
                        //These setup the platform back to its start position
                        m_ListOfPlatform[i].SendMessage("StartPosition");
                        m_ListOfPlatform[i].SendMessage("StartRotation");
                    }
                }

            }
        }
    }

}
