using System;
using UnityEngine;

namespace Sticky.Utils
{
    /// <summary>
    /// An amount between 0 and a capacity.
    /// </summary>
    [Serializable]
    public class IntValueContainer
    {
        [SerializeField]
        private int capacity;

        [SerializeField]
        private int amount;

        public IntValueContainer(int capacity, int startAmount)
        {
            this.capacity = capacity;
            this.amount = Mathf.Clamp(startAmount, 0, capacity);
        }

        public int Amount
        {
            get { return this.amount; }
        }

        public int Capacity
        {
            get { return this.capacity; }
        }

        public void SetAmount(int amount)
        {
            this.amount = Mathf.Clamp(amount, 0, this.capacity);
        }

        /// <summary>
        /// Returns how much fitted.
        /// </summary>
        public int Add(int amount)
        {
            int added = Mathf.Clamp(amount, 0, this.capacity - this.amount);
            this.amount += added;
            return added;
        }

        /// <summary>
        /// Returns how much there was to take.
        /// </summary>
        public int Withdraw(int amount)
        {
            int taken = Mathf.Clamp(amount, 0, this.amount);
            this.amount -= taken;
            return taken;
        }

        public virtual bool CanTransfer(int amount, IntValueContainer targetContainer)
        {
            return amount > 0 && this.amount >= amount && targetContainer.capacity - targetContainer.amount >= amount;
        }

        /// <summary>
        /// Moves up to amount from this container into the target; returns how much moved.
        /// </summary>
        public virtual int Transfer(int amount, IntValueContainer targetContainer)
        {
            int moved = Mathf.Min(amount, targetContainer.capacity - targetContainer.amount);
            return targetContainer.Add(this.Withdraw(moved));
        }
    }
}
