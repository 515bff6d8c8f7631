using UnityEngine;

using Sticky.Utils;

namespace Sticky.Utils.RoadGenerator
{
	public class RoadFoliage : MonoBehaviour {
		public GameObject foliage;
	}
}
