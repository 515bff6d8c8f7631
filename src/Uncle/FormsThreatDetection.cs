/*
 * Visual modifier that scores a target as a threat, either 1 or 0: the result is 1 when the target
 * has an equipped weapon with a nonzero Id or stands inside a restricted area.
 */
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {
    public class FormsThreatDetection : MonoBehaviour, IVisualModifier {

        [Range(0f, 1f)]
        [SerializeField] private float output;

        private Detectable lastDetectable;
        private EntityCombatController lastCombatController;

        public float GetValue(Detectable detectable, Transform eyePosition) {
            // The combat controller lookup is cached and redone only when a different detectable
            // is passed.
            if(lastDetectable == null || detectable != lastDetectable) {
                lastDetectable = detectable;
                lastCombatController = detectable.Entity.GetComponentInChildren<EntityCombatController>();
            }

            // Without a combat controller the result is 0, even inside a restricted area.
            if(lastCombatController == null) {
                return 0f;
            }

            var hasWeapon = lastCombatController.EquipedWeapon != null && lastCombatController.EquipedWeapon.Id != 0;
            var inRestrictedArea = ServiceLocator.Instance.Get<GameplayAreaService<RestrictedArea>>().GetArea(detectable.Entity.transform.position) != null;
            var result = hasWeapon || inRestrictedArea ? 1f : 0f;

            output = result;

            return result;
        }
    }
}
