/*
 * Scales a DamageInfo's amount by its multiplier and returns it; 1 leaves the amount unchanged.
 */
using UnityEngine;

namespace Uncle
{
	public class DamageModifier : MonoBehaviour
	{
		[SerializeField]
		private float multiplier = 1f;

		public DamageInfo Modify(DamageInfo info)
		{
			info.Amount *= multiplier;
			return info;
		}
	}
}
