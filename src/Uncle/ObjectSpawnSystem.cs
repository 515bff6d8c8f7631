/*
 * Keeps objects spawned around routes that are registered with AddRoute. Each frame Update takes
 * the local player's position and refreshes every route. Refresh first drops objects that have
 * been destroyed or have gone beyond the remove radius. Then, if the player is inside the route's
 * bounds, it adds at most one new object that passes the node, distance, view and weight checks.
 */
using System.Collections.Generic;
using System.Linq;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Keeps the routes near the player populated. While the player is inside a route's bounds, objects of its
	/// configuration are spawned on its nodes, one a frame, up to the target count scaled by the density; objects
	/// further than the remove radius from the player are removed. A spawned AI is given the route to follow.
	/// </summary>
	public class ObjectSpawnSystem : MonoBehaviour
	{
		/// <summary>
		/// Holds each registered route with its bounds and the objects it has spawned. A route
		/// spawns nothing until it is added here.
		/// </summary>
		private readonly Dictionary<Route, RouteSpawns> routes = new Dictionary<Route, RouteSpawns>();

		public void AddRoute(Route route, Bounds bounds)
		{
			// Adding a route again replaces its entry with a fresh one that has an empty object
			// list.
			this.routes[route] = new RouteSpawns { bounds = bounds };
		}

		public void RemoveRoute(Route route)
		{
			RouteSpawns spawns;
			// Destroys only the objects that still exist; entries already destroyed are skipped.
			if (this.routes.TryGetValue(route, out spawns))
			{
				foreach (var obj in spawns.objects.Where(o => o != null))
				{
					Destroy(obj);
				}

				this.routes.Remove(route);
			}
		}

		protected void Update()
		{
			var player = EntityUtils.GetLocalPlayer();
			if (player == null)
			{
				return;
			}

			// Iterating a copy keeps the loop valid if AddRoute or RemoveRoute changes the
			// dictionary while it runs.
			foreach (var pair in this.routes.ToList())
			{
				this.Refresh(pair.Key, pair.Value, player.transform.position);
			}
		}

		private void Refresh(Route route, RouteSpawns spawns, Vector3 playerPosition)
		{
			var configuration = route.Configuration;
			// A copy again, because items are removed from the list during the loop.
			foreach (var obj in spawns.objects.ToList())
			{
				if (obj == null)
				{
					spawns.objects.Remove(obj);
				}
				else if (Vector3.Distance(obj.transform.position, playerPosition) > configuration.RemoveRadius)
				{
					Destroy(obj);
					spawns.objects.Remove(obj);
				}
			}

			var min = spawns.bounds.min;
			var max = spawns.bounds.max;
			// Only x and z are tested, so the player's height never takes them out of the bounds.
			if (playerPosition.x < min.x || playerPosition.x > max.x || playerPosition.z < min.z || playerPosition.z > max.z)
			{
				return;
			}

			// The cap is TargetCount × Density rounded; for example 10 × 0.44 = 4.4 gives a cap of
			// 4. A route with no nodes never spawns.
			if (spawns.objects.Count >= Mathf.RoundToInt(configuration.TargetCount * configuration.Density) || route.NodeCount == 0)
			{
				return;
			}

			var nodes = route.Nodes.ToList();
			// In sequential order the counter advances even when a later check cancels the spawn.
			// With 3 nodes and nextNode at 7, node 1 is tried and the counter becomes 8.
			var node = configuration.SpawnOrder == SpawnOrder.Sequential ? nodes[spawns.nextNode++ % nodes.Count] : nodes[Random.Range(0, nodes.Count)];
			// Unless the configuration allows spawning away from the player, a node beyond
			// SpawnRadius skips this frame's spawn.
			if (!configuration.AllowAwayFromPlayer && Vector3.Distance(node.position, playerPosition) > configuration.SpawnRadius)
			{
				return;
			}

			if (configuration.SpawnCondition == SpawnCondition.OutOfView && InView(node.position))
			{
				return;
			}

			var spawnable = PickSpawnable(configuration.Spawnable);
			if (spawnable == null)
			{
				return;
			}

			// A spawn happens only after every check above has passed, so at most one object is
			// added per route per frame.
			var spawned = ContextService.Instantiate(spawnable.Type.Load<GameObject>().Value, node.position, node.rotation) as GameObject;
			// Passing true also finds the component on inactive children. An AI found this way is
			// given the route under the key "Route".
			var characteristics = spawned.GetComponentInChildren<AI.Characteristics>(true);
			if (characteristics != null)
			{
				characteristics.AddObject("Route", route);
			}

			spawns.objects.Add(spawned);
		}

		/// <summary>
		/// Weighted pick. For weights 1 and 3 and a roll of 2: 2 − 1 = 1, which is not below zero,
		/// then 1 − 3 = −2, so the second is chosen. An empty array returns null.
		/// </summary>
		private static SpawnableObject PickSpawnable(SpawnableObject[] spawnable)
		{
			var roll = Random.Range(0, spawnable.Sum(s => s.Weight));
			foreach (var candidate in spawnable)
			{
				roll -= candidate.Weight;
				if (roll < 0)
				{
					return candidate;
				}
			}

			return null;
		}

		private static bool InView(Vector3 position)
		{
			var camera = Camera.main;
			// A point counts as in view when its angle from the camera's forward direction is
			// within fieldOfView degrees. With no main camera, nothing is in view, so OutOfView
			// spawning goes ahead.
			return camera != null && Vector3.Angle(camera.transform.forward, position - camera.transform.position) <= camera.fieldOfView;
		}

		private class RouteSpawns
		{
			public Bounds bounds;
			public readonly List<GameObject> objects = new List<GameObject>();
			/// <summary>
			/// Sequential position through the route's nodes; it is taken modulo the node count
			/// when used.
			/// </summary>
			public int nextNode;
		}
	}
}
