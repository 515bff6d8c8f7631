/*
 * Inherits empty Split and Curve, so generated objects get no geometry.
 */
namespace Sticky.Utils.RoadGenerator {
	public class RoundaboutSegmentGenerator : SegmentGenerator {
	}
}
