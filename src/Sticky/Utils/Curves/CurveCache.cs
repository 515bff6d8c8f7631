using UnityEngine;

namespace Sticky.Utils.Curves
{
    public static class CurveCache
    {
        /// <summary>
        /// A component holding one serialized piece of a curve.
        /// </summary>
        public abstract class CurvePiece : MonoBehaviour
        {
            public abstract ICurve ToCurve();
        }
    }
}
