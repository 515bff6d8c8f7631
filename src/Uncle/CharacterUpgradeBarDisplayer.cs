/*
 * Sizes a fill bar's height to a character's normalized level for one upgrade type, as a share of
 * the bounds height. Initialize sets the height at once, then re-applies it every frame until the
 * bounds have a positive height, and may subscribe to skill point events. A matching event either snaps
 * the bar or eases it to the new height; Animate and DoAnimate share the start, the target and two
 * flags, so an event during an animation restarts the running coroutine instead of starting
 * another.
 */
using System.Collections;
using Sticky.Utils;
using Sticky.Utils.Services;
using UnityEngine;

namespace Uncle
{
	public class CharacterUpgradeBarDisplayer : CharacterDisplayer
	{
		[SerializeField] private PlayerDataUpgradeType upgradeType;
		[SerializeField] private RectTransform bounds;
		[SerializeField] private RectTransform filling;
		[SerializeField] private bool animate;
		[SerializeField] private float animationTime;

		private PlayerDataService playerData;
		private Vector2 currentSizeDelta;
		private Vector2 newSizeDelta;
		private bool animating;
		private bool resetAnimation;

		/// <summary>
		/// Must run before any event arrives or GetBarSize is called, since playerData stays null
		/// until it is set here.
		/// </summary>
		public void Initialize()
		{
			this.playerData = ServiceLocator.Instance.Get<PlayerDataService>();

			this.filling.sizeDelta = this.GetBarSize();
			this.currentSizeDelta = this.filling.sizeDelta;

			if (this.gameObject.activeInHierarchy)
			{
				// Coroutines can only start on an active object, and stopping first keeps a single
				// retry loop per object.
				this.StopCoroutine("ReGetSize");
				this.StartCoroutine("ReGetSize");
			}

			if (this.allowUpdate)
			{
				GlobalEvents.Subscribe<PlayerSpendSkillPointEvent>(this.OnPlayerSpendSkillPointEvent, false);
			}
		}

		private IEnumerator ReGetSize()
		{
			bool sizeSet = false;

			while (!sizeSet)
			{
				this.filling.sizeDelta = this.GetBarSize();
				this.currentSizeDelta = this.filling.sizeDelta;

				if (this.bounds.rect.height > 0)
				{
					this.filling.sizeDelta = this.GetBarSize();
					this.currentSizeDelta = this.filling.sizeDelta;
					sizeSet = true;
					this.StopCoroutine("ReGetSize");
				}

				yield return null;
			}
		}

		protected void OnDestroy()
		{
			GlobalEvents.Unsubscribe<PlayerSpendSkillPointEvent>(this.OnPlayerSpendSkillPointEvent);
		}

		private void OnPlayerSpendSkillPointEvent(PlayerSpendSkillPointEvent evt)
		{
			if (evt.UpgradeType != this.upgradeType)
			{
				return;
			}

			if (this.animate)
			{
				this.Animate();
			}
			else
			{
				this.filling.sizeDelta = this.GetBarSize();
			}
		}

		private void Animate()
		{
			this.currentSizeDelta = this.filling.sizeDelta;
			this.newSizeDelta = this.GetBarSize();

			// A running DoAnimate picks up the new start and target through the flag, rather than
			// a second coroutine writing the same size.
			if (this.animating)
			{
				this.resetAnimation = true;
			}
			else
			{
				this.StartCoroutine(this.DoAnimate());
			}
		}

		private IEnumerator DoAnimate()
		{
			this.animating = true;

			Timer timer = new Timer(this.animationTime, true);

			while (timer)
			{
				if (this.resetAnimation)
				{
					timer = new Timer(this.animationTime, true);
					this.resetAnimation = false;
				}

				float y = Easing.EaseOutQuad(this.currentSizeDelta.y, this.newSizeDelta.y, timer.progress);

				this.filling.sizeDelta = new Vector2(this.filling.sizeDelta.x, y);

				yield return null;
			}

			this.animating = false;
		}

		private Vector2 GetBarSize()
		{
			Vector2 currentSize = this.filling.sizeDelta;

			PlayerDataInterfaceUpgrade upgradeInterface = this.playerData.GetCharacterData(this.CharacterId).UpgradeInterface;

			// A normalized level of 0.5 against a bounds height of 200 gives a fill height of 100,
			// and the width is kept.
			currentSize.y = upgradeInterface.GetNormalizedLevel(this.upgradeType) * this.bounds.rect.height;

			return currentSize;
		}
	}
}
