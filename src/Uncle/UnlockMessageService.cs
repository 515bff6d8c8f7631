using System;
using Sticky.Utils;
using Sticky.Utils.Services;

namespace Uncle
{
    /// <summary>
    /// Carries the name of the item a code unlocked to the popup that shows it. It is also where a valid code
    /// becomes its unlock: the code's item is activated, kept for the character and UnlockCodeSuccessful raised.
    /// </summary>
    public class UnlockMessageService : IService
    {
        private string message = string.Empty;

        public UnlockMessageService()
        {
            GlobalEvents.Subscribe<UnlockValidCodeEvent>(this.OnValidCode);
        }

        public void SetUnlockMessage(string message)
        {
            this.message = message;
        }

        public string Message()
        {
            return this.message;
        }

        private void OnValidCode(UnlockValidCodeEvent evt)
        {
            var config = ServiceLocator.Instance.Get<ConfigurationService>().GetConfiguration<UncleConfiguration>();
            string[] codes =
            {
                config.BlackSuitsCode, config.HarborCode, config.IllyaSpySuitCode, config.InfiniteAmmoCode, config.InvincibilityCode,
                config.LaserCutterCode, config.RockCrawlerCode, config.SoloSpySuitCode, config.SpecialMachineGunCode, config.SportsCarCode
            };
            UnlockableItem[] items =
            {
                UnlockableItem.BlackSuits, UnlockableItem.Harbor, UnlockableItem.IllyaSpySuit, UnlockableItem.InfiniteAmmo, UnlockableItem.Invincibility,
                UnlockableItem.LaserCutter, UnlockableItem.RockCrawler, UnlockableItem.SoloSpySuit, UnlockableItem.SpecialMachineGun, UnlockableItem.SportsCar
            };

            int index = Array.IndexOf(codes, evt.Code);
            if (index < 0)
            {
                return;
            }

            ServiceLocator.Instance.Get<UnlockableService>().Activate(items[index]);
            ServiceLocator.Instance.Get<PlayerDataService>().SelectedCharacterData.GameUnlocks.Add(items[index]);
            GlobalEvents.Invoke(new UnlockCodeSuccessful(items[index]));
        }
    }
}
