/*
 * Returns the position of the route planner's current node. On the first read it loads the
 * entity's Route characteristic and starts the planner at the node after the one nearest the
 * entity.
 */
using UnityEngine;
using AI;

namespace Uncle
{
	public class RouteNodePositionProvider : EntityTargetProvider
	{
		private RoutePlanner planner;

		public override Vector3? Target
		{
			get
			{
				if(planner == null)
				{
					var e = GetComponentInParent<Sticky.Utils.Entity>();
					var characteristics = e.GetComponentInChildren<Characteristics>();
					var route = characteristics.GetObject<object>("Route") as Route;
					planner = e.GetComponentInChildren<RoutePlanner>();
					planner.SetRoute(route, route.GetNext(route.GetNearest(e.transform.position)));
				}
				return planner.Node.position;
			}
		}
	}
}
