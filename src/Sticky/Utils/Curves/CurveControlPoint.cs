using System;
using UnityEngine;

namespace Sticky.Utils.Curves
{
    /// <summary>
    /// A point of a CurveObject with its handles. ctrlIn and ctrlOut are signed offsets along
    /// tangentDirection, so the incoming handle normally has a negative one.
    /// </summary>
    [Serializable]
    public class CurveControlPoint
    {
        private const float defaultControl = 3f;

        public Vector3 position;
        public Vector3 tangentDirection;
        public float ctrlIn;
        public float ctrlOut;

        public CurveControlPoint(Vector3 position, Vector3 direction)
        {
            this.position = position;
            this.tangentDirection = direction.normalized;
            this.ctrlIn = -defaultControl;
            this.ctrlOut = defaultControl;
        }

        public Vector3 inPoint
        {
            get { return position + tangentDirection * ctrlIn; }
        }

        public Vector3 outPoint
        {
            get { return position + tangentDirection * ctrlOut; }
        }

        /// <summary>
        /// Makes the point run the other way: the handles swap places.
        /// </summary>
        public void Invert()
        {
            float oldIn = ctrlIn;
            tangentDirection = -tangentDirection;
            ctrlIn = -ctrlOut;
            ctrlOut = -oldIn;
        }
    }
}
