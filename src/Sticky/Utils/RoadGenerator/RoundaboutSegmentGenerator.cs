using UnityEngine;
using Sticky.Utils.Curves;

namespace Sticky.Utils.RoadGenerator {
	public class RoundaboutSegmentGenerator : SegmentGenerator {
	}
}
