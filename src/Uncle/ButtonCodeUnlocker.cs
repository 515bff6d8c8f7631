/*
 * When the button is clicked, compares the input field's text against ten codes from the
 * UncleConfiguration and broadcasts global events about the entry. A match first raises
 * UnlockValidCodeEvent; every click then raises UnlockCodeEnteredEvent with the same text.
 * Listeners therefore learn whether the code is valid before they hear about the entry itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle
{
    public class ButtonCodeUnlocker : MonoBehaviour
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        private InputField inputField;

        UncleConfiguration config;

        protected void OnEnable()
        {
            button.onClick.AddListener(OnEvent);
            // The configuration is re-read on each enable, so OnEvent relies on OnEnable having
            // run.
            config = ServiceLocator.Instance.Get<ConfigurationService>().GetConfiguration<UncleConfiguration>();
        }

        protected void OnDisable()
        {
            button.onClick.RemoveListener(OnEvent);
        }

        protected virtual void OnEvent()
        {
            if (CheckAgaisntCode(config.BlackSuitsCode) || CheckAgaisntCode(config.HarborCode) || CheckAgaisntCode(config.IllyaSpySuitCode) ||
                CheckAgaisntCode(config.InfiniteAmmoCode) || CheckAgaisntCode(config.InvincibilityCode) || CheckAgaisntCode(config.LaserCutterCode) ||
                CheckAgaisntCode(config.RockCrawlerCode) || CheckAgaisntCode(config.SoloSpySuitCode) || CheckAgaisntCode(config.SpecialMachineGunCode) ||
                CheckAgaisntCode(config.SportsCarCode))
            {
                GlobalEvents.Invoke<UnlockValidCodeEvent>(new UnlockValidCodeEvent(inputField.text));
            }
            
            GlobalEvents.Invoke<UnlockCodeEnteredEvent>(new UnlockCodeEnteredEvent(inputField.text));
        }

        bool CheckAgaisntCode(string code)
        {
            // This is an exact, case-sensitive match: "abc" does not match "ABC", and surrounding
            // spaces count.
            if (inputField.text == code)
            {
                return true;
            }
            return false;
        }
    }
}
