using UnityEngine;

/// <summary>
/// Trigger that removes enemies and sends bonus items back to their start point on contact.
/// </summary>
public class EnemyCollider : MonoBehaviour {

  public EnemyCollider()
  {}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// fires when collider enters the trigger area
	void OnTriggerEnter (Collider co)
	{
		if(co.tag == "Enemy")
		{
			// The collider must have an attached rigidbody; otherwise this throws.
			Destroy(co.attachedRigidbody.gameObject);
		}
		else if(co.tag == "Extra")
		{
			// Requires an ExtrasItemsScript on the rigidbody object.
			ExtrasItemsScript extraItem = co.attachedRigidbody.gameObject.GetComponent<ExtrasItemsScript>();
			extraItem.ReSpawn();
		}
	}
}
