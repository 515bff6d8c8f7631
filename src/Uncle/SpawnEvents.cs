/*
 * Events raised on the global bus for route spawning, collected objects and entities reaching
 * their place.
 */
using System.Collections.Generic;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class RouteSpawnedEvent : IGlobalEvent
	{
		public readonly IEnumerable<Route> Routes;
		/// <summary>
		/// True when the route is going away (Route raises it from OnDisable); false when it
		/// appears.
		/// </summary>
		public readonly bool Destroyed;

		public RouteSpawnedEvent(IEnumerable<Route> routes, bool destroyed)
		{
			this.Routes = routes;
			this.Destroyed = destroyed;
		}
	}

	public class ObjectCollectedEvent : IGlobalEvent
	{
		public readonly GameObject Object;

		public ObjectCollectedEvent(GameObject obj)
		{
			this.Object = obj;
		}
	}

	public class EntityInPlaceEvent : IGlobalEvent
	{
		public readonly Entity Entity;

		public EntityInPlaceEvent(Entity entity)
		{
			this.Entity = entity;
		}
	}
}
