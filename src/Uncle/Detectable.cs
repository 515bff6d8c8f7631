/*
 * Marks an entity as something AI senses can find. While enabled it sits in a static set exposed
 * as AllDetectables, and it disables itself when its own entity dies, which drops it from that
 * set. DetectablePoints holds the transforms probed by sight checks: Awake seeds it from the
 * serialized transforms, and PostSpawn rebuilds it from those plus bones looked up by name under
 * the spawned model's root.
 */
using Sticky.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Uncle {
    [RequireComponent(typeof(Entity))]
    public class Detectable : MonoBehaviour, ICharacterRemapper {
        /// <summary>
        /// A HashSet, so repeated enables add no duplicates.
        /// </summary>
        private static HashSet<Detectable> allDetectables = new HashSet<Detectable>();
        public static IEnumerable<Detectable> AllDetectables {
            get {
                return allDetectables;
            }
        }
        /// <summary>
        /// Range, Visibility, LightInfluence and VisiblePoints are written by detection code such
        /// as VisualDetection and LineOfSightDetection each time it evaluates this target.
        /// </summary>
        public float Range {
            get;
            set;
        }

        public float Visibility {
            get;
            set;
        }

        public float LightInfluence {
            get;
            set;
        }

        public int VisiblePoints {
            get;
            set;
        }

        public bool IsDetected {
            get;
            set;
        }

        public List<Transform> DetectablePoints { get; private set; }
        public Entity Entity { get; private set; }

        [SerializeField]
        private List<Transform> subDetectables;

        [SerializeField]
        private List<string> subDetectableBoneNames;

        public void PreSpawn() {
            if(DetectablePoints != null) {
                DetectablePoints.Clear();
            }
        }

        public void PostSpawn(GameObject model, GameObject rootBone) {
            if(DetectablePoints == null) {
                DetectablePoints = new List<Transform>();
            }

            DetectablePoints.Clear();

            // The fixed transforms come first, then the bones; a bone name not found under the
            // root is skipped without a warning.
            foreach(var subDetectable in subDetectables) {
                DetectablePoints.Add(subDetectable);
            }

            for(int i = 0; i < subDetectableBoneNames.Count; i++) {
                var boneName = subDetectableBoneNames[i];

                var subDetectable = GetBone(boneName, rootBone.transform);
                if(subDetectable != null) {
                    DetectablePoints.Add(subDetectable);
                }
            }
        }

        protected void Awake() {
            Entity = GetComponent<Entity>();
            // Seeds the list only when PostSpawn has not already created it.
            if(DetectablePoints == null) {
                DetectablePoints = new List<Transform>(subDetectables);
            }
            GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent);
        }

        protected void OnDestroy() {
            GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
        }

        protected void OnEnable() {
            allDetectables.Add(this);
        }

        protected void OnDisable() {
            allDetectables.Remove(this);
        }

        private void OnEntityDiedEvent(EntityDiedEvent e) {
            if(e.Info.Victim == Entity) {
                enabled = false;
            }
        }

        private Transform GetBone(string boneName, Transform rootBone) {
            // The root is matched by its own name before its descendants are searched.
            if(rootBone.name == boneName) {
                return rootBone;
            }

            return rootBone.GetChildRecursive(boneName);
        }
    }
}
