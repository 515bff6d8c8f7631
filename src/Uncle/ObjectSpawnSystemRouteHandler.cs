/*
 * Forwards route creation and destruction events to the spawn system and registers each new route
 * with a box that covers all of its nodes plus a margin. Because the subscription only lasts from
 * OnEnable to OnDisable, routes announced while the handler is disabled are never added or
 * removed.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class ObjectSpawnSystemRouteHandler : MonoBehaviour
	{
		[SerializeField]
		private ObjectSpawnSystem spawnSystem;

		protected void OnEnable()
		{
			GlobalEvents.Subscribe<RouteSpawnedEvent>(OnRouteEvent);
		}

		protected void OnDisable()
		{
			GlobalEvents.Unsubscribe<RouteSpawnedEvent>(OnRouteEvent);
		}

		private void OnRouteEvent(RouteSpawnedEvent evt)
		{
			if (evt.Destroyed)
			{
				foreach (Route route in evt.Routes)
				{
					spawnSystem.RemoveRoute(route);
				}
			}
			else
			{
				foreach (Route route in evt.Routes)
				{
					spawnSystem.AddRoute(route, CreateBounds(route));
				}
			}
		}

		private Bounds CreateBounds(Route route)
		{
			// The box starts as a zero-size box at the first node, so the world origin is not
			// pulled in unless a node lies there.
			Bounds bounds = new Bounds(route.GetFirst().position, Vector3.zero);
			foreach (Transform tran in route.Nodes)
			{
				bounds.Encapsulate(tran.position);
			}

			// The margin is the larger of the two radii and is applied to x and z only.
			// Bounds.Expand grows the size, so twice the radius widens each side by the radius.
			float margin = Mathf.Max(route.Configuration.SpawnRadius, route.Configuration.RemoveRadius);
			bounds.Expand(new Vector3(margin * 2, 0, margin * 2));

			return bounds;
		}
	}
}
