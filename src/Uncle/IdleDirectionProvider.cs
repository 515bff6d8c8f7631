/*
 * Returns a target at the entity's current position offset by the forward vector stored on its
 * IdleInfo, so the entity faces its idle heading wherever it stands.
 */
using UnityEngine;
using AI;

namespace Uncle
{
	public class IdleDirectionProvider : TargetProvider
	{
		private Sticky.Utils.Entity entity;
		private IdleInfo idleInfo;

		protected void Awake()
		{
			entity = GetComponentInParent<Sticky.Utils.Entity>();
			idleInfo = entity.GetComponentInChildren<IdleInfo>();
		}

		public override Vector3? Target { get { return entity.transform.position + idleInfo.IdleBaseForward; } }
	}
}
