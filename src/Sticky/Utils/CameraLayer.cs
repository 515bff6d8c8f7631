using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// Places a camera's rig (its parent, else the camera itself) after the active CameraBehaviour, blending over
    /// from where it was when the behaviour was cross-faded to; the camera's local rotation stays an offset in the
    /// rig. Behaviours are never disabled by the layer. Of several enabled layers driving the same camera, the one
    /// that cross-faded last and still has an active behaviour wins.
    /// </summary>
    public class CameraLayer : MonoBehaviour
    {
        private static readonly List<CameraLayer> layers = new List<CameraLayer>();
        private static int crossFades;

        [SerializeField]
        private Camera targetCamera;

        private CameraBehaviour activeBehaviour;
        private CameraBehaviour.CameraPositioning fadeStart;
        private Timer fadeTimer;
        private Action onFaded;
        private int crossFadeOrder;

        public CameraBehaviour ActiveBehaviour
        {
            get { return this.activeBehaviour; }
        }

        private Camera Camera
        {
            get { return this.targetCamera != null ? this.targetCamera : Camera.main; }
        }

        protected void OnEnable()
        {
            layers.Add(this);
        }

        protected void OnDisable()
        {
            layers.Remove(this);
        }

        /// <summary>
        /// Makes behaviour the active one, blending to it over duration seconds; onFaded is called once it is reached.
        /// </summary>
        public void CrossFade(CameraBehaviour behaviour, float duration, Action onFaded = null)
        {
            var camera = this.Camera;
            this.fadeStart = new CameraBehaviour.CameraPositioning();
            if (camera != null)
            {
                this.fadeStart.position = Rig(camera).position;
                this.fadeStart.rotation = Rig(camera).rotation;
                this.fadeStart.fieldOfView = camera.fieldOfView;
            }

            this.activeBehaviour = behaviour;
            this.crossFadeOrder = ++crossFades;
            this.fadeTimer = new Timer(duration);
            this.onFaded = onFaded;
        }

        public void UnregisterBehaviour(CameraBehaviour behaviour)
        {
            if (this.activeBehaviour == behaviour)
            {
                this.activeBehaviour = null;
                this.fadeTimer = null;
                this.onFaded = null;
            }
        }

        protected void LateUpdate()
        {
            var camera = this.Camera;
            if (this.activeBehaviour == null || camera == null || this.IsCovered(camera))
            {
                return;
            }

            var positioning = this.activeBehaviour.GetPositionAndOrientation(new CameraBehaviour.CameraPositioning());
            float blend = this.fadeTimer == null ? 1f : this.fadeTimer.progress;

            var rig = Rig(camera);
            if (positioning.positionWasSet)
            {
                rig.position = this.fadeStart.positionWasSet
                    ? Vector3.Lerp(this.fadeStart.position, positioning.position, blend)
                    : positioning.position;
            }

            if (positioning.rotationWasSet)
            {
                rig.rotation = this.fadeStart.rotationWasSet
                    ? Quaternion.Slerp(this.fadeStart.rotation, positioning.rotation, blend)
                    : positioning.rotation;
            }

            if (positioning.fieldOfViewWasSet)
            {
                camera.fieldOfView = this.fadeStart.fieldOfViewWasSet
                    ? Mathf.Lerp(this.fadeStart.fieldOfView, positioning.fieldOfView, blend)
                    : positioning.fieldOfView;
            }

            if (this.fadeTimer != null && this.fadeTimer.expired)
            {
                this.fadeTimer = null;
                var faded = this.onFaded;
                this.onFaded = null;
                if (faded != null)
                {
                    faded();
                }
            }
        }

        private static Transform Rig(Camera camera)
        {
            return camera.transform.parent != null ? camera.transform.parent : camera.transform;
        }

        private bool IsCovered(Camera camera)
        {
            foreach (var layer in layers)
            {
                if (layer != this && layer.crossFadeOrder > this.crossFadeOrder && layer.activeBehaviour != null && layer.Camera == camera)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
