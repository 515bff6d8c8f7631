/*
 * Component holding one foliage GameObject reference.
 */
using UnityEngine;

namespace Sticky.Utils.RoadGenerator
{
	public class RoadFoliage : MonoBehaviour {
		public GameObject foliage;
	}
}
