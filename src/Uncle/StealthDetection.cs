/*
 * Visual modifier that lowers a player's visibility while the player is in stealth. Non-players
 * and players out of stealth score 1. Otherwise the distance, as a fraction of viewing range, is
 * read from a minimum and a maximum curve, and the player's stealth upgrade level picks a point
 * between the two values.
 */
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {
    public class StealthDetection : MonoBehaviour, IVisualModifier {
        private const string CHARACTERISTICS_VIEWING_RANGE = "viewingRange";

        [SerializeField] private AnimationCurve minStealthCurve;
        [SerializeField] private AnimationCurve maxStealthCurve;
        [Range(0f, 1f)]
        [SerializeField] private float output;

        private Entity entity;
        private AI.Characteristics characteristics;
        private Detectable cachedDetectable;
        private EntityCombatController cachedCombatController;
        private float viewingRange;

        protected void Awake() {
            entity = GetComponentInParent<Entity>();
            characteristics = entity.GetComponentInChildren<AI.Characteristics>();
            viewingRange = characteristics.GetFloat(CHARACTERISTICS_VIEWING_RANGE);
        }

        public float GetValue(Detectable detectable, Transform eyePosition) {
            if(!EntityUtils.IsPlayer(detectable.Entity)) {
                return 1f;
            }

            // Caches the combat controller from the target entity's own object and refreshes it
            // only when the target changes.
            if(detectable != cachedDetectable) {
                cachedDetectable = detectable;
                cachedCombatController = detectable.Entity.GetComponent<EntityCombatController>();
            }

            if(!cachedCombatController.InStealth) {
                return 1f;
            }

            // Uses plain distance, not squared distance: with range 20 and distance 10, the curves
            // are read at 0.5.
            var distance = Vector3.Distance(detectable.transform.position, eyePosition.position);
            var inPercentViewRange = distance / viewingRange;
            var stealthMin = minStealthCurve.Evaluate(inPercentViewRange);
            var stealthMax = maxStealthCurve.Evaluate(inPercentViewRange);

            var upgradeInterface = ServiceLocator.Instance.Get<PlayerDataService>().SelectedCharacterData.UpgradeInterface;
            // With StealthLevel 2 and a maximum of 4 this is 0.5, which gives the midpoint of the
            // two curve values; Lerp clamps levels outside 0 to 1.
            var percentLevel = (float)upgradeInterface.StealthLevel / upgradeInterface.GetMaxLevel(upgradeInterface.GetSpecialSkill());

            var resultingStealth = Mathf.Lerp(stealthMin, stealthMax, percentLevel);

            output = resultingStealth;

            return resultingStealth;
        }
    }
}
