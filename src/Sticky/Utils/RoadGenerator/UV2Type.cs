/*
 * Values for the uv2Type parameter of SubMesh's constructors: none or classic.
 */
namespace Sticky.Utils.RoadGenerator {
	public enum UV2Type {
		none,
		classic
	}
}
