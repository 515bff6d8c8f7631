/*
 * Respawns static vehicles from a coroutine that checks every frame. In single player, a vehicle
 * reappears once its spot is at least minSpawnDistance from the main camera. In multiplayer, it
 * reappears once a 6-second timer has run out. When a condition holds, the prefab is instantiated,
 * placed under the given parent, and the new StaticVehicle is given its id.
 */
using System;
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	public class StaticVehicleSpawnService : IService
	{
		private readonly GameService gameService;
		private readonly float minSpawnDistance;
		private readonly float multiplayerSpawnTime = 6f;

		public StaticVehicleSpawnService(GameService gameService, float minSpawnDistance)
		{
			this.gameService = gameService;
			this.minSpawnDistance = minSpawnDistance;
		}

		public void Spawn(string id, GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
		{
			if (prefab == null)
			{
				throw new Exception("[StaticVehicleSpawnService] Unable to create a vehicle because the prefab is null!");
			}

			if (string.IsNullOrEmpty(id))
			{
				throw new Exception("[StaticVehicleSpawnService] Unable to spawn a static vehicle without an id!");
			}

			CoroutineService.StartCoroutineStatic(DoSpawn(id, prefab, parent, position, rotation), this);
		}

		private IEnumerator DoSpawn(string id, GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
		{
			// The timer reads as true while it is still running, so !t in the multiplayer branch
			// means the 6 seconds have passed.
			Timer t = new Timer(multiplayerSpawnTime, true);
			while (true)
			{
				// In any other mode, neither branch fires and the coroutine keeps waiting.
				if (gameService.CurrentMode == GameService.Mode.SinglePlayer)
				{
					if (!InRangeOfCamera(position))
					{
						CreateVehicle(id, prefab, parent, position, rotation);
						break;
					}
				}
				else if (gameService.CurrentMode == GameService.Mode.MultiPlayer && !t)
				{
					CreateVehicle(id, prefab, parent, position, rotation);
					break;
				}

				yield return null;
			}
		}

		private GameObject CreateVehicle(string id, GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
		{
			GameObject vehicle = ContextService.Instantiate(prefab, position, rotation) as GameObject;
			// SetParent keeps the world position and rotation that were given at instantiation.
			vehicle.transform.SetParent(parent);

			StaticVehicle staticVehicle = vehicle.GetComponent<StaticVehicle>();
			if (staticVehicle != null)
			{
				staticVehicle.SetID(id);
			}

			return vehicle;
		}

		private bool InRangeOfCamera(Vector3 position)
		{
			Camera camera = Camera.main;
			if (camera == null)
			{
				// With no main camera, the spot counts as in range, so single-player respawns wait
				// until a camera exists and is far enough away.
				return true;
			}

			float sqrDistance = (position - camera.transform.position).sqrMagnitude;
			// Squared distances are compared. With minSpawnDistance 20 and the camera 15 away, 225
			// < 400, so the vehicle keeps waiting.
			return sqrDistance < minSpawnDistance * minSpawnDistance;
		}
	}
}
