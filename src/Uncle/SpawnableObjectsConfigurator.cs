/*
 * An asset holding the settings for spawning objects along a route: the weighted object list,
 * spawn order and condition, density, target count, spawn and remove radii, and whether spawning
 * away from the player is allowed. Every field is set in the editor and exposed read-only.
 */
using UnityEngine;

namespace Uncle
{
	public class SpawnableObjectsConfigurator : ScriptableObject
	{
		[SerializeField]
		private SpawnableObject[] spawnableObjects;

		[SerializeField]
		private SpawnOrder spawnOrder;

		[SerializeField]
		private SpawnCondition spawnCondition;

		[SerializeField]
		private float lowEndDensity;

		[SerializeField]
		private float density;

		[SerializeField]
		private int targetCount;

		[SerializeField]
		private float spawnRadius;

		[SerializeField]
		private float removeRadius;

		[SerializeField]
		private bool allowAwayFromPlayer;

		public SpawnableObject[] Spawnable
		{
			get { return spawnableObjects; }
		}

		public SpawnOrder SpawnOrder
		{
			get { return spawnOrder; }
		}

		public SpawnCondition SpawnCondition
		{
			get { return spawnCondition; }
		}

		public float Density
		{
			get
			{
				// On devices flagged by LowEndDetection the density comes from lowEndDensity, so
				// both density values need sensible settings.
				if (LowEndDetection.IsLowEnd)
				{
					return lowEndDensity;
				}
				else
				{
					return density;
				}
			}
		}

		public int TargetCount
		{
			get { return targetCount; }
		}

		public float SpawnRadius
		{
			get { return spawnRadius; }
		}

		public float RemoveRadius
		{
			get { return removeRadius; }
		}

		public int NumSpawnableObjects
		{
			// This is the length of the same array that Spawnable returns.
			get { return spawnableObjects.Length; }
		}

		public bool AllowAwayFromPlayer
		{
			get { return allowAwayFromPlayer; }
		}
	}
}
