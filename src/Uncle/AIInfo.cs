/*
 * Keeps a scene-wide picture of enemy AI. Each Update scans Entity.AllEntities for entities tagged
 * "Enemy" and caches their SuspicionController, while disable and death events drop entries. Start
 * and stop inspecting events maintain a separate list of inspecting entities. After the scan,
 * Update compares current aggression with the previous frame's and raises AIAllPassiveEvent once
 * when the last aggressive enemy stops being aggressive.
 */
using Sticky.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Uncle {
    /// <summary>
    /// Have a rough overall state on current aggressed AI in the game world.
    /// </summary>
    public class AIInfo : MonoBehaviour {
        /// <summary>
        /// Keyed by entity so each enemy is added once; the scan skips keys that are already
        /// present.
        /// </summary>
        private Dictionary<Entity, SuspicionController> suspicionControllers;
        /// <summary>
        /// Aggression seen on the previous Update, used only to detect the aggressive-to-passive
        /// transition.
        /// </summary>
        private bool aiAggressive;
        private List<Entity> aiInspecting;

        public bool IsAggressiveEnemyInScene {
            get {
                // Returns true at the first aggressive controller; returns false when the
                // dictionary is empty.
                foreach(var item in suspicionControllers) {
                    if(item.Value.Aggressive) {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsInspectingAIInScene {
            get {
                return aiInspecting.Count > 0;
            }
        }

        public bool HasActiveAIInScene {
            get {
                return suspicionControllers.Count > 0;
            }
        }

        protected void Awake() {
            suspicionControllers = new Dictionary<Entity, SuspicionController>();

            aiAggressive = false;
            aiInspecting = new List<Entity>();

            GlobalEvents.Subscribe<EntityDisabledEvent>(OnEntityDisabledEvent);
            GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent);
            GlobalEvents.Subscribe<AIStartInspectingEvent>(OnAIStartInspectingEvent);
            GlobalEvents.Subscribe<AIStopInspectingEvent>(OnAIStopInspectingEvent);
        }

        protected void OnDestroy() {
            GlobalEvents.Unsubscribe<EntityDisabledEvent>(OnEntityDisabledEvent);
            GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
            GlobalEvents.Unsubscribe<AIStartInspectingEvent>(OnAIStartInspectingEvent);
            GlobalEvents.Unsubscribe<AIStopInspectingEvent>(OnAIStopInspectingEvent);
        }

        protected void Update() {
            TryFindNewEnemies();

            // No event is raised on becoming aggressive; only the drop back to passive invokes
            // AIAllPassiveEvent, and only once until aggression returns.
            if(IsAggressiveEnemyInScene && !aiAggressive) {
                aiAggressive = true;
            }
            else if(!IsAggressiveEnemyInScene && aiAggressive) {
                aiAggressive = false;
                GlobalEvents.Invoke(new AIAllPassiveEvent());
            }
        }

        private void TryFindNewEnemies() {
            foreach(var entity in Entity.AllEntities) {
                if(entity.HasTag("Enemy") && !suspicionControllers.ContainsKey(entity)) {
                    var suspicionController = entity.GetComponentInChildren<SuspicionController>();
                    if(suspicionController == null) {
                        // Entities without a controller are never added, so this warning repeats
                        // on each scan while such an enemy exists.
                        Debug.LogWarning("[AIInfo] Did not find SuspicionController on Enemy.");
                        continue;
                    }

                    suspicionControllers.Add(entity, suspicionController);
                }
            }
        }

        /// <summary>
        /// A disabled entity that still appears in Entity.AllEntities with the tag is added again
        /// by the next scan.
        /// </summary>
        private void OnEntityDisabledEvent(EntityDisabledEvent e) {
            if(suspicionControllers.ContainsKey(e.Entity)) {
                suspicionControllers.Remove(e.Entity);
            }
        }

        private void OnEntityDiedEvent(EntityDiedEvent e) {
            // A dead entity is removed from both collections; the helpers do nothing for entities
            // that were never tracked.
            TryRemoveInspectingAI(e.Info.Victim);
            TryRemoveSuspicionController(e.Info.Victim);
        }

        private void OnAIStartInspectingEvent(AIStartInspectingEvent e) {
            // Guards against duplicates so that one stop event fully clears an entity.
            if(!aiInspecting.Contains(e.Entity)) {
                aiInspecting.Add(e.Entity);
            }
        }

        private void OnAIStopInspectingEvent(AIStopInspectingEvent e) {
            TryRemoveInspectingAI(e.Entity);
        }

        private bool TryRemoveInspectingAI(Entity entity) {
            if(aiInspecting.Contains(entity)) {
                aiInspecting.Remove(entity);
                return true;
            }

            return false;
        }

        private bool TryRemoveSuspicionController(Entity entity) {
            if(suspicionControllers.ContainsKey(entity)) {
                suspicionControllers.Remove(entity);
                return true;
            }

            return false;
        }
    }
}
