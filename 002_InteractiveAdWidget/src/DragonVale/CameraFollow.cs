using UnityEngine;

namespace DragonVale.Constants
{
	/// <summary>
	/// Keeps the race camera level with its target along the track until the race is over.
	/// </summary>
	public class CameraFollow : MonoBehaviour
	{
		public static CameraFollow instance;

		public Transform target;
		public bool ShouldFollow = true;

		void Awake()
		{
			instance = this;
		}

		void LateUpdate()
		{
			if (ShouldFollow && target != null)
				transform.position = new Vector3(target.position.x, transform.position.y, transform.position.z);
		}
	}
}
