using System.Collections.Generic;
using System.Linq;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// A path through the world: its nodes are its child transforms, in order, and the path loops from the last
	/// back to the first. A route with a spawn configuration announces itself to the spawning while it is enabled.
	/// </summary>
	public class Route : MonoBehaviour
	{
		[SerializeField]
		private SpawnableObjectsConfigurator configuration;

		public SpawnableObjectsConfigurator Configuration
		{
			get { return this.configuration; }
		}

		public IEnumerable<Transform> Nodes
		{
			get { return this.transform.Cast<Transform>(); }
		}

		public int NodeCount
		{
			get { return this.transform.childCount; }
		}

		public Transform GetFirst()
		{
			return this.transform.GetChild(0);
		}

		public Transform GetLast()
		{
			return this.transform.GetChild(this.transform.childCount - 1);
		}

		public Transform GetNext(Transform node)
		{
			return this.transform.GetChild((node.GetSiblingIndex() + 1) % this.transform.childCount);
		}

		public Transform GetNearest(Vector3 position)
		{
			return this.Nodes.OrderBy(n => (n.position - position).sqrMagnitude).First();
		}

		protected void OnEnable()
		{
			if (this.configuration != null)
			{
				GlobalEvents.Invoke(new RouteSpawnedEvent(new[] { this }, false));
			}
		}

		protected void OnDisable()
		{
			if (this.configuration != null)
			{
				GlobalEvents.Invoke(new RouteSpawnedEvent(new[] { this }, true));
			}
		}
	}
}
