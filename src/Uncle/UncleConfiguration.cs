/*
 * Game tuning values served by ConfigurationService. They are float multipliers, one whole-number
 * beacon count and a set of code strings. Every value sits in a private serialized field.
 * ConfigurationService copies all of these fields by reflection when a newer configuration of this
 * type arrives, so a newer object replaces every field, not just the ones it changes.
 */
using System;
using Sticky.Utils;
using UnityEngine;

namespace Uncle {

    [Serializable]
    public class UncleConfiguration : IConfiguration {

        /// <summary>
        /// Multipliers start at 1, which leaves the value they scale unchanged until a loaded
        /// configuration sets another.
        /// </summary>
        [SerializeField]
        private float challengeFactorMultiplier = 1f;
        /// <summary>
        /// Setters change the cached instance directly; a later UpdateConfiguration for this type
        /// overwrites such changes with the loaded values.
        /// </summary>
        public float ChallengeFactorMultiplier {
            get { return challengeFactorMultiplier; }
            set { challengeFactorMultiplier = value; }
        }

        /// <summary>
        /// A whole-number count starting at 1, unlike the float multipliers around it.
        /// </summary>
        [SerializeField]
        private int simultaneousMissionBeaconsAmount = 1;
        public int SimultaneousMissionBeaconAmount {
            get { return simultaneousMissionBeaconsAmount; }
            set { simultaneousMissionBeaconsAmount = value; }
        }

        [SerializeField]
        private float playerHealthMultiplier = 1f;
        public float PlayerHealthMultiplier {
            get { return playerHealthMultiplier; }
            set { playerHealthMultiplier = value; }
        }

        [SerializeField]
        private float ammoPickupAmountMultiplier = 1f;
        public float AmmoPickupAmountMultiplier {
            get { return ammoPickupAmountMultiplier; }
            set { ammoPickupAmountMultiplier = value; }
        }

        [SerializeField]
        private float missionFinishedBaseScoreMultiplier = 1f;
        public float MissionFinishedBaseScoreMultiplier {
            get { return missionFinishedBaseScoreMultiplier; }
            set { missionFinishedBaseScoreMultiplier = value; }
        }

        [SerializeField]
        private float killScoreMultiplier = 1f;
        public float KillScoreMultiplier {
            get { return killScoreMultiplier; }
            set { killScoreMultiplier = value; }
        }

        [SerializeField]
        private float baseTimeBonusScoreMultiplier = 1f;
        public float BaseTimeBonusScoreMultiplier {
            get { return baseTimeBonusScoreMultiplier; }
            set { baseTimeBonusScoreMultiplier = value; }
        }

        /// <summary>
        /// The code strings each start empty and have getters only, so outside this class they
        /// change only through deserialization or the reflection copy in ConfigurationService.
        /// </summary>
        [SerializeField]
        private string blackSuitsCode = string.Empty;
        public string BlackSuitsCode {
            get { return blackSuitsCode; }
        }

        [SerializeField]
        private string harborCode = string.Empty;
        public string HarborCode {
            get { return harborCode; }
        }

        [SerializeField]
        private string illyaSpySuitCode = string.Empty;
        public string IllyaSpySuitCode {
            get { return illyaSpySuitCode; }
        }

        [SerializeField]
        private string infiniteAmmoCode = string.Empty;
        public string InfiniteAmmoCode {
            get { return infiniteAmmoCode; }
        }

        [SerializeField]
        private string invincibilityCode = string.Empty;
        public string InvincibilityCode {
            get { return invincibilityCode; }
        }

        [SerializeField]
        private string laserCutterCode = string.Empty;
        public string LaserCutterCode {
            get { return laserCutterCode; }
        }

        [SerializeField]
        private string rockCrawlerCode = string.Empty;
        public string RockCrawlerCode {
            get { return rockCrawlerCode; }
        }

        [SerializeField]
        private string soloSpySuitCode = string.Empty;
        public string SoloSpySuitCode {
            get { return soloSpySuitCode; }
        }

        [SerializeField]
        private string specialMachineGunCode = string.Empty;
        public string SpecialMachineGunCode {
            get { return specialMachineGunCode; }
        }

        [SerializeField]
        private string sportsCarCode = string.Empty;
        public string SportsCarCode {
            get { return sportsCarCode; }
        }
    }
}
