/*
 * Picks the cover point the entity should head for. A point qualifies if it lies within the
 * equipped weapon's AI range of the detectable of interest, is free, is viable against the entity
 * of interest, and has a complete navmesh path from the agent. Reading TargetEntity triggers the
 * refresh, which is throttled to once every five to six seconds. The four lookups are chained so
 * that each filters the results of the one before, and they must be updated in that order. The
 * survivors are sorted by squared distance from the entity, and the nearest becomes the target, or
 * null if none pass.
 */
using System.Collections.Generic;
using AI;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class NearestViableCoverProvider : EntityTargetProvider
	{
		public override Entity TargetEntity
		{
			get
			{
				UpdateViableCover();

				return base.TargetEntity;
			}

			set { base.TargetEntity = value; }
		}

		private Entity entity;
		private SuspicionController suspicionController;
		private EntityCombatController combatController;

		/// <summary>
		/// Because of the chaining, the reachability test, which computes a navmesh path, only runs
		/// on points that passed the other three tests.
		/// </summary>
		private CoverPointLookup inRangeCoverPointsLookup;
		private CoverPointLookup freeCoverPointsLookup;
		private CoverPointLookup viableCoverPointsLookup;
		private CoverPointLookup reachableCoverPointsLookup;

		private WeaponDetails cachedWeaponDetails;

		private UnityEngine.NavMeshAgent agent;

		Dictionary<CoverPoint, float> coverDistances;
		List<CoverPoint> sortedCoverPoints;

		private float lastCheckTime;


		protected void Awake()
		{
			entity = GetComponentInParent<Entity>();
			suspicionController = entity.GetComponentInChildren<SuspicionController>();
			combatController = entity.GetComponentInChildren<EntityCombatController>();
			agent = entity.GetComponent<UnityEngine.NavMeshAgent>();
			coverDistances = new Dictionary<CoverPoint, float>();
			sortedCoverPoints = new List<CoverPoint>();
			inRangeCoverPointsLookup = new CoverPointLookup(IsCoverPointInRange, CoverPoint.AllCoverPoints);
			freeCoverPointsLookup = new CoverPointLookup(IsCoverPointFree, inRangeCoverPointsLookup.LookupObjects);
			viableCoverPointsLookup = new CoverPointLookup(IsViableCoverPoint, freeCoverPointsLookup.LookupObjects);
			reachableCoverPointsLookup = new CoverPointLookup(IsCoverPointReachable, viableCoverPointsLookup);
		}

		protected void OnDrawGizmosSelected()
		{
			if (Application.isPlaying && combatController.EquipedWeapon != null)
			{
				var weapon = WeaponDatabase.GetWeaponWithID(combatController.EquipedWeapon.Id);

				Gizmos.color = new Color(1, 0, 0, 0.25f);
				GizmosUtils.DrawCircleXZ(transform.position, weapon.MinRangeAI);
				GizmosUtils.DrawCircleXZ(transform.position, weapon.MaxRangeAI);
			}
		}

		protected void UpdateViableCover()
		{
			// Skips the refresh until five seconds past lastCheckTime. Because lastCheckTime gets
			// up to one extra random second, the wait is 5 to 6 seconds: a check at t=10 with a
			// random draw of 0.4 next refreshes at t>=15.4.
			if (Time.time - lastCheckTime < 5)
				return;

			lastCheckTime = Time.time + UnityEngine.Random.value;

			coverDistances.Clear();
			
			// Cached here so the range test does not look the weapon up for every cover point.
			// With no weapon equipped the old cache stays, but the range test then rejects every
			// point anyway.
			if(combatController != null && combatController.EquipedWeapon != null)
			{
				cachedWeaponDetails = WeaponDatabase.GetWeaponWithID(combatController.EquipedWeapon.Id);
			}

			inRangeCoverPointsLookup.UpdateLookup();
			freeCoverPointsLookup.UpdateLookup();
			viableCoverPointsLookup.UpdateLookup();
			reachableCoverPointsLookup.UpdateLookup();
			var sortedCoverPoints = SortCoverpoints(reachableCoverPointsLookup);
			TargetEntity = sortedCoverPoints.Count > 0 ? sortedCoverPoints[0] : null;
		}

		private bool IsCoverPointFree(CoverPoint coverPoint)
		{
			return coverPoint.IsFree;
		}

		private bool IsCoverPointInRange(CoverPoint coverPoint)
		{
			// With no weapon or no detectable of interest, every point is rejected, which also
			// empties all the later lookups.
			if(combatController.EquipedWeapon == null || suspicionController.DetectableOfInterest == null)
				return false;

			var vecDif = coverPoint.Trans.position - suspicionController.DetectableOfInterest.transform.position;
			var sqrDist = Vector3.SqrMagnitude(vecDif);
			var minRange = cachedWeaponDetails.MinRangeAI;
			var maxRange = cachedWeaponDetails.MaxRangeAI;

			// Compares squared values to avoid a square root. For example, ranges 5 and 20 accept
			// squared distances from 25 through 400, inclusive.
			return sqrDist >= minRange * minRange && sqrDist <= maxRange * maxRange;
		}

		private float GetSqrDistanceToCover(CoverPoint coverPoint)
		{
			var vecDif = coverPoint.transform.position - entity.transform.position;
			return Vector3.SqrMagnitude(vecDif);
		}

		private bool IsViableCoverPoint(CoverPoint coverPoint)
		{
			return coverPoint.IsViableCoverPoint(suspicionController.EntityOfInterest);
		}

		/// <summary>
		/// Builds a full navmesh path for each candidate. Only a complete path counts, so a partial
		/// or invalid path rejects the point.
		/// </summary>
		private bool IsCoverPointReachable(CoverPoint coverPoint)
		{
			var path = new UnityEngine.NavMeshPath();
			agent.CalculatePath(coverPoint.Trans.position, path);
			return path.status == UnityEngine.NavMeshPathStatus.PathComplete;
		}

		/// <summary>
		/// Reuses one list field across refreshes, so a returned list is overwritten by the next
		/// refresh.
		/// </summary>
		private List<CoverPoint> SortCoverpoints(IEnumerable<CoverPoint> viableCoverPoints)
		{
			sortedCoverPoints.Clear();
			sortedCoverPoints.AddRange(viableCoverPoints);
			sortedCoverPoints.Sort(SortByDistance);

			return sortedCoverPoints;
		}

		/// <summary>
		/// Recomputes both squared distances on each comparison rather than caching them.
		/// </summary>
		private int SortByDistance(CoverPoint x, CoverPoint y)
		{
			var xDist = GetSqrDistanceToCover(x);
			var yDist = GetSqrDistanceToCover(y);

			return xDist.CompareTo(yDist);
		}
	}
}
