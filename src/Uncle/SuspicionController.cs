/*
 * Turns what the owning AI sees and hears into two 0–1 levels, Suspicion and Alertness, and from
 * them into the Suspicious, CheckingLocation and Aggressive flags that other code reads. Update
 * reads sight first, then hearing, lets both levels decay only when neither gave new input, and
 * then applies the thresholds. Global events from other AIs, damage taken and deaths can push the
 * levels straight to full aggression or reset them. Once the owner dies, its handlers unsubscribe
 * and the dead flag freezes Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sticky.Utils;

namespace Uncle {
    public class SuspicionController : MonoBehaviour {
        /// <summary>
        /// Compared squared, so an informant within 30 units (900 squared) can pull this AI into
        /// aggression.
        /// </summary>
        public const float CROSS_AI_INFORM_DISTANCE = 30f ;
        /// <summary>
        /// The upper and lower thresholds form hysteresis: aggression starts at alertness 0.9 and
        /// ends only below 0.05, so values in between keep the current state.
        /// </summary>
        public const float AGGRESSION_UPPER_THRESHOLD = .9f;
        public const float AGGRESSION_LOWER_THRESHOLD = 0.05f;
        /// <summary>
        /// Suspicious turns on at 0.3 and CheckingLocation at 0.6; both turn off only once
        /// suspicion falls below 0.1.
        /// </summary>
        public const float SUSPICION_SUSPICIOUS_THRESHOLD = 0.3f;
        public const float SUSPICION_CHECK_LOCATION_THRESHOLD = 0.6f;
        public const float SUSPICION_LOST_INTEREST_THRESHOLD = 0.1f;

        /// <summary>
        /// Seconds for a full level of 1 to decay to 0 with no input, slower while aggressive.
        /// </summary>
        private const float DECAY_TIME_PASSIVE = 20;
        private const float DECAY_TIME_AGGRESSIVE = 120;
        /// <summary>
        /// Seconds of continuous detection at value 1 needed to add a full 1 on top of the
        /// detection floor.
        /// </summary>
        private const float SUSPICION_TIME = 2f;
        private const float ALERTNESS_TIME = 2f;

        /// <summary>
        /// An empty hostileTags array makes every entity non-hostile: sight then raises only
        /// suspicion, and sounds with a responsible entity are ignored.
        /// </summary>
        [SerializeField] private string[] hostileTags;
        [SerializeField] private string[] friendlyTags;

        /// <summary>
        /// Clamping in the setter lets callers add or subtract freely; overflow and underflow stop
        /// at 1 and 0.
        /// </summary>
        public float Suspicion {
            get { return this._suspicion; }
            private set { this._suspicion = Mathf.Clamp01(value); }
        }
        public float Alertness {
            get { return this._alertness; }
            private set { this._alertness = Mathf.Clamp01(value); }
        }
        public bool Suspicious { get; private set; }
        public bool CheckingLocation { get; private set; }
        public bool Aggressive { get; private set; }
        public Vector3 LastSuspicionLocation { get; private set; }
        public Detectable DetectableOfInterest { get; private set; }
        public Entity EntityOfInterest { get { return this.DetectableOfInterest == null ? null : this.DetectableOfInterest.Entity; } }

        private Entity owner;
        private Visuals visuals;
        private Hearing hearing;
        private LineOfSightDetection lineOfSightDetection;

        private bool dead;
        /// <summary>
        /// Set only by the last-man-standing event and never cleared here; while it is true, Update
        /// skips decay entirely.
        /// </summary>
        private bool ignoreCooldown;

        private Animator animator;

        [Range(0f, 1f), SerializeField] private float _suspicion;
        [Range(0f, 1f), SerializeField] private float _alertness;


        #region Mono Methods
        protected void Awake() {
            this.owner = GetComponentInParent<Entity>();
            this.visuals = owner.GetComponentInChildren<Visuals>();
            this.hearing = owner.GetComponentInChildren<Hearing>();
            this.lineOfSightDetection = owner.GetComponentInChildren<LineOfSightDetection>();
            this.animator = owner.GetComponentInChildren<Animator>();
            this.dead = false;
            this.ignoreCooldown = false;

            this.Suspicion = 0;
            this.Alertness = 0;
        }

        protected void OnEnable() {
            GlobalEvents.Subscribe<AIAggressiveEvent>(OnAIAggressiveEvent);
            GlobalEvents.Subscribe<AIStartUseWeapon>(OnAIStartUseWeapon);
            GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent);
            GlobalEvents.Subscribe<LastManStandingSpawnedEvent>(OnLastManStandingSpawnedEvent);
            GlobalEvents.Subscribe<AIArrivedAtCheckLocationEvent>(OnArrivedAtCheckLocationEvent);
            this.owner.Events.Subscribe<EntityDamagedEvent>(OnEntityDamagedEvent);
        }

        /// <summary>
        /// Zeroes both levels and runs HandleState so that the flags and the animator drop to
        /// passive before the handlers are removed.
        /// </summary>
        protected void OnDisable() {
            this.Suspicion = 0;
            this.Alertness = 0;
            this.HandleState();
            this.Unsubscribe();
        }

        protected void Update() {
            if (this.dead) {
                return;
            }
            
            // Both senses are always read so that each adds its input; their results only decide
            // whether decay runs this frame.
            bool suspicious = this.HandleVisuals();
            bool heardSomething = this.HandleHearing();
            if ( !suspicious && !heardSomething && !this.ignoreCooldown ) {
                this.HandleCooldown();
            }

            this.HandleState();
        }

        protected void OnDrawGizmosSelected() {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(this.LastSuspicionLocation, SUSPICION_LOST_INTEREST_THRESHOLD);

            if ( this.DetectableOfInterest != null ) {
                Gizmos.color = new Color(1f, 0f, 0f, .5f);
                Gizmos.DrawSphere(this.DetectableOfInterest.transform.position, SUSPICION_LOST_INTEREST_THRESHOLD);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Each detection value sets a floor and adds a rising term: suspicion is lifted to at
        /// least the value and then grows by value × deltaTime ÷ 2. Example: value 0.5 at deltaTime
        /// 0.02 lifts suspicion to 0.5 and then adds 0.005. Only hostile entities also raise
        /// alertness the same way and, when line of sight reports more than 0, set
        /// LastSuspicionLocation and become the DetectableOfInterest.
        /// </summary>
        private bool HandleVisuals() {
            bool newSuspicion = false;
            foreach ( Detectable detectable in this.visuals.GetDetected() ) {
                // Disabled detectables are skipped, so they neither raise the levels nor count as
                // new input.
                if ( !detectable.enabled ) {
                    continue;
                }
                bool isHostile = this.EntityIsHostile(detectable.Entity);

                // Get detection value (0-1) 
                float detectionValue = this.visuals.GetDetectionValue(detectable);

                float suspicionValue = (detectionValue * Time.deltaTime) / SUSPICION_TIME;
                float alertnessValue = (detectionValue * Time.deltaTime) / ALERTNESS_TIME;
                // Any positive value counts as new input, which blocks this frame's decay.
                newSuspicion |= suspicionValue > 0f;

                if ( this.Suspicion < detectionValue ) {
                    this.Suspicion = detectionValue;
                }
                this.Suspicion += suspicionValue;

                // Add to future aggression
                if ( isHostile ) {
                    if ( this.Alertness < detectionValue ) {
                        this.Alertness = detectionValue;
                    }
                    this.Alertness += alertnessValue;

                    // If we see the player fully, we can set the last known location so that we will immediately try to attack
                    // Even if the player is behind something
                    if ( alertnessValue > 0 && this.lineOfSightDetection.GetValue(detectable, this.visuals.EyePosition) > 0) {
                        this.LastSuspicionLocation = detectable.Entity.transform.position;
                        this.NoticeDetectable(detectable);
                    }
                }
            }
            return newSuspicion;
        }

        /// <summary>
        /// Each heard sound adds its stored value straight to suspicion, with no deltaTime scaling.
        /// Sounds with no responsible entity count, as do sounds from hostile entities; sounds from
        /// known non-hostile entities are ignored.
        /// </summary>
        private bool HandleHearing() {
            bool newSuspicion = false;
            foreach ( KeyValuePair<AudioAssetStartedEvent, float> pair in this.hearing.HeardAudio ) {
                AudioAssetStartedEvent audioEvent = pair.Key;
                if ( audioEvent.ResponsibleEntity != null && !this.EntityIsHostile(audioEvent.ResponsibleEntity) ) {
                    continue;
                }
                float oldHearingValue = pair.Value;
                this.Suspicion += oldHearingValue;
                // If the suspected entity is the source of this audio and the audioasset instantly attacks, notice them
                if (  audioEvent.ResponsibleEntity != null && audioEvent.AudioAsset.instantAttack ) {
                    Detectable detectable = audioEvent.ResponsibleEntity.GetComponent<Detectable>();
                    if ( detectable != null ) {
                        this.NoticeDetectable(detectable, true);
                    }
                }

                if ( oldHearingValue > 0 ) {
                    newSuspicion = true;
                    // While a location is already being checked, new sounds do not move the spot
                    // being checked.
                    if ( !this.CheckingLocation ) {
                        this.LastSuspicionLocation = audioEvent.SourcePosition;
                    }
                }
            }

            return newSuspicion;
        }

        /// <summary>
        /// Linear decay at 1/20 per second when passive and 1/120 when aggressive. Example: passive
        /// suspicion of 0.3 takes 4 seconds to fall below 0.1, while aggressive alertness of 0.9
        /// takes about 102 seconds to fall below 0.05.
        /// </summary>
        private void HandleCooldown() {
            float cooldownTime = this.Aggressive ? DECAY_TIME_AGGRESSIVE : DECAY_TIME_PASSIVE;
            this.Suspicion -= (1 / cooldownTime * Time.deltaTime);
            this.Alertness -= (1 / cooldownTime * Time.deltaTime);
        }

        /// <summary>
        /// Alertness drives aggression and suspicion drives the other two flags; falling below the
        /// aggression floor also clears the target and both levels. The animator shows Suspicious
        /// only while the AI is not aggressive.
        /// </summary>
        private void HandleState() {
            if ( this.Alertness >= AGGRESSION_UPPER_THRESHOLD && !this.Aggressive ) {
                this.TurnAggressive();
            }
            else if ( this.Alertness < AGGRESSION_LOWER_THRESHOLD && this.Aggressive ) {
                this.LoseDetectableAndTurnPassive();
            }

            if ( this.Suspicion >= SUSPICION_SUSPICIOUS_THRESHOLD && !this.Suspicious ) {
                this.Suspicious = true;
            }
            else if ( this.Suspicion < SUSPICION_LOST_INTEREST_THRESHOLD && this.Suspicious ) {
                this.Suspicious = false;
            }

            if ( this.Suspicion >= SUSPICION_CHECK_LOCATION_THRESHOLD && !this.CheckingLocation ) {
                this.CheckingLocation = true;
            }
            else if ( this.Suspicion < SUSPICION_LOST_INTEREST_THRESHOLD && this.CheckingLocation ) {
                this.CheckingLocation = false;
            }

            this.animator.SetBool("Suspicious", this.Suspicious && !this.Aggressive);
        }

        /// <summary>
        /// The global event carries the aggression state from before this call. With
        /// instantAggression, both levels jump to 1 and the AI turns aggressive at once, staying so
        /// until alertness decays under 0.05 or a death resets it.
        /// </summary>
        public void NoticeDetectable(Detectable detectable, bool instantAggression = false) {
            GlobalEvents.Invoke<AINoticedDetectableEvent>(new AINoticedDetectableEvent(this.owner, detectable, this.Aggressive));
            this.DetectableOfInterest = detectable;
            if ( instantAggression ) {
                this.Alertness = 1;
                this.Suspicion = 1;
                this.TurnAggressive();
            }
        }

        private void LoseDetectableAndTurnPassive() {
            this.DetectableOfInterest = null;
            this.Alertness = 0;
            this.Suspicion = 0;
            this.Aggressive = false;
        }

        private void TurnAggressive() {
            this.Aggressive = true;
        }

        /// <summary>
        /// Returns true only when this AI is alive, the informant is within 30 units and the target
        /// has a Detectable in its children; the target is then noticed with instant aggression.
        /// </summary>
        private bool TryInformOfTarget(Entity informant, Entity target) {
            if ( this.dead ) {
                return false;
            }

            bool canBeInformed = (informant.transform.position - this.owner.transform.position).sqrMagnitude <= CROSS_AI_INFORM_DISTANCE * CROSS_AI_INFORM_DISTANCE;
            if ( !canBeInformed ) {
                return false;
            }

            // A null target and a target without a Detectable both end in the warning and false.
            Detectable targetDetectable = target == null ? null : target.GetComponentInChildren<Detectable>();
            if ( targetDetectable != null ) {
                this.NoticeDetectable(targetDetectable, instantAggression: true);
                return true;
            }
            else {
                Debug.LogWarning("[SuspicionController] OnAIAggressiveEvent.Target has no Detectable. Should not happen.");
            }
            return false;
        }

        /// <summary>
        /// True if the entity carries any of the hostile tags; the first match ends the search.
        /// </summary>
        private bool EntityIsHostile(Entity entity) {
            if ( this.hostileTags.Length == 0 ) {
                return false;
            }

            foreach ( string tag in this.hostileTags ) {
                if ( entity.HasTag(tag) ) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The same test against friendlyTags.
        /// </summary>
        private bool EntityIsFriendly(Entity entity) {
            if ( this.friendlyTags.Length == 0 ) {
                return false;
            }
            foreach ( string tag in this.friendlyTags ) {
                if ( entity.HasTag(tag) ) {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Events
        private void OnAIAggressiveEvent(AIAggressiveEvent e) {
            this.TryInformOfTarget(e.Aggressor, e.Target);
        }

        private void OnAIStartUseWeapon(AIStartUseWeapon e) {
            this.TryInformOfTarget(e.Aggressor, e.Target);
        }

        /// <summary>
        /// Any offender with a Detectable in its children triggers instant aggression, whether or
        /// not its tags are hostile; damage with no offender is ignored.
        /// </summary>
        private void OnEntityDamagedEvent(EntityDamagedEvent e) {
            if ( this.dead ) {
                return;
            }
            if ( e.Info.Offender == null ) {
                return;
            }
            Detectable detectable = e.Info.Offender.GetComponentInChildren<Detectable>();
            if ( detectable ) {
                this.NoticeDetectable(detectable, true);
            }
        }

        /// <summary>
        /// Both checks can apply. On the owner's own death, the handlers are removed and dead is
        /// set, so Update, damage and inform requests stop acting.
        /// </summary>
        private void OnEntityDiedEvent(EntityDiedEvent e) {
            if ( e.Info.Victim == this.EntityOfInterest ) {
                this.LoseDetectableAndTurnPassive();
            }

            if ( e.Info.Victim == this.owner ) {
                this.LoseDetectableAndTurnPassive();
                this.Unsubscribe();
                this.dead = true;
            }
        }

        /// <summary>
        /// When this owner is the offender, it locks onto the victim with instant aggression and
        /// disables decay for good through ignoreCooldown.
        /// </summary>
        private void OnLastManStandingSpawnedEvent(LastManStandingSpawnedEvent e) {
            if ( e.Offender == this.owner ) {
                Detectable detectable = e.Victim.GetComponentInChildren<Detectable>();
                ignoreCooldown = true;
                this.NoticeDetectable(detectable, true);
            }
        }

        /// <summary>
        /// Only this owner's arrival counts. Alertness and aggression are left as they are.
        /// </summary>
        private void OnArrivedAtCheckLocationEvent(AIArrivedAtCheckLocationEvent e) {
            if ( e.Entity != this.owner ) {
                return;
            }
            // clear the suspicion
            this.Suspicion = 0f;
            this.CheckingLocation = false;
        }

        /// <summary>
        /// Mirrors the subscriptions made in OnEnable. It also runs on death, so OnDisable may call
        /// it a second time.
        /// </summary>
        private void Unsubscribe() {
            GlobalEvents.Unsubscribe<AIAggressiveEvent>(OnAIAggressiveEvent);
            GlobalEvents.Unsubscribe<AIStartUseWeapon>(OnAIStartUseWeapon);
            GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
            GlobalEvents.Unsubscribe<LastManStandingSpawnedEvent>(OnLastManStandingSpawnedEvent);
            GlobalEvents.Unsubscribe<AIArrivedAtCheckLocationEvent>(OnArrivedAtCheckLocationEvent);
            this.owner.Events.Unsubscribe<EntityDamagedEvent>(OnEntityDamagedEvent);
        }
        #endregion
    }
}
