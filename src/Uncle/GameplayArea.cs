using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A box-shaped part of the world, of the given size around the object (in its local space).
	/// </summary>
	public abstract class GameplayArea : MonoBehaviour
	{
		[SerializeField]
		private Vector3 size = Vector3.one;

		public bool Contains(Vector3 position)
		{
			var local = this.transform.InverseTransformPoint(position);
			return Mathf.Abs(local.x) <= this.size.x * 0.5f && Mathf.Abs(local.y) <= this.size.y * 0.5f && Mathf.Abs(local.z) <= this.size.z * 0.5f;
		}
	}
}
