/*
 * Loads the prefab named after the type from Resources/Notifications and instantiates it through
 * ContextService. Its alpha is driven by coroutines registered with this object as their context.
 * Open shows the handle and fades every Graphic in. Close stops this notification's coroutines,
 * then either destroys the handle at once or fades it out and destroys it. Fades use a real-time
 * Timer, so they still run while the game's timeScale is 0.
 */
using System.Collections;
using Sticky.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
	/// <summary>
	/// A message on the screen, made from the prefab of its type under Resources/Notifications (its Handle). It
	/// fades in when opened and fades out when closed, in real time.
	/// </summary>
	public class AnimatedNotification : INotification
	{
		protected readonly float animateInTime;
		protected readonly float animateOutTime;
		private StringItem text;

		public AnimatedNotification(float animateInTime, float animateOutTime, NotificationType type, StringItem text)
		{
			this.animateInTime = animateInTime;
			this.animateOutTime = animateOutTime;
			this.text = text;
			this.Handle = ContextService.Instantiate(Resources.Load("Notifications/" + type)) as GameObject;
		}

		public GameObject Handle { get; private set; }

		public virtual void Open()
		{
			Debug.Log("[Notification] " + this.text.Value);
			this.Handle.SetActive(true);
			this.UpdateText(this.text);
			CoroutineService.StartCoroutineStatic(this.Fade(0f, 1f, this.animateInTime, false), this);
		}

		public void UpdateText(StringItem text)
		{
			this.text = text;
			if (this.Handle != null)
			{
				this.Handle.GetComponentInChildren<Text>(true).text = text.Value;
			}
		}

		public void Close(bool immediate)
		{
			// Stopping this context first keeps a running fade-in or timed close from fighting the
			// fade-out.
			CoroutineService.StopContextStatic(this);
			if (immediate)
			{
				Object.Destroy(this.Handle);
			}
			else
			{
				CoroutineService.StartCoroutineStatic(this.Fade(1f, 0f, this.animateOutTime, true), this);
			}
		}

		protected IEnumerator Fade(float from, float to, float duration, bool destroy)
		{
			var timer = new Timer(duration, true);
			// Alpha is set before the timer check, and progress clamps at 1, so the final frame
			// lands exactly on the end value; the loop also stops if the handle is destroyed
			// elsewhere.
			while (this.Handle != null)
			{
				foreach (var graphic in this.Handle.GetComponentsInChildren<Graphic>(true))
				{
					var colour = graphic.color;
					colour.a = Mathf.Lerp(from, to, timer.progress);
					graphic.color = colour;
				}

				if (!timer)
				{
					break;
				}

				yield return null;
			}

			if (destroy)
			{
				Object.Destroy(this.Handle);
			}
		}
	}
}
