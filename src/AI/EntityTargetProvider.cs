/*
 * Targets an entity's current position. With no entity set, Target is null.
 */
using Sticky.Utils;
using UnityEngine;

namespace AI {
    public abstract class EntityTargetProvider : TargetProvider {
        public virtual Entity TargetEntity { get; set; }

        public override Vector3? Target {
            get {
                var target = this.TargetEntity;
                return target != null ? target.transform.position : (Vector3?)null;
            }
        }
    }
}
