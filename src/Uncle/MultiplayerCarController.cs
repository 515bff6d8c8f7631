/*
 * Spawns and drives one networked car. Awake reads the prefab name, spawn position and forward
 * direction from the PhotonView's instantiation data and spawns that prefab as a child. It caches
 * the car's components and hands them to a local and a network controller that share this view,
 * then registers with the car manager. Photon serialization sends outgoing state through the local
 * controller and reads incoming state through the network controller. Damage and deaths dealt by
 * the local player travel to other clients as RPCs and are replayed there as entity events. A
 * player entering or leaving the car sends EnterCar/ExitCar RPCs, and entering also requests
 * ownership of the view.
 */
using System;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle {

	[RequireComponent(typeof(PhotonView))]
	public class MultiplayerCarController : MonoBehaviour {
		
		private PhotonView view;
		private MultiplayerCarManager carService;

		private MultiplayerLocalCarController localController;
		private MultiplayerNetworkCarController networkController;

		private Entity entity;
		private Rigidbody carPhysics;
		private CarSteering carSteering;
		private InteractiveVehicle vehicle;
		private CarControl control;

		public PhotonView View {
			get {
				return this.view;
			}
		}

		protected void Awake() {
			this.view = this.GetComponent<PhotonView>();
			// Instantiation data needs at least three entries in this order: string, Vector3,
			// Vector3. Any other layout fails these casts.
			var carName = (string)view.instantiationData[0];
			var spawnPosition = (Vector3)view.instantiationData[1];
			var spawnForward = (Vector3)view.instantiationData[2];

			var services = ServiceLocator.Instance;

			this.carService = services.Get<MultiplayerCarManager>();
			// SetupCar must run before the controllers are added, because their Setup calls take
			// the fields it fills. If the prefab fails to load it throws, and neither controller
			// is added nor the car registered.
			this.SetupCar(carName, spawnPosition, spawnForward);

			// add local controller
			this.localController = this.gameObject.AddComponent<MultiplayerLocalCarController>();
			this.localController.Setup(this.view, this.carPhysics, this.carSteering, this.vehicle);

			// add network controller
			this.networkController = this.gameObject.AddComponent<MultiplayerNetworkCarController>();
			this.networkController.Setup(this.view, this.carPhysics, this.carSteering, this.vehicle);

			// call service
			this.carService.RegisterCarController(this);
		}

		/// <summary>
		/// Destroys the spawned car object along with this wrapper, then removes the wrapper from
		/// the car manager.
		/// </summary>
		protected void OnDestroy() {
			if (this.entity != null && this.entity.gameObject != null) {
				UnityEngine.Object.Destroy(this.entity.gameObject);
			}
			this.carService.UnregisterCarController(this);
		}

		/// <summary>
		/// Each pass either writes, on the client that owns the view, or reads. InputActive follows
		/// that direction, so only the writing client has input switched on for its car.
		/// </summary>
		protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
			if (this.control != null) {
				this.control.InputActive = stream.isWriting;
			}

			if (stream.isWriting) {
				this.localController.SendData(stream);
			}
			if (stream.isReading) {
				this.networkController.ReceiveData(stream);
			}
		}

		#region Events

		/// <summary>
		/// Received from the client whose local player dealt the hit. The offender is left null, so
		/// OnTakeDamage forwards this only if the local player lookup also yields null, which stops
		/// a received hit from bouncing back. The guard drops hits that arrive before setup has
		/// filled entity and rigidbody.
		/// </summary>
		[RPC]
		protected void TakeDamage(byte damageType, float amount) {
			if (this.entity == null || this.carPhysics == null) {
				return;
			}
			Debug.Log("[MultiplayerCarController] Recieved hit from network. Amount: " + amount + " Type: " + (DamageType)damageType);
			var damageInfo = new DamageInfo(null, this.entity, (DamageType)damageType, amount, this.carPhysics.position, Vector3.forward);
			this.entity.Events.Invoke(new TakeDamageEvent(damageInfo));
		}

		[RPC]
		protected void KillEntity(byte damageType) {
			if (this.entity == null || this.carPhysics == null) {
				return;
			}
			Debug.Log("[MultiplayerCarController] Recieved die from network. Type: " + (DamageType)damageType);
			// Deaths carry a fixed amount of 1, the car's current rigidbody position and
			// Vector3.forward as the direction.
			var damageInfo = new DamageInfo(null, this.entity, (DamageType)damageType, 1f, this.carPhysics.position, Vector3.forward);
			this.entity.Events.Invoke(new EntityDiedEvent(damageInfo));
		}
		/// <summary>
		/// Only the client whose local player caused the damage broadcasts it, so other clients
		/// report nothing for the same hit.
		/// </summary>
		private void OnTakeDamage(TakeDamageEvent evt) {
			if (evt.Info.Offender != EntityUtils.GetLocalPlayer()) {
				return;
			}
			Debug.Log("[MultiplayerCarController] Send hit to others. Amount: " + evt.Info.Amount);
			this.view.RPC("TakeDamage", PhotonTargets.Others, (byte)evt.Info.Type, evt.Info.Amount);
		}

		private void OnEntityDied(EntityDiedEvent evt) {
			if (evt.Info.Offender != EntityUtils.GetLocalPlayer()) {
				return;
			}
			Debug.Log("[MultiplayerCarController] Send 'Die' to network versions");
			this.view.RPC("KillEntity", PhotonTargets.Others, (byte)evt.Info.Type);
		}

		/// <summary>
		/// Global event raised for any vehicle, so it is filtered to this car and to player
		/// passengers. Requesting ownership makes this client the writer in OnPhotonSerializeView.
		/// </summary>
		private void OnEnterVehicle(EnterVehicleEvent evt) {
			if (evt.Vehicle != this.vehicle || evt.Passenger == null || !evt.Passenger.IsPlayer()) {
				return;
			}
			Debug.Log("[MultiplayerCarController] Request ownership of car.");
			this.view.RequestOwnership();
			this.view.RPC("EnterCar", PhotonTargets.Others, (byte)evt.Door.DoorType);
		}

		private void OnExitVehicle(ExitVehicleEvent evt) {
			if (evt.Vehicle != this.vehicle || evt.Passenger == null || !evt.Passenger.IsPlayer()) {
				return;
			}
			// An exit may have no door, and then 0 is sent as the door type.
			this.view.RPC("ExitCar", PhotonTargets.Others, evt.Door == null ? (byte)0 : (byte)evt.Door.DoorType);
		}

		#endregion

		#region Setup

		/// <summary>
		/// Expects the resource to be ready right after Load and throws otherwise. The car is
		/// parented under this object, so destroying the wrapper also removes the car.
		/// </summary>
		private void SetupCar(string carName, Vector3 spawnPosition, Vector3 spawnForward) {
			var resourceHandle = ResourceHandle.Load<GameObject>(carName);
			if (!resourceHandle.IsReady) {
				throw new Exception("[MultiplayerCarController] Unable to load prefab for car: " + carName);
			}

			var carObject = ContextService.Instantiate(resourceHandle.Value) as GameObject;
			carObject.transform.SetParent(this.transform);
			carObject.transform.position = spawnPosition;
			carObject.transform.forward = spawnForward;

			// get references
			this.entity = carObject.GetComponent<Entity>();
			this.carPhysics = carObject.GetComponent<Rigidbody>();
			this.carSteering = carObject.GetComponent<CarSteering>();
			this.vehicle = carObject.GetComponent<InteractiveVehicle>();
			this.control = carObject.GetComponent<CarControl>();

			// subscribe on events
			this.entity.Events.Subscribe<TakeDamageEvent>(this.OnTakeDamage);
			this.entity.Events.Subscribe<EntityDiedEvent>(this.OnEntityDied);
			GlobalEvents.Subscribe<EnterVehicleEvent>(this.OnEnterVehicle, false);
			GlobalEvents.Subscribe<ExitVehicleEvent>(this.OnExitVehicle, false);
		}

		#endregion

	}

}
