/*
 * A UI image that registers with BlinkableService under its identifier while enabled and fades its
 * alpha up and down when told to blink. Each cycle picks a target alpha, the top of alphaRange if
 * the image is below it and the bottom otherwise, then fades toward it over duration. With a
 * parent image, the element stays hidden while the parent is transparent or inactive, and it can
 * cap its alpha at the parent's. Starting, stopping and enabling all reset alpha to zero.
 */
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Uncle
{
	public class BlinkableElement : MonoBehaviour
	{
		[SerializeField]
		private string identifier;

		[SerializeField, MinMaxRange(0, 1f, true)]
		private MinMaxRange alphaRange = new MinMaxRange(0f, 0.5f);

		[SerializeField]
		private float duration = 0.5f;

		[SerializeField]
		private Image image;

		[SerializeField]
		private Image parent;

		[SerializeField]
		private bool restrictAlphaToParents;

		private BlinkableService blinkableService;
		private bool blinking;
		
		public string Identifier
		{
			get { return identifier; }
		}

		protected void OnEnable()
		{
			if (blinkableService == null)
			{
				blinkableService = ServiceLocator.Instance.Get<BlinkableService>();
			}

			// Every enable registers the element and OnDisable removes it, so disabled elements
			// are skipped by later StartBlink calls.
			blinkableService.Add(this);
			Hide();
		}

		protected void OnDisable()
		{
			blinkableService.Remove(this);
		}

		public void StartBlink()
		{
			blinking = true;
			Hide();
			// The coroutine is started by name so that StopBlink can stop it by name.
			StartCoroutine("Blink");
		}

		public void StopBlink()
		{
			blinking = false;
			StopCoroutine("Blink");
			Hide();
		}

		private IEnumerator Blink()
		{
			while (blinking)
			{
				float to = 0;
				if (parent != null)
				{
					// The loop waits here, hidden, until the parent is both active and visible, or
					// until blinking stops.
					while (blinking && (parent.color.a <= 0 || !parent.gameObject.activeSelf))
					{
						Hide();
						yield return null;
					}

					if (restrictAlphaToParents)
					{
						// Example: with alphaRange 0 to 0.5 and a parent alpha of 0.3, the cap is
						// 0.3. An image at 0 fades up to 0.3, and once it is at 0.3 it fades back
						// to 0.
						float max = Mathf.Min(alphaRange.Max, parent.color.a);
						to = image.color.a < max ? max : alphaRange.Min;
					}
					else
					{
						to = image.color.a < alphaRange.Max ? alphaRange.Max : alphaRange.Min;
					}
				}
				else
				{
					to = image.color.a < alphaRange.Max ? alphaRange.Max : alphaRange.Min;
				}
				
				Timer timer = new Timer(duration);
				while (blinking && timer)
				{
					// Each frame lerps from the current colour rather than the starting one, so
					// the fade moves quickly at first instead of being linear.
					CrossFade(image, to, timer.progress);
					yield return null;
				}

				yield return null;
			}
		}

		private void CrossFade(Image image, float to, float time)
		{
			Color c = image.color;
			c.a = to;
			image.color = Color.Lerp(image.color, c, time);
		}

		private void Hide()
		{
			Color c = image.color;
			c.a = 0f;
			image.color = c;
		}
	}
}
