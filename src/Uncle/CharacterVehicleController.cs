/*
 * Tracks whether the owning Entity is on foot or seated and switches between the two. Entering
 * picks the nearest VehicleDoor within enterDistance that has an InteractiveVehicle above it. It
 * parents the entity to that vehicle, so the entity moves with it, and raises EnterVehicleEvent.
 * Exiting restores the old parent, moves the entity to the door it used and raises
 * ExitVehicleEvent. Awake must find the Entity before either happens.
 */
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// Lets a character get into the vehicle whose door is nearest within reach, and out of it again; the
	/// character rides along with the vehicle while seated.
	/// </summary>
	public class CharacterVehicleController : MonoBehaviour
	{
		public enum State
		{
			OnFoot,
			Seated
		}

		[SerializeField]
		private float enterDistance = 2.5f;

		private Entity owner;
		private VehicleDoor door;
		private Transform previousParent;

		public State CurrentState { get; private set; }

		public InteractiveVehicle CurrentVehicle { get; private set; }

		public bool CanEnterVehicle()
		{
			return this.CurrentState == State.OnFoot && this.FindDoor() != null;
		}

		public bool CanExitVehicle()
		{
			return this.CurrentState == State.Seated;
		}

		public bool TryEnterVehicle()
		{
			// A seated character gets null here, so entering again fails instead of switching
			// vehicles.
			var nearestDoor = this.CurrentState == State.OnFoot ? this.FindDoor() : null;
			if (nearestDoor == null)
			{
				return false;
			}

			this.door = nearestDoor;
			this.CurrentVehicle = nearestDoor.GetComponentInParent<InteractiveVehicle>();
			this.CurrentState = State.Seated;
			// The parent is saved before reparenting, so exit can put the entity back in the same
			// place in the hierarchy.
			this.previousParent = this.owner.transform.parent;
			this.owner.transform.SetParent(this.CurrentVehicle.transform);
			this.owner.transform.position = this.CurrentVehicle.transform.position;
			GlobalEvents.Invoke(new EnterVehicleEvent(this.owner, this.CurrentVehicle, this.door));
			return true;
		}

		public bool TryExitVehicle()
		{
			if (!this.CanExitVehicle())
			{
				return false;
			}

			var vehicle = this.CurrentVehicle;
			this.owner.transform.SetParent(this.previousParent);
			if (this.door != null)
			{
				this.owner.transform.position = this.door.transform.position;
			}

			this.CurrentState = State.OnFoot;
			this.CurrentVehicle = null;
			GlobalEvents.Invoke(new ExitVehicleEvent(this.owner, vehicle, this.door));
			return true;
		}

		protected void Awake()
		{
			this.owner = this.GetComponentInParent<Entity>();
		}

		private VehicleDoor FindDoor()
		{
			VehicleDoor nearest = null;
			// Starting from enterDistance folds the reach and nearness checks into one test;
			// distance is measured from this component's transform, not the owner's.
			var nearestDistance = this.enterDistance;
			foreach (var candidate in FindObjectsOfType<VehicleDoor>())
			{
				var distance = Vector3.Distance(candidate.transform.position, this.transform.position);
				if (distance <= nearestDistance && candidate.GetComponentInParent<InteractiveVehicle>() != null)
				{
					nearest = candidate;
					nearestDistance = distance;
				}
			}

			return nearest;
		}
	}
}
