/*
 * Maintains the owner's view of every Detectable as a map from each currently visible one to a 0–1
 * detection value. Each GetDetected call re-tests all of Detectable.AllDetectables through
 * VisualDetection and raises Noticed or Lost events on the owner's bus when a detectable enters or
 * leaves view. It scores visible ones by multiplying the values of all registered IVisualModifier
 * components, then reorders the map by value, highest first. Update keeps a separate eye transform
 * aligned with the serialized eye references and prunes the raycaster's cache.
 */
using System.Collections.Generic;
using UnityEngine;
using Sticky.Utils;

namespace Uncle {
    public class Visuals : MonoBehaviour {
        [SerializeField] private Transform eyePosition;
        [SerializeField] private Transform eyeDirection;
        [SerializeField] private AI.Characteristics characteristics;
        private Entity owner;
        private Dictionary<Detectable, float> detected;
        private List<IVisualModifier> modifiers;

        public VisualsRaycaster Raycaster { get; private set; }
        public Transform EyePosition { get; private set; }

        List<KeyValuePair<Detectable, float>> detectableCache = new List<KeyValuePair<Detectable, float>>();

        private VisualDetection visualDetection;

        // Helpers
        private List<Detectable> detectedCache;

        #region Mono Methods
        protected void Awake() {
            owner = GetComponentInParent<Entity>();
            detected = new Dictionary<Detectable, float>();
            modifiers = new List<IVisualModifier>();
            // A new child object of the owner serves as the eye for detection and raycasts; its
            // pose is copied from the serialized transforms in every Update.
            EyePosition = new GameObject("Eye").transform;
            EyePosition.SetParent(owner.transform);
            Raycaster = new VisualsRaycaster(EyePosition, owner);

            // Every component on this object that implements IVisualModifier is registered once;
            // more can be added later through RegisterModifier, which ignores duplicates.
            foreach (Component mod in GetComponents<Component>()) {
                if (mod is IVisualModifier) {
                    RegisterModifier((mod as IVisualModifier));
                }
            }

            visualDetection = new VisualDetection(characteristics);
        }
        
        private void Update() {
            EyePosition.position = eyePosition.position;
            // The eye looks along eyeDirection's right axis, with eyeDirection's forward as its
            // up.
            EyePosition.rotation = Quaternion.LookRotation(eyeDirection.right, eyeDirection.forward);
            this.Raycaster.Update();
        }
        #endregion

        #region Methods
        public void RegisterModifier(IVisualModifier modifier) {
            if ( this.modifiers.Contains(modifier) ) {
                return;
            }
            this.modifiers.Add(modifier);
        }

        public void UnregisterModifier(IVisualModifier modifier) {
            this.modifiers.Remove(modifier);
        }
        
        /// <summary>
        /// Has side effects: it refreshes detection and may raise events on every call.
        /// </summary>
        public IEnumerable<Detectable> GetDetected() {
            this.UpdateDetected();
            this.SortDictionary();
            return this.detected.Keys;
        }

        public float GetDetectionValue(Detectable detectable) {
            if ( !this.detected.ContainsKey(detectable) ) {
                return 0;
            }
            return this.detected[detectable];
        }

        private void UpdateDetected() {
            foreach ( Detectable detectable in Detectable.AllDetectables ) {
                // Entity not visible
                if ( !this.visualDetection.IsVisible(detectable, this.EyePosition) ) {
                    if ( this.detected.ContainsKey(detectable) ) {
                        this.owner.Events.Invoke<LostDetectableEvent>(new LostDetectableEvent(detectable));
                        this.detected.Remove(detectable);
                    }
                    continue;
                }

                // Entity visible
                if ( !this.detected.ContainsKey(detectable) ) {
                    this.owner.Events.Invoke<NoticedDetectableEvent>(new NoticedDetectableEvent(detectable));
                }
                // Visible detectables start at 1 and are multiplied by each modifier clamped to
                // 0–1. Example: modifiers returning 0.8 and 1.4 give 0.8 × 1 = 0.8. A modifier
                // returning 0 drops the value to 0, but the detectable stays in the map.
                this.detected[detectable] = 1;

                foreach ( IVisualModifier modifier in modifiers ) {
                    float modifierValue = modifier.GetValue(detectable, this.EyePosition);
                    modifierValue = Mathf.Clamp01(modifierValue);
                    this.detected[detectable] *= modifierValue;
                }
                this.detected[detectable] = Mathf.Clamp01(this.detected[detectable]);
            }

            // Remove destroyed detectables
            if ( this.detectedCache == null ) {
                this.detectedCache = new List<Detectable>((int)(this.detected.Keys.Count * 1.1f));
            }
            this.detectedCache.Clear();
            // Keys are copied out because the dictionary cannot change while its keys are
            // enumerated; Unity's null check finds detectables destroyed since they were added.
            this.detectedCache.AddRange(this.detected.Keys);
            for ( int i = 0; i < this.detectedCache.Count; i++ ) {
                if ( this.detectedCache[i] == null ) {
                    this.detected.Remove(detectedCache[i]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the dictionary in sorted order and relies on it returning entries in
        /// re-insertion order after Clear, so that Keys yields the highest value first.
        /// </summary>
        private void SortDictionary() {
            detectableCache.Clear();
            foreach ( KeyValuePair<Detectable, float> pair in this.detected ) {
                detectableCache.Add(pair);
            }
            detectableCache.Sort(SortByVisibilty);
            this.detected.Clear();
            foreach ( KeyValuePair<Detectable, float> pair in this.detectableCache ) {
                this.detected[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Comparing y to x gives descending order.
        /// </summary>
        private int SortByVisibilty(KeyValuePair<Detectable, float> x, KeyValuePair<Detectable, float> y) {
            return y.Value.CompareTo(x.Value);
        }
        #endregion
    }
}
