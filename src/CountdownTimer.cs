/*
 * Runs a countdown from a Timer of 3 started in Start, drawing it each frame as a shrinking bar
 * and a two-digit counter. When the countdown ends it sends the configured flow event, but only
 * after the communication channel is registered. EnableInteraction and DisableInteraction replace
 * the timer, and the coroutine reads the field fresh on every pass.
 */
using System.Collections;
using Sticky.Utils;
using UnityEngine;

public class CountdownTimer : MonoBehaviour, ICommunicant, IInteractive {
    [SerializeField]
    private RectTransform progressBarFill;
    [SerializeField]
    private RectTransform progressBarBackground;
    [SerializeField]
    private LocalizedText counterText;

    private IEventDispatcher communicationChannel;
    private Timer countDownTimer;

    /// <summary>
    /// Flow event sent when the countdown ends. It is built from the type name with an empty
    /// argument array.
    /// </summary>
    [SerializeField, TypeDropdown(typeof(Sticky.Utils.Flow.FlowEvent))]
    private SerializedType eventOnCountDownComplete;

    public bool IsInteractive { get; private set; }

    public void RegisterCommunicationChannel(IEventDispatcher communicationChannel)
    {
        this.communicationChannel = communicationChannel;
    }

    void Start() {
        this.countDownTimer = new Timer(3, true);
        StartCoroutine("AnimateTimer");
    }

    public virtual void EnableInteraction()
    {
        IsInteractive = true;
        countDownTimer = new Timer(3, true);
    }

    public virtual void DisableInteraction()
    {
        IsInteractive = false;
        countDownTimer = new Timer(3, false);
    }

    private IEnumerator AnimateTimer() {
        while(this.countDownTimer) {
            if(this.progressBarFill != null) {
                // The fill width is the background width times (1 - progress): with progress 0.25
                // and a background 200 wide, the fill is 150 wide. Its height is kept.
                this.progressBarFill.sizeDelta = new Vector2(Mathf.Lerp(0, this.progressBarBackground.sizeDelta.x, 1 - this.countDownTimer.progress), this.progressBarFill.sizeDelta.y);
            }
            if(this.counterText != null) {
                // The "00" format pads to two digits, so 3 shows as "03".
                UnlocalizedStringItem counter = new UnlocalizedStringItem(this.countDownTimer.remaining.ToString("00"), StringItem.Effect.NoEffect);
                this.counterText.UpdateText(counter);
            }
            yield return null;
        }

        // The event can only go out once RegisterCommunicationChannel has run, so the coroutine
        // waits here.
        while(communicationChannel == null)
            yield return null;

        var paramPlug = Reflect.Instantiate(eventOnCountDownComplete.ToString(), new object[0]);
        communicationChannel.Invoke(this.eventOnCountDownComplete, paramPlug);
    }
}
