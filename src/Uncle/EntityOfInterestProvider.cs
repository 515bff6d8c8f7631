/*
 * Supplies as its target entity the suspicion controller's entity of interest, read again on every
 * access to Target.
 */
using UnityEngine;
using AI;

namespace Uncle
{
	public class EntityOfInterestProvider : EntityTargetProvider
	{
		private Sticky.Utils.Entity owner;
		private SuspicionController suspicionController;

		public override Vector3? Target
		{
			get
			{
				// The owner and its controller are looked up on the first read and then reused.
				if (owner == null)
				{
					owner = GetComponentInParent<Sticky.Utils.Entity>();
					suspicionController = owner.GetComponentInChildren<SuspicionController>();
				}

				TargetEntity = suspicionController.EntityOfInterest;

				return base.Target;
			}
		}
	}
}
