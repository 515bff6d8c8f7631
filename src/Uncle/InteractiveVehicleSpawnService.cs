/*
 * A ScriptableObject service that holds a serialized list of spawn points. Start marks it running
 * and instantiates each point's prefab at its position, facing its forward direction, and keeps
 * the instances. Stop marks it stopped, destroys the instances still alive and forgets them all.
 */
using System;
using System.Collections.Generic;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    /// <summary>
    /// The drivable vehicles of the world: while it runs, one stands at each spawn location (in multiplayer the
    /// match places networked ones there instead).
    /// </summary>
    public class InteractiveVehicleSpawnService : ScriptableObject, IService
    {
        [Serializable]
        public class SpawnLocation
        {
            public GameObject Prefab;
            public Vector3 Position;
            /// <summary>
            /// The facing direction passed to Quaternion.LookRotation; it defaults to world
            /// forward.
            /// </summary>
            public Vector3 Forward = Vector3.forward;
        }

        [SerializeField]
        private SpawnLocation[] spawnLocations;

        /// <summary>
        /// Marked NonSerialized, so the spawned instances are never saved into the asset.
        /// </summary>
        [NonSerialized]
        private readonly List<GameObject> vehicles = new List<GameObject>();

        public bool IsRunning { get; private set; }

        public IEnumerable<SpawnLocation> SpawnLocations
        {
            get { return this.spawnLocations; }
        }

        public int SpawnLocationCount
        {
            get { return this.spawnLocations.Length; }
        }

        /// <summary>
        /// Calling Start twice without Stop spawns a second set; Stop destroys both sets, since all
        /// are kept in vehicles.
        /// </summary>
        public void Start()
        {
            this.IsRunning = true;
            foreach (var location in this.spawnLocations)
            {
                var vehicle = ContextService.Instantiate(location.Prefab, location.Position, Quaternion.LookRotation(location.Forward)) as GameObject;
                this.vehicles.Add(vehicle);
            }
        }

        public void Stop()
        {
            this.IsRunning = false;
            foreach (var vehicle in this.vehicles)
            {
                if (vehicle != null)
                {
                    Destroy(vehicle);
                }
            }

            this.vehicles.Clear();
        }
    }
}
