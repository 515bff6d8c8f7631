/*
 * Keeps the networked cars of a multiplayer round in step across clients. On the authoritative
 * client it spawns a network communicator and one car controller per spawn location. The
 * communicator registers itself here, and its received damage and destroy messages are applied to
 * static vehicles looked up by string id. Local damage and destruction of registered static
 * vehicles are forwarded through that same communicator. Car controllers add and remove themselves
 * from a set so that cleanup can destroy the ones this client owns. The game service calls
 * InitializeCars at round start and DestroyCars at round end.
 */
using System.Collections.Generic;
using Sticky.Utils.SLinq;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
    public class MultiplayerCarManager : IService
    {
        /// <summary>
        /// Resource names passed to Photon's scene-object instantiation, so prefabs with these
        /// names must be loadable by Photon.
        /// </summary>
        private const string CARCONTROLLER_RESOURCE_PATH = "MultiplayerCarController";
        private const string COMMUNICATOR_RESOURCE_PATH = "MultiplayerCarManagerCommunicator";

        private readonly MultiplayerMatchService matchService;
        private readonly InteractiveVehicleSpawnService vehicleSpawnService;

        /// <summary>
        /// Set only when a spawned communicator registers itself. It stays null on a client until
        /// that happens, and the static-car handlers below drop outgoing messages while it is null.
        /// </summary>
        private MultiplayerCarManagerCommunicator communicator;
        /// <summary>
        /// Controllers register and unregister themselves. Being a set, a repeated registration is
        /// stored once.
        /// </summary>
        private HashSet<MultiplayerCarController> cars = new HashSet<MultiplayerCarController>();
        /// <summary>
        /// Maps network ids to static vehicles so that received messages can find their local
        /// object.
        /// </summary>
        private Dictionary<string, StaticVehicle> staticCars = new Dictionary<string, StaticVehicle>(); 

        public MultiplayerCarManager(MultiplayerMatchService matchService, InteractiveVehicleSpawnService vehicleSpawnService)
        {
            this.matchService = matchService;
            this.vehicleSpawnService = vehicleSpawnService;
        }

        /// <summary>
        /// Subscribes to the communicator's incoming events. A second call with another
        /// communicator adds handlers to that one too but leaves the earlier subscriptions in
        /// place.
        /// </summary>
        public void RegisterNetworkCommunicator(MultiplayerCarManagerCommunicator communicator)
        {
            this.communicator = communicator;

            communicator.ReceivedDamageStaticCar += OnReceivedStaticCarDamage;
            communicator.ReceivedDestroyStaticCar += OnReceivedDestroyStaticCar;
        }

        /// <summary>
        /// Only the authoritative client spawns anything. Scene objects created here are shared by
        /// the room, so the other clients receive them rather than creating their own.
        /// </summary>
        public void InitializeCars()
        {
            if (matchService.IsAuthoritativeClient)
            {
                PhotonNetwork.InstantiateSceneObject(COMMUNICATOR_RESOURCE_PATH, Vector3.zero, Quaternion.identity, 0, null);

                Debug.Log("[MultiplayerCarService] Spawning " + vehicleSpawnService.SpawnLocationCount + " cars");

                foreach (var spawnLocation in vehicleSpawnService.SpawnLocations)
                {
                    // The car controller gets its prefab name, position and facing as
                    // instantiation data, and is itself spawned at the origin. The three values
                    // are read back by index, so their order matters.
                    var instantiationData = new object[3] { spawnLocation.Prefab.name, spawnLocation.Position, spawnLocation.Forward };

                    PhotonNetwork.InstantiateSceneObject(CARCONTROLLER_RESOURCE_PATH, Vector3.zero, Quaternion.identity, 0, instantiationData);
                }
            }
        }

        public void DestroyCars()
        {
            // The communicator was spawned by the authoritative client, so only that client
            // removes it. Without a registered communicator this line would throw.
            if (matchService.IsAuthoritativeClient)
            {
                PhotonNetwork.Destroy(communicator.gameObject);
            }

            //destroy remaining cars that are owned by us
            foreach (MultiplayerCarController car in cars.ToArray())
            {
                // Iterating over a copy lets controllers unregister themselves during destruction
                // without changing the set mid-loop. Null entries and cars owned by other clients
                // are skipped.
                if (car != null && car.View.isMine)
                {
                    PhotonNetwork.Destroy(car.View);
                }
            }
        }

        public void RegisterCarController(MultiplayerCarController carController)
        {
            cars.Add(carController);
        }

        public void UnregisterCarController(MultiplayerCarController carController)
        {
            cars.Remove(carController);
        }

        public void RegisterStaticCar(string id, StaticVehicle staticCar)
        {
            // Registering an id again replaces the stored vehicle, so the newest object wins
            // lookups.
            if (staticCars.ContainsKey(id))
                staticCars[id] = staticCar;
            else
                staticCars.Add(id, staticCar);

            // These handlers capture the registration id for logging but send the car id the event
            // supplies. Every call subscribes a new pair of handlers, and unregistering does not
            // remove them.
            staticCar.TookDamage += (carId, type, amount) =>
            {
                if (communicator != null)
                {
                    Debug.Log("[MultiplayerCarManager] Sending static-car damage with id: " + id);
                    communicator.SendDamageStaticCar(carId, type, amount);
                }
            };

            staticCar.Destroyed += (carId, type) =>
            {
                if (communicator != null)
                {
                    Debug.Log("[MultiplayerCarManager] Sending static-car destroy with id: " + id);
                    communicator.SendDestroyStaticCar(carId, type);
                }
            };
        }

        public void UnregisterStaticCar(string id)
        {
            staticCars.Remove(id);
        }

        /// <summary>
        /// Runs when another client reports damage. An unknown id is only logged, so a message that
        /// arrives before the vehicle registers is lost.
        /// </summary>
        private void OnReceivedStaticCarDamage(string id, DamageType damageType, float amount)
        {
            Debug.Log("[MultiplayerCarManager] Received static-car damage with id: " + id);

            var car = GetStaticCar(id);
            if (car != null)
            {
                car.Damage(damageType, amount);
            }
            else
                Debug.Log("[MultiplayerCarManager] No static-car known with id: " + id);
        }

        private void OnReceivedDestroyStaticCar(string id, DamageType damageType)
        {
            Debug.Log("[MultiplayerCarManager] Received static-car destroy with id: " + id);

            var car = GetStaticCar(id);
            if (car != null)
            {
                car.Destroy(damageType);
            }
            else
                Debug.Log("[MultiplayerCarManager] No static-car known with id: " + id);
        }

        /// <summary>
        /// Returns null rather than throwing for ids that are not registered, which both receive
        /// handlers rely on.
        /// </summary>
        private StaticVehicle GetStaticCar(string id)
        {
            if (staticCars.ContainsKey(id))
                return staticCars[id];
            return null;
        }
    }
}
