using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// A way of placing the camera; a CameraLayer asks the active one every frame.
    /// </summary>
    public abstract class CameraBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Where to put the camera; each value also records that it was set.
        /// </summary>
        public struct CameraPositioning
        {
            private Vector3 currentPosition;
            private Quaternion currentRotation;
            private float currentFieldOfView;

            public bool positionWasSet { get; private set; }

            public bool rotationWasSet { get; private set; }

            public bool fieldOfViewWasSet { get; private set; }

            public Vector3 position
            {
                get { return this.currentPosition; }
                set
                {
                    this.currentPosition = value;
                    this.positionWasSet = true;
                }
            }

            public Quaternion rotation
            {
                get { return this.currentRotation; }
                set
                {
                    this.currentRotation = value;
                    this.rotationWasSet = true;
                }
            }

            public float fieldOfView
            {
                get { return this.currentFieldOfView; }
                set
                {
                    this.currentFieldOfView = value;
                    this.fieldOfViewWasSet = true;
                }
            }
        }

        public abstract CameraPositioning GetPositionAndOrientation(CameraPositioning currentPositioning);
    }
}
