/*
 * Gives other code read-only access to the car's Rigidbody and top speed, both set in the
 * inspector.
 */
using UnityEngine;

namespace Uncle
{
	public class CarEngine : MonoBehaviour
	{
		[SerializeField]
		private Rigidbody body;

		[SerializeField]
		private float maxSpeed = 30f;

		public Rigidbody rigidbody
		{
			get { return body; }
		}

		public float MaxSpeed
		{
			get { return maxSpeed; }
		}
	}
}
