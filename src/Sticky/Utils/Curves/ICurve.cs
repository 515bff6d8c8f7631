/*
 * The operations a curve piece offers: ends, length, evaluation by time, closest-point search and
 * bounds. CompoundedCurve both implements it and chains other implementations, passing them local
 * times between 0 and 1.
 */
using UnityEngine;

namespace Sticky.Utils.Curves
{
    public interface ICurve
    {
        Vector3 curveOrigin { get; }
        Vector3 curveDestination { get; }
        float length { get; }

        Vector3 Evaluate(float time);
        Vector3 Derivative(float time);
        float Reparameterize(float s, int iterations);
        Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time);
        Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time);
        ICurve Flipped();
        Bounds Boundingbox(int iterations);
        void DrawGizmos(int density);
    }
}
