/*
 * Builds a segment as two straight runs that meet at the intersection of the endpoints' control
 * lines, joined by one mitred strip. A two-point segment calls Curve once and creates its meshes
 * straight away. Split calls Curve for every consecutive pair around the connection list, where
 * the last pair wraps to the first. Each of those calls ends its strips, and the meshes are
 * created once at the end. Texture coordinates follow the distance run so far.
 */
using UnityEngine;

namespace Sticky.Utils.RoadGenerator {
	public class StraightSegmentGenerator : SegmentGenerator {
		protected override void Curve() {
			Curve(0, false);
		}
		
		private void Curve(int idx, bool split) {
			// The modulo wraps the last connection back to index 0, which closes the ring in
			// Split.
			int idxB = (idx + 1) % target.connections.Count;
			Vector3 a = target.connections[idx].position;
			Vector3 b = target.connections[idxB].position;
			// dirA leaves a toward its control point, and dirB arrives at b from b's control
			// point.
			Vector3 dirA = (target.connections[idx].GetControlFor(target) - a).normalized;
			Vector3 dirB = (b - target.connections[idxB].GetControlFor(target)).normalized;
			
			Vector3 intersect = Sticky.Utils.Math.FindIntersect(a, target.connections[idx].GetControlFor(target), b, target.connections[idxB].GetControlFor(target));
			
			// a1 and b1 are the final points.
			Vector3 multiple = (dirA + dirB) / (1f + Vector3.Dot(dirA, dirB));
			// multiple has length 1/cos(half the angle between the directions). For example, dirA
			// (1,0,0) and dirB (0,0,1) give multiple (1,0,1) with length about 1.414. With width
			// 2, a1 sits about 2.83 back from the intersection. Opposite directions make the
			// denominator zero.
			Vector3 a1 = intersect - dirA * multiple.magnitude * width;
			Vector3 b1 = intersect + dirB * multiple.magnitude * width;
			
			Vector3 normal = Vector3.up;
			
			float distance = 0;
			
			Vector3 curOld = a;
			Vector3 cur = Vector3.zero;
			// Places segments/2 strips from a to a1, including both ends. With segments 8 that
			// gives t = 0, 1/3, 2/3, 1. Fewer than 4 segments makes the step 0/0.
			for(int i=0; i<target.segments/2; i++) {
				cur = Vector3.Lerp(a, a1, (float) i / (float) (target.segments/2 - 1));
				distance += (cur - curOld).magnitude;
				curOld = cur;
				// Create a strip
				foreach(var v in subMeshes) {
					v.AddStrip(cur, dirA, normal, distance*v.texturePerMeter, distance*v.texturePerMeter, width, height, split);
				}
			}
			
			// Offsets the edges sideways in the horizontal plane, because the normal is fixed to
			// up.
			Vector3 xA = Vector3.Cross(normal, dirA).normalized * width;
			Vector3 aL = a1 - xA;
			Vector3 aR = a1 + xA;
			
			Vector3 xMult = Vector3.Cross(normal, multiple).normalized * width * multiple.magnitude;
			Vector3 mdL = intersect - xMult;
			Vector3 mdR = intersect + xMult;

			// Each side of the mitre strip gets its own texture length, because the inner and
			// outer edges differ in length.
			float mdLengA = distance + (mdL - aL).magnitude;
			float mdLengB = distance + (mdR - aR).magnitude;

			foreach(var v in subMeshes)
				v.AddStrip(intersect, multiple.normalized, normal, mdLengA*v.texturePerMeter, mdLengB*v.texturePerMeter, width * multiple.magnitude, height, split);

			// distance resumes from its value at a1, and the first step from b1 adds zero.
			curOld = b1;
			for(int i=0; i<target.segments/2; i++) {
				cur = Vector3.Lerp(b1, b, (float) i / (float) (target.segments/2 - 1));
				distance += (cur - curOld).magnitude;
				curOld = cur;
				// Create a strip
				foreach(var v in subMeshes)
					v.AddStrip(cur, dirB, normal, distance*v.texturePerMeter, distance*v.texturePerMeter, width, height, split);
			}
			
			// In split mode the strips are only ended, so the next pair starts fresh strips in the
			// same submeshes.
			if(split) {
				foreach(var v in subMeshes) {
					v.EndStrip();
				}
			} else {
				foreach(var v in subMeshes) {
					v.Create(targetObject, type);
				}
			}
		}
		
		protected override void Split() {
			// Bake everything!
			for(int i=0; i<target.connections.Count; i++)
				Curve(i, true);
			
			// All pairs share the submeshes, so one Create per submesh bakes the whole junction.
			foreach(var v in subMeshes)
				v.Create(targetObject, type);
		}
	}
}
