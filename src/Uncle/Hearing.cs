/*
 * Records sounds this entity can hear. While enabled it listens for AudioAssetStartedEvent and
 * stores each sound whose source lies within the asset's detectable range, together with a hearing
 * weight. Consumers read HeardAudio, which returns a copy and clears the list, or
 * HeardAudioManual, which returns the live list and leaves clearing to Clear.
 */
using Sticky.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Uncle {
    public class Hearing : MonoBehaviour {
        [SerializeField] private AnimationCurve hearingCurve;

        private Entity entity;
        private List<IHearingModifier> modifiers;

        private List<KeyValuePair<AudioAssetStartedEvent, float>> heardAudio;
        public IEnumerable<KeyValuePair<AudioAssetStartedEvent, float>> HeardAudio {
            get {
                var clone = heardAudio.ToArray();
                Clear();
                return clone;
            }
        }

        public IEnumerable<KeyValuePair<AudioAssetStartedEvent, float>> HeardAudioManual {
            get {
                return heardAudio;
            }
        }

        protected void Awake() {
            entity = GetComponentInParent<Entity>();
            heardAudio = new List<KeyValuePair<AudioAssetStartedEvent, float>>();

            modifiers = new List<IHearingModifier>();
            // Modifiers are the IHearingModifier components on this same object, gathered once;
            // each one scales every falloff-based weight.
            foreach(var component in GetComponents(typeof(IHearingModifier))) {
                modifiers.Add(component as IHearingModifier);
            }
        }

        protected void OnEnable() {
            GlobalEvents.Subscribe<AudioAssetStartedEvent>(OnAudioAssetStarted);
        }

        protected void OnDisable() {
            GlobalEvents.Unsubscribe<AudioAssetStartedEvent>(OnAudioAssetStarted);
        }

        public void Clear() {
            heardAudio.Clear();
        }

        private void OnAudioAssetStarted(AudioAssetStartedEvent evt) {
            if(IsSoundInHearingRange(evt)) {

                float resultingHearing;

                // Instant-attack and falloff-ignoring sounds are heard at full weight and skip the
                // modifiers.
                if(evt.AudioAsset.instantAttack || evt.AudioAsset.ignoreFalloff) {
                    resultingHearing = 1f;
                }
                else {
                    var distance = Vector3.SqrMagnitude(entity.transform.position - evt.SourcePosition);
                    // Works in squared distances, so with range 10 and distance 5 the weight is
                    // 25/100 = 0.25, not 0.5, before the curve is applied.
                    var weight = Mathf.InverseLerp(0f, evt.AudioAsset.detectableRange * evt.AudioAsset.detectableRange, distance);

                    resultingHearing = hearingCurve.Evaluate(weight);
                    foreach(var modifier in modifiers) {
                        resultingHearing *= modifier.GetValue(evt);
                    }
                }

                var kvp = new KeyValuePair<AudioAssetStartedEvent, float>(evt, resultingHearing);
                heardAudio.Add(kvp);
            }
        }

        private bool IsSoundInHearingRange(AudioAssetStartedEvent evt) {
            var delta = evt.SourcePosition - entity.transform.position;
            var distance = Vector3.SqrMagnitude(delta);

            // Inclusive bound: a source exactly at the range counts as heard.
            return distance <= evt.AudioAsset.detectableRange * evt.AudioAsset.detectableRange;
        }
    }
}
