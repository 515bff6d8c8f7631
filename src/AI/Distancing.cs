/*
 * Keeps a static table of squared distances between pairs of tracked components, with a separate
 * table for each component type T, and answers nearest and furthest queries from it. TrackDistance
 * adds a pair and starts a coroutine that recomputes every pair's squared distance from its two
 * transforms once per frame. Queries only read the table, so their results reflect the last
 * recompute, not the transforms' current positions. In the editor, pairs registered through
 * DebugTrackDistance are logged on each recompute.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AI
{
	
	public static class Distancing<T> where T: Component 
	{
	    private const int DISTANCES_PER_FRAME = 200;

	    /// <summary>
	    /// Keyed by pair. Each value holds both transforms and the last computed squared distance,
	    /// which the coroutine overwrites in place.
	    /// </summary>
	    private static Dictionary<DistancePair, DistanceResult> distanceTable =  new Dictionary<DistancePair, DistanceResult>();
	    private static List<DistancePair> track = new List<DistancePair>();
		/// <summary>
		/// Set to true once the coroutine begins and never cleared in this class, so the recompute
		/// loop has no exit of its own.
		/// </summary>
		private static bool running = false;


		private static IEnumerator CalculateDistances()
		{  
			running = true;
		    while (running)
            {
			    foreach (KeyValuePair<DistancePair, DistanceResult> kvp in distanceTable)
			    {
			        DistanceResult dr = kvp.Value;
			        
			        dr.sqrDistance = (dr.transA.position - dr.transB.position).sqrMagnitude;

                    // List.Contains is a linear search over the debug pairs, and it runs once for
                    // every table entry on every frame.
                    if (track.Contains(kvp.Key))
                    {
                        Debug.Log("track: " + dr.ToString());
                    }
			        
			    }
                yield return null;
            }	
		}

        public static void TrackDistance(T a, T b)
        {
            DistancePair dp = new DistancePair(a, b);
            if (!distanceTable.ContainsKey(dp))
            {
                distanceTable.Add(dp, new DistanceResult { transA = a.transform, transB = b.transform });
            }

            // Stops a second recompute loop from being started. The flag is set inside the
            // coroutine, not here.
            if (!running)
            {
                Sticky.Utils.CoroutineService.StartCoroutineStatic(CalculateDistances(), distanceTable);
            }
        }

        public static void DebugTrackDistance(T a, T b)
        {
            if (Application.isEditor)
            {
                DistancePair dp = new DistancePair(a, b);
                track.Add(dp);
            }
        }

		/// <summary>
		/// Returns the last computed squared distance, or infinity for a pair that was never
		/// tracked, so an untracked pair loses every less-than comparison.
		/// </summary>
		public static float SqrDistance(T a, T b)
		{
			DistancePair dp = new DistancePair(a, b);
			if(distanceTable.ContainsKey(dp))
			{
				return distanceTable[dp].sqrDistance;
			}
			
			return Mathf.Infinity;
		}

        /// <summary>
        /// Scans every entry whose pair contains component and keeps the smallest squared distance.
        /// For example, entries at 9 and 4 return the partner at 4 and set distance to 4. The out
        /// value is squared, and the method returns null with infinity when nothing matches.
        /// </summary>
        public static T GetClosest(T component, out float distance)
        {
			T result = null;
			distance = Mathf.Infinity;

			foreach(var kvp in distanceTable)
			{
				if(kvp.Key.Contains(component) && kvp.Value.sqrDistance < distance)
				{
					result = (T)kvp.Key.Other(component);
					distance = kvp.Value.sqrDistance;
				}
			}

			return result;
        }

        /// <summary>
        /// Works like GetClosest, but only over the candidates in from. Candidates never paired
        /// with component through TrackDistance are skipped.
        /// </summary>
        public static T GetClosestFrom(T component, IEnumerable<T> from, out float distance)
        {
			T result = null;
			distance = Mathf.Infinity;
			
			foreach (T t in from)
			{
				
				DistancePair dp = new DistancePair(component, t);
				if (distanceTable.ContainsKey(dp))
				{
					DistanceResult dr = distanceTable[dp];
					if (dr.sqrDistance < distance)
					{
						result = t;
						distance = dr.sqrDistance;
					}
				}
				
			}
			
			return result;
        }

        /// <summary>
        /// Keeps the largest squared distance below maxDistance. Because distance starts at 0, a
        /// pair at exactly zero distance is never returned, and the method returns null with 0 when
        /// nothing qualifies.
        /// </summary>
        public static T GetFurthest(T component, out float distance, float maxDistance = Mathf.Infinity)
        {
			T result = null;
			distance = 0;
			
			foreach(var kvp in distanceTable)
			{
				if(kvp.Key.Contains(component) && kvp.Value.sqrDistance < maxDistance && kvp.Value.sqrDistance > distance)
				{
					result = (T)kvp.Key.Other(component);
					distance = kvp.Value.sqrDistance;
				}
			}
			
			return result;
        }

        public static T GetFurthestFrom(T component, IEnumerable<T> from, out float distance, float maxDistance = Mathf.Infinity)
        {
			T result = null;
			distance = 0;
			
			foreach (T t in from)
			{
				
				DistancePair dp = new DistancePair(component, t);
				if (distanceTable.ContainsKey(dp))
				{
					DistanceResult dr = distanceTable[dp];
					if (dr.sqrDistance < maxDistance && dr.sqrDistance > distance)
					{
						result = t;
						distance = dr.sqrDistance;
					}
				}
				
			}
			
			return result;
        }
    }
}
