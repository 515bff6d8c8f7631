namespace Sticky.Utils.RoadGenerator {
	public enum ColliderType {
		mesh,
		none
	}
}
