/*
 * Returns the idle base position stored on the entity's IdleInfo, so the target stays fixed unless
 * that value is changed.
 */
using UnityEngine;

namespace Uncle
{
	public class IdlePositionProvider : AI.TargetProvider
	{
		private Sticky.Utils.Entity entity;
		private IdleInfo idleInfo;

		public override Vector3? Target { get { return idleInfo.IdleBasePosition; } }

		protected void Awake()
		{
			entity = GetComponentInParent<Sticky.Utils.Entity>();
			idleInfo = entity.GetComponentInChildren<IdleInfo>();
		}
	}
}
