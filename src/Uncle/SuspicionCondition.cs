/*
 * Valid when the suspicion controller is in the configured state. The controller is looked up on
 * first read and then cached.
 */
using UnityEngine;
using Nodes = Sticky.Utils.Nodes;

namespace Uncle
{
    [Nodes.Classification("AI")]
    public class SuspicionCondition : AI.Condition
    {
        /// <summary>
        /// The configured state each evaluation is matched against.
        /// </summary>
        private enum SuspicionState
        {
            NoInterest,
            Suspicious,
            WantToCheckLocation,
        }

        [SerializeField]
        private SuspicionState state;

        private SuspicionController _suspicionController;

        private SuspicionController SuspicionController
        {
            get
            {
                return this._suspicionController ?? (this._suspicionController = this.entity.GetComponentInChildren<SuspicionController>());
            }
        }

        protected override bool IsValid
        {
            get
            {
                switch(this.state)
                {
                    case SuspicionState.NoInterest:
                        // No interest means the controller is neither suspicious nor checking a
                        // location.
                        return !this.SuspicionController.Suspicious && !this.SuspicionController.CheckingLocation;
                    case SuspicionState.Suspicious: return this.SuspicionController.Suspicious;
                    case SuspicionState.WantToCheckLocation: return this.SuspicionController.CheckingLocation;
                }

                // Reached only for a value outside the three states.
                return false;
            }
        }

        public override string DisplayName()
        {
            // The label shows != when negated and == otherwise.
            return "Suspicion state " + (negate ? "!= " : "== ") + this.state;
        }
    }
}
