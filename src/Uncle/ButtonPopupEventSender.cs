/*
 * Turns a button click into a yes/no popup flow. On click it subscribes to both popup answers,
 * then polls each frame until the top layer matches popupLayer's type and sends PopupDataEvent one
 * frame later. The first answer removes both subscriptions, optionally pops a layer, and
 * dispatches the configured event.
 */
using System.Collections;

using UnityEngine;

using Sticky.Utils;
using Sticky.Utils.Flow;

namespace Uncle {
  public class ButtonPopupEventSender : ButtonLayerStarter, ICommunicant {
    [SerializeField]
    [TypeDropdown(typeof(FlowPopupEvent))]
    protected SerializedType popup;

    [TypeDropdown(typeof(FlowEvent))]
    [SerializeField]
    protected SerializedType positiveEvent;

    [SerializeField]
    [TypeDropdown(typeof(FlowEvent))]
    protected SerializedType negativeEvent;

    [Tooltip("A hack to force this layer to close.")]
    [SerializeField]
    bool popLayerOnPositive = false;

    [SerializeField]
    [Tooltip("A hack to force this layer to close.")]
    bool popLayerOnNegative = false;

    IEventDispatcher dispatcher;

    /// <summary>
    /// Must run before any click, because OnClick uses dispatcher directly.
    /// </summary>
    public void RegisterCommunicationChannel(IEventDispatcher communicationChannel) {
      dispatcher = communicationChannel;
    }

    protected override void OnClick() {
      base.OnClick();
      dispatcher.Subscribe<FlowPopupPositiveEvent>(OnFlowPositive);
      dispatcher.Subscribe<FlowPopupNegativeEvent>(OnFlowNegative);
      StartCoroutine(WaitWithInvoke());
    }

    void OnFlowPositive(FlowPopupPositiveEvent evt) {
      // Removing both handlers makes only the first answer count.
      dispatcher.Unsubscribe<FlowPopupPositiveEvent>(OnFlowPositive);
      dispatcher.Unsubscribe<FlowPopupNegativeEvent>(OnFlowNegative);

      if (popLayerOnPositive) {
        flowLayerStack.PopLayer();
      }

      // The event instance is built from the configured type's name string.
      dispatcher.Invoke(positiveEvent, Reflect.Instantiate(positiveEvent.ToString()));
    }

    void OnFlowNegative(FlowPopupNegativeEvent evt) {
      dispatcher.Unsubscribe<FlowPopupPositiveEvent>(OnFlowPositive);
      dispatcher.Unsubscribe<FlowPopupNegativeEvent>(OnFlowNegative);

      if (popLayerOnNegative) {
        flowLayerStack.PopLayer();
      }

      dispatcher.Invoke(negativeEvent, Reflect.Instantiate(negativeEvent.ToString()));
    }

    IEnumerator WaitWithInvoke() {
      var layer = flowLayerStack.Peek();

      // Checks the type, not the instance, so any layer of the popup's class ends the wait.
      while (layer == null || layer.GetType() != popupLayer.GetType()) {
        yield return null;
        layer = flowLayerStack.Peek();
      }
      // One extra frame passes before the data is sent.
      yield return null;
      GlobalEvents.Invoke(new PopupDataEvent(popup));
    }
  }
}
