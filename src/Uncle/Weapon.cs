/*
 * Base for weapons. Equipping and using are each gated by a set of condition delegates that must
 * all return true. Equip stores the wielder, activates the GameObject and raises equipedEvent, and
 * Unequip reverses that. StartUse and StopUse track InUse and announce themselves through
 * GlobalEvents.
 */
using UnityEngine;
using System.Collections.Generic;
using Sticky.Utils;

namespace Uncle {

   public abstract class Weapon : MonoBehaviour {

        [SerializeField]
        private int id;

        [SerializeField]
        private bool supportsCombatStance = true;

        [SerializeField]
        private bool supportsMelee = true;

        public int Id {
            get { return id; }
        }

        public bool SupportsCombatStance {
            get { return supportsCombatStance; }
        }

        public bool SupportsMelee {
            // Melee also needs combat stance, so supportsMelee true with supportsCombatStance
            // false gives false.
            get { return SupportsCombatStance && supportsMelee; }
        }

        public Entity Wielder { get; private set; }

        public bool Equiped {
            get { return Wielder != null; }
        }

        public bool InUse { get; protected set; }

        public delegate bool EquipContidion( Weapon weapon );

        public delegate void EquipHandler( Weapon weapon );

        public event EquipHandler equipedEvent;

        public event EquipHandler unequipedEvent;

        public delegate bool UseContidion( Weapon weapon );

        /// <summary>
        /// Each condition is stored once, and adding an equal delegate again returns false.
        /// Delegates compare by target and method, so a new delegate for the same instance method
        /// removes the earlier one.
        /// </summary>
        private HashSet<EquipContidion> equipConditions = new HashSet<EquipContidion>();

        private HashSet<UseContidion> useConditions = new HashSet<UseContidion>();

        /// <summary>
        /// An empty set allows equipping; the first false ends the check, and the order of the set
        /// is unspecified.
        /// </summary>
        public bool CanEquip() {
            foreach( EquipContidion condition in equipConditions ) {

                if( !condition( this ) ) {
                    return false;
                }
            }

            return true;
        }

        public bool Equip( Entity wielder ) {
            if( false == CanEquip() ) {
                return false;
            }

            // Wielder is set before activation, so components enabled by SetActive already see it;
            // Unequip deactivates while Wielder is still set, and it checks no conditions.
            Wielder = wielder;
            this.gameObject.SetActive( true );

            if( equipedEvent != null ) {
                equipedEvent( this );
            }

            return true;
        }

        public void Unequip() {
            this.gameObject.SetActive( false );
            Wielder = null;

            if( unequipedEvent != null ) {
                unequipedEvent( this );
            }
        }

        public bool AddEquipCondition( EquipContidion condition ) {
            return equipConditions.Add( condition );
        }

        public bool RemoveEquipCondition( EquipContidion condition ) {
            return equipConditions.Remove( condition );
        }


        public bool CanUse() {
            foreach( UseContidion condition in useConditions ) {
                if( !condition( this ) ) {
                    return false;
                }
            }

            return true;
        }

        public virtual bool StartUse() {
            // The check overwrites InUse, so a refused start also clears an earlier true; only an
            // allowed start raises StartUseWeaponEvent.
            InUse = CanUse();

            if( InUse ) {
                GlobalEvents.Invoke<StartUseWeaponEvent>( new StartUseWeaponEvent( this ) );
            }

            return InUse;
        }

        public virtual void StopUse() {
            InUse = false;

            // Raised every time, even when the weapon was not in use.
            GlobalEvents.Invoke<StopUseWeaponEvent>( new StopUseWeaponEvent( this ) );
        }

        public bool AddUseCondition( UseContidion condition ) {
            return useConditions.Add( condition );
        }

        public bool RemoveUseCondition( UseContidion condition ) {
            return useConditions.Remove( condition );
        }
    }
}
