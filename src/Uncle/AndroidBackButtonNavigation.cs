/*
 * Reacts to Escape, which is also how Unity reports the Android back button. Depending on the
 * Behaviour setting it either pushes a popup layer onto the registered flow layer stack or
 * dispatches a chosen flow event. Input is only read while interaction is enabled.
 */
using Sticky.Utils;
using Sticky.Utils.Flow;
using UnityEngine;

namespace Uncle
{
	public class AndroidBackButtonNavigation : MonoBehaviour, ICommunicant, IInteractive, ILayerStackInteractor
 	{
		[SerializeField]
		private Behaviour behaviour;

		[SerializeField]
		private FlowLayer popupLayer;

		[SerializeField, TypeDropdown(typeof(FlowEvent))]
		protected SerializedType eventToSend;

		protected FlowLayerStack flowLayerStack;
		protected IEventDispatcher dispatcher;

		public bool IsInteractive { get; private set; }

		protected void Update()
		{
			if (!IsInteractive)
				return;

			if (!Input.GetKeyDown(KeyCode.Escape))
				return;

			// PopupLayer mode needs RegisterFlowLayerStack first, and Event mode needs
			// RegisterCommunicationChannel first.
			if (behaviour == Behaviour.PopupLayer)
			{
				flowLayerStack.PushLayer(popupLayer);
			}
			else if (behaviour == Behaviour.Event)
			{
				// The event object is created from the serialized type name with no constructor
				// arguments.
				var paramPlug = Reflect.Instantiate(eventToSend.ToString(), new object[0]);
				dispatcher.Invoke(eventToSend, paramPlug);
			}
		}

		public virtual void RegisterFlowLayerStack(FlowLayerStack flowLayerStack)
		{
			this.flowLayerStack = flowLayerStack;
		}

		public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
		{
			dispatcher = communicationChannel;
		}

		public void EnableInteraction()
		{
			IsInteractive = true;
		}


		public void DisableInteraction()
		{
			IsInteractive = false;
		}

		public enum Behaviour
		{
			PopupLayer,
			Event
		}
	}
}
