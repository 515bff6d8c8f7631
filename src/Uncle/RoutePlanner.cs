using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Walks its entity along a route: the node to head for moves on to the next one once the entity is near it.
	/// </summary>
	public class RoutePlanner : MonoBehaviour
	{
		[SerializeField]
		private float reachedDistance = 1f;

		private Route route;
		private Transform entity;

		public Transform Node { get; private set; }

		public void SetRoute(Route route, Transform node)
		{
			this.route = route;
			this.Node = node;
		}

		protected void Awake()
		{
			var owner = this.GetComponentInParent<Entity>();
			this.entity = owner != null ? owner.transform : this.transform;
		}

		protected void Update()
		{
			if (this.route == null || this.Node == null)
			{
				return;
			}

			if ((this.Node.position - this.entity.position).FlattenY().magnitude <= this.reachedDistance)
			{
				this.Node = this.route.GetNext(this.Node);
			}
		}
	}
}
