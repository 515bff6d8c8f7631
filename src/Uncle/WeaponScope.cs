using Sticky.Utils;
using UnityEngine;

namespace Uncle
{
	/// <summary>
	/// The scope of a weapon: the view goes through it while it is enabled.
	/// </summary>
	public class WeaponScope : MonoBehaviour
	{
		[SerializeField]
		private float fieldOfView = 20f;

		public int WeaponId
		{
			get
			{
				var weapon = GetComponentInParent<Weapon>();
				return weapon == null ? -1 : weapon.Id;
			}
		}

		public float FieldOfView
		{
			get { return fieldOfView; }
		}

		protected void OnEnable()
		{
			GlobalEvents.Invoke(new ScopeActivatedEvent(this));
		}

		protected void OnDisable()
		{
			GlobalEvents.Invoke(new ScopeDeactivatedEvent(this));
		}
	}
}
