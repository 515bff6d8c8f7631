using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Finds the fence the player could cut: the nearest object tagged "CuttableFence" within reach.
	/// </summary>
	public class PlayerCuttableFenceController : MonoBehaviour
	{
		public const string CUTTABLE_FENCE_TAG = "CuttableFence";

		[SerializeField]
		private float reach = 2f;

		public GameObject GetCuttableFence()
		{
			GameObject nearest = null;
			var nearestDistance = this.reach;
			foreach (var fence in GameObject.FindGameObjectsWithTag(CUTTABLE_FENCE_TAG))
			{
				var distance = Vector3.Distance(fence.transform.position, this.transform.position);
				if (distance <= nearestDistance)
				{
					nearest = fence;
					nearestDistance = distance;
				}
			}

			return nearest;
		}
	}
}
