/*
 * Adds a self-close: Open starts a second coroutine under the same context. That coroutine waits
 * out the fade-in plus the display duration in real time, then fades out and destroys the handle.
 * Because the context is shared, Close also stops this wait.
 */
using System.Collections;
using Sticky.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
	/// <summary>
	/// A notification that closes itself once it has been shown for its duration, with an optional icon.
	/// </summary>
	public class AnimatedTimedNotification : AnimatedNotification
	{
		private readonly float duration;
		private readonly Sprite icon;

		public AnimatedTimedNotification(float animateInTime, float animateOutTime, float duration, NotificationType type, StringItem text)
			: this(animateInTime, animateOutTime, duration, type, text, null)
		{
		}

		public AnimatedTimedNotification(float animateInTime, float animateOutTime, float duration, NotificationType type, StringItem text, Sprite icon)
			: base(animateInTime, animateOutTime, type, text)
		{
			this.duration = duration;
			this.icon = icon;
		}

		public override void Open()
		{
			base.Open();
			if (this.icon != null)
			{
				this.Handle.GetComponentInChildren<Image>(true).sprite = this.icon;
			}

			CoroutineService.StartCoroutineStatic(this.CloseAfterDuration(), this);
		}

		private IEnumerator CloseAfterDuration()
		{
			// The wait starts with the fade-in, so its time is added: 0.3 s in and a 2 s duration
			// wait 2.3 s before fading out.
			var timer = new Timer(this.animateInTime + this.duration, true);
			while (timer)
			{
				yield return null;
			}

			var fade = this.Fade(1f, 0f, this.animateOutTime, true);
			// Steps the Fade iterator by hand, so it runs inside this coroutine instead of
			// starting a new one.
			while (fade.MoveNext())
			{
				yield return fade.Current;
			}
		}
	}
}
