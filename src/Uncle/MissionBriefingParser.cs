/*
 * Turns mission briefing data and the current game state into display strings and counts for a
 * mission briefing. Each static method produces one field on its own, reading keyed values from
 * MissionBriefingData and fetching PlayerDataService, GameplayAreaService and
 * RecommendedWeaponService through ServiceLocator. A missing data key usually yields an empty
 * unlocalized string or zero. An unrecognised character, an unrecognised mission type or a
 * position outside every district throws instead. ParseRecommendedWeapon is the one method that
 * also writes shared state, pushing its chosen ammo type back into RecommendedWeaponService.
 */
using System;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class MissionBriefingParser
    {
        public static SerializedString ParseDescription( MissionBriefingData data )
        {
            string targetType;
            // Without a targetType entry no description asset can be looked up, so an empty
            // unlocalized string stands in.
            if ( data.GetString( "targetType", out targetType ) )
            {
                return MissionBriefingAssetDescription.GetDescription( data.MissionType, targetType );
            }
            return SerializedString.CreateUnlocalized( string.Empty );
        }


        public static SerializedString ParseDescriptionIntro()
        {
            var character = ServiceLocator.Instance.Get<PlayerDataService>().Instance.SelectedCharacter;
            // Only Solo and Kuryakin have intro text; any other selected character falls through
            // to the exception.
            switch ( character )
            {
                case CharacterID.Solo:
                    return SerializedString.CreateLocalized( "Tutorial", "tutorial_briefing_solo" );
                case CharacterID.Kuryakin:
                    return SerializedString.CreateLocalized( "Tutorial", "tutorial_briefing_kuryakin" );
            }
            throw new ArgumentException( "Invalid Character ID" );
        }


        public static SerializedString ParseGoal( MissionType missionType )
        {
            switch ( missionType )
            {
                case MissionType.Elimination:
                    return SerializedString.CreateLocalized( "Missions", "briefing_goal_eliminate_a" );
                case MissionType.Delivery:
                    return SerializedString.CreateLocalized( "Missions", "briefing_goal_intel_a" );
                case MissionType.Prevention:
                    return SerializedString.CreateLocalized( "Missions", "briefing_goal_eliminate_b" );
                // For this mode the goal names the opposing character, so Solo gets the
                // defeat-Kuryakin key and Kuryakin gets the defeat-Solo key.
                case MissionType.LastManStanding:
                    {
                        var character = ServiceLocator.Instance.Get<PlayerDataService>().Instance.SelectedCharacter;
                        switch ( character )
                        {
                            case CharacterID.Solo:
                                return SerializedString.CreateLocalized( "Missions", "briefing_goal_defeatkuryakin_a" );
                            case CharacterID.Kuryakin:
                                return SerializedString.CreateLocalized( "Missions", "briefing_goal_defeatsolo_a" );
                        }
                        throw new ArgumentException( "Invalid character ID" );
                    }
            }
            // Reached for any mission type not listed above, including ones that exist in the enum
            // but have no goal text.
            throw new ArgumentException( "Invalid mission ID" );
        }


        /// <summary>
        /// Joins the two values with a comma when guards is present, so targets "2 agents" and
        /// guards "5 guards" give "2 agents, 5 guards"; a null guards gives the targets text alone.
        /// </summary>
        public static StringItem ParseIntel( StringItem targets, StringItem guards )
        {
            if ( guards == null )
            {
                return SerializedString.CreateUnlocalized( targets.Value );
            }

            return SerializedString.CreateUnlocalized( targets.Value + ", " + guards.Value );
        }


        public static StringItem ParseIntelIntro()
        {
            return SerializedString.CreateLocalized( "Tutorial", "tutorial_briefing_intel" );
        }


        public static StringItem ParseStartLocation( MissionBriefingData data )
        {
            return ParseDistrictName( data, "startLocation" );
        }


        public static StringItem ParseDestinationLocation( MissionBriefingData data )
        {
            return ParseDistrictName( data, "endLocation" );
        }


        /// <summary>
        /// Maps a stored world position to the display name of the district containing it. A
        /// missing key yields an empty string, but a position that lies in no district throws.
        /// </summary>
        private static StringItem ParseDistrictName( MissionBriefingData data, string key )
        {
            Vector3 position;
            if ( !data.GetVector3( key, out position ) )
            {
                return SerializedString.CreateUnlocalized( string.Empty );
            }

            var areaService = ServiceLocator.Instance.Get< GameplayAreaService<District> >();
            var area = areaService.GetArea( position );
            if ( area == null )
            {
                throw new Exception( "[MissionBriefingParser] Unable to find a valid district for location: " + position );
            }

            return area.DisplayName;
        }


        public static StringItem ParseName( MissionType missionType )
        {
            return SerializedString.CreateLocalized( "Game", "briefing_title", StringItem.Effect.ForcedUpper );
        }


        public static SerializedString ParseReccomendedCourseOfAction( MissionBriefingData data )
        {
            return SerializedString.CreateLocalized( "Missions", "briefing_label_stealth" );
        }


        public static StringItem ParseRecommendedWeapon( MissionBriefingData data )
        {
            var recommendedWeaponService = ServiceLocator.Instance.Get< RecommendedWeaponService >();
            // Starts from the ammo type already held by the service, so the previous
            // recommendation stands when the data has no override.
            var ammoType = recommendedWeaponService.RecommendedAmmoType.Value;

            int overrideValue;
            if ( data.GetInt( "recommendedWeapon", out overrideValue ) )
            {
                // The stored integer is cast straight to AmmoType and saved to the service, so
                // later readers of the service see the override too.
                ammoType = ( AmmoType )overrideValue;
                recommendedWeaponService.Set( ammoType );
            }

            switch ( ammoType )
            {
                case AmmoType.None:
                    return SerializedString.CreateLocalized( "Game", "weapon_fists" );
                case AmmoType.PistolAmmo:
                    return SerializedString.CreateLocalized( "Game", "weapon_pistol" );
                case AmmoType.MachineGunAmmo:
                    return SerializedString.CreateLocalized( "Game", "weapon_machinegun" );
                case AmmoType.SniperAmmo:
                    return SerializedString.CreateLocalized( "Game", "weapon_sniper" );
                case AmmoType.Explosives:
                    return SerializedString.CreateLocalized( "Game", "weapon_explosives" );
                // Any value outside the five listed types, such as an override integer that
                // matches no handled member, is replaced by PistolAmmo in the service and shown as
                // the pistol.
                default:
                    recommendedWeaponService.Set( AmmoType.PistolAmmo );
                    return SerializedString.CreateLocalized( "Game", "weapon_pistol" );
            }

        }

        /// <summary>
        /// Returns the targetCount entry, or 0 when the data has no such entry.
        /// </summary>
        public static int ParseTargetCount( MissionBriefingData data )
        {
            int count;
            if ( data.GetInt( "targetCount", out count ) )
            {
                return count;
            }

            return 0;
        }


        /// <summary>
        /// Returns the guardCount entry, or 0 when the data has no such entry.
        /// </summary>
        public static int ParseGuardCount( MissionBriefingData data )
        {
            int count;
            if ( data.GetInt( "guardCount", out count ) )
            {
                return count;
            }

            return 0;
        }
    }
}
