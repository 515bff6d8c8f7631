using System;
using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	public class GameplayCameraDirector : MonoBehaviour
	{
		[Serializable]
		class BehaviourActivation
		{
			[SerializeField]
			private CameraBehaviour behaviour;
			
			[SerializeField]
			private float crossfadeDuration = 0.6f;
			
			public void ActivateOnLayer(CameraLayer layer)
			{
				ActivateOnLayer(layer, crossfadeDuration);
			}
			
			public void ActivateOnLayer(CameraLayer layer, float fadeDuration)
			{
				layer.CrossFade(behaviour, fadeDuration);
			}
		}
		
		[SerializeField]
		private CameraLayer gameplayLayer;
		
		[SerializeField]
		private BehaviourActivation onFootBehaviour;
		
		[SerializeField]
		private BehaviourActivation inVehicleBehaviour;
		
		[SerializeField]
		private BehaviourActivation deathBehaviour;
		
		/// <summary>
		/// Raises the start event.
		/// </summary>
		protected void Start()
		{
			onFootBehaviour.ActivateOnLayer(gameplayLayer);
		}
		
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		protected void OnEnable()
		{
			GlobalEvents.Subscribe<EnterVehicleEvent>(OnEnterVehicleEvent);
			GlobalEvents.Subscribe<ExitVehicleEvent>(OnExitVehicleEvent);
			GlobalEvents.Subscribe<EntityDiedEvent>(OnEntityDiedEvent);
			GlobalEvents.Subscribe<EntityEnabledEvent>(OnEntityEnabledEvent);
		}
		
		/// <summary>
		/// Raises the disable event.
		/// </summary>
		protected void OnDisable()
		{
			GlobalEvents.Unsubscribe<EnterVehicleEvent>(OnEnterVehicleEvent);
			GlobalEvents.Unsubscribe<ExitVehicleEvent>(OnExitVehicleEvent);
			GlobalEvents.Unsubscribe<EntityDiedEvent>(OnEntityDiedEvent);
			GlobalEvents.Unsubscribe<EntityEnabledEvent>(OnEntityEnabledEvent);
		}
		
		/// <summary>
		/// Called when the LocalPlayer enters a vehicle.
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void OnEnterVehicleEvent(EnterVehicleEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Passenger))
			{
				inVehicleBehaviour.ActivateOnLayer(gameplayLayer);
			}
		}
		
		/// <summary>
		/// Called when the LocalPlayer exits a vehicle.
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void OnExitVehicleEvent(ExitVehicleEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Passenger))
			{
				onFootBehaviour.ActivateOnLayer(gameplayLayer);
			}
		}
		
		/// <summary>
		/// Called when an entity dies.
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void OnEntityDiedEvent(EntityDiedEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Info.Victim))
			{
				deathBehaviour.ActivateOnLayer(gameplayLayer);
			}
		}
		
		/// <summary>
		/// Called when the LocalPlayer gets activated.
		/// </summary>
		/// <param name="evt">Evt.</param>
		private void OnEntityEnabledEvent(EntityEnabledEvent evt)
		{
			if (EntityUtils.IsPlayer(evt.Entity))
			// This snaps on foot camera directly, so the LocalPlayer does not have to wait for the DeathCam crossfade to end
			// If a crossfade is desired use the default overload without "0f".
			{
				onFootBehaviour.ActivateOnLayer(gameplayLayer, 0f);
			}
		}
	}
}
