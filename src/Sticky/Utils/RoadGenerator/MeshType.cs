/*
 * Chooses what SubMesh.Create builds: a rendered surface, or a collider slab.
 */
namespace Sticky.Utils.RoadGenerator {
	public enum MeshType {
		mesh,
		collider
	}
}
