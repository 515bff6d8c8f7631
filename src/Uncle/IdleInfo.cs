/*
 * Records the owning entity's position and forward at Start as its idle base, which the idle
 * providers read. Either value can later be overwritten through its setter.
 */
using UnityEngine;

namespace Uncle
{
	public class IdleInfo : MonoBehaviour
	{
		private Sticky.Utils.Entity entity;

		public Vector3 IdleBasePosition { get; set; }
		public Vector3 IdleBaseForward { get; set; }

		protected void Start()
		{
			entity = GetComponentInParent<Sticky.Utils.Entity>();
			IdleBasePosition = entity.transform.position;
			IdleBaseForward = entity.transform.forward;
		}
	}
}
